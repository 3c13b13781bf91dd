/*
 * Pairs a file name with LVersion, a public field rather than a property, which starts at 1.
 */
namespace Obvatra.WebApiIntefacesApp.Objects
{
	public class ObjMapInfo
	{
		public string NewFilename { get; set; }
		public int LVersion = 1;
	}
}
