/*
 * A display name paired with the file extensions it covers, given as params.
 */
namespace SFB
{
	public struct ExtensionFilter {
		public string Name;
		public string[] Extensions;
		public ExtensionFilter(string filterName, params string[] filterExtensions)
		{
			Name = filterName;
			Extensions = filterExtensions;
		}
	}
}
