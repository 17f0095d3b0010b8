// Stand-in for the installer kit's XmlKit: the product configuration read from ProductConfiguration.xml.
namespace TELTATRO.XmlKit
{
	using System.Text.RegularExpressions;

	public class ProductConfiguration
	{
		public string Name { get; set; }

		public string Version { get; set; }

		public string CompanyName { get; set; }

		public string ProgramVersion { get; set; }

		public string ProductTitle { get; set; }

		public int AssemblyVersionMajor { get; set; }

		public int AssemblyVersionMinor { get; set; }

		public int ProductKeyVersion { get; set; }

		/// <summary>
		/// Drops a trailing " (x64)", " (x86)", " x64" or " x86" with the spaces before it.
		/// </summary>
		public string StripPlatformSuffix(string name)
		{
			return Regex.Replace(name, @"\s*\(x(64|86)\)$|\s+x(64|86)$", "");
		}
	}
}
