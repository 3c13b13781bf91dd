/*
 * Storage contract for saving, loading, removing and checking text files, writing objects,
 * appending to log files, resolving base URLs and creating folders.
 */
namespace SolneVo.Service
{
	/// <summary>
	/// Save and load interface.
	/// </summary>
	public interface ISaveAndLoad
	{
		void SaveText (string filename, string text);
        void RemoveText(string filename);
		string LoadText (string filename);
		void SaveData(string pathAndFilename, object content, bool saveAsString = true);
		bool FileExists (string filename);
		void AppendLogfile(string text, string logfileName = null, bool nodt = false);
		string GetBaseUrl(string toFolder = "");
		void CreateFolders(string pathAndFilename);
	}
}
