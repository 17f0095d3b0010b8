// Stand-in for the installer kit's CoreKit: branding, globals, web proxy, operating system and string tables.
namespace TELTATRO.CoreKit
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Net.NetworkInformation;
	using System.Resources;

	public static class Branding
	{
		public static string Name { get; set; }

		public static string Version { get; set; }
	}

	public static class GlobalVariables
	{
		public static string Company { get; set; }

		public static string ProgramVersion { get; set; }

		public static string ProgramTitle { get; set; }
	}

	public class ProxyDataProvider
	{
	}

	public class WebProxyFactory
	{
		public WebProxyFactory(ProxyDataProvider provider)
		{
		}

		public static WebProxyFactory Shared { get; set; }
	}

	public interface IOperatingSystem
	{
		bool IsConnectedToInternet();
	}

	public class WindowsOperatingSystem : IOperatingSystem
	{
		public bool IsConnectedToInternet()
		{
			return NetworkInterface.GetIsNetworkAvailable();
		}
	}

	public class StringList : List<string>
	{
	}

	public abstract class StringManager
	{
		public static string Get(Type type, int id, string s)
		{
			return Get(new StringList { CultureInfo.CurrentUICulture.Name }, type, id, s);
		}

		/// <summary>
		/// Looks the id up in the string table of the type's assembly for each language in turn; gives s where none has it.
		/// </summary>
		public static string Get(StringList langs, Type type, int id, string s)
		{
			var table = new ResourceManager(type);
			foreach (var lang in langs)
			{
				try
				{
					var text = table.GetString(id.ToString(CultureInfo.InvariantCulture), CultureInfo.GetCultureInfo(lang));
					if (text != null)
					{
						return text;
					}
				}
				catch (MissingManifestResourceException)
				{
				}
			}

			return s;
		}

		public static string GetSL(Type type, int id, string s)
		{
			return Get(new StringList { CultureInfo.InstalledUICulture.Name }, type, id, s);
		}
	}
}
