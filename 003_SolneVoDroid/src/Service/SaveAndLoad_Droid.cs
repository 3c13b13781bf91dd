/*
 * Every method joins its name onto the Personal folder through PathOf, so callers pass relative
 * names such as "logs/app.log". Only SaveData and CreateFolders make missing subfolders.
 */
using System;
using System.IO;
using SolneVo.Service;
using Xamarin.Forms;

[assembly: Dependency(typeof(SolneVo.Droid.Service.SaveAndLoad_Droid))]
namespace SolneVo.Droid.Service
{
	/// <summary>
	/// Files in the app's own folder (Environment.SpecialFolder.Personal).
	/// </summary>
	public class SaveAndLoad_Droid : ISaveAndLoad
	{
		const string DefaultLogfile = "app.log";

		static string PathOf(string filename)
		{
			// The Create option makes the Personal folder when it is missing. A rooted name makes
			// Path.Combine drop the folder.
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), filename);
		}

		public void SaveText(string filename, string text)
		{
			File.WriteAllText(PathOf(filename), text);
		}

		public void RemoveText(string filename)
		{
			// A missing file is not an error, but a missing folder throws.
			File.Delete(PathOf(filename));
		}

		public string LoadText(string filename)
		{
			string path = PathOf(filename);
			// Gives null, not an empty string, when the file is missing.
			return File.Exists(path) ? File.ReadAllText(path) : null;
		}

		public void SaveData(string pathAndFilename, object content, bool saveAsString = true)
		{
			CreateFolders(pathAndFilename);
			// content must be a string when saveAsString is true and a byte array otherwise, or
			// the cast throws.
			if (saveAsString)
				File.WriteAllText(PathOf(pathAndFilename), (string)content);
			else
				File.WriteAllBytes(PathOf(pathAndFilename), (byte[])content);
		}

		public bool FileExists(string filename)
		{
			return File.Exists(PathOf(filename));
		}

		public void AppendLogfile(string text, string logfileName = null, bool nodt = false)
		{
			// Prefixes local time to the second unless nodt is set; a null logfileName writes to
			// app.log.
			string line = nodt ? text : DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text;
			File.AppendAllText(PathOf(logfileName ?? DefaultLogfile), line + Environment.NewLine);
		}

		public string GetBaseUrl(string toFolder = "")
		{
			return new Uri(PathOf(toFolder)).AbsoluteUri;
		}

		public void CreateFolders(string pathAndFilename)
		{
			string folder = Path.GetDirectoryName(PathOf(pathAndFilename));
			Directory.CreateDirectory(folder);
		}
	}
}
