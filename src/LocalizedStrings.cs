/*
 * Static wrappers that hide StringManager's Get and GetSL and forward each call with
 * typeof(LocalizedStrings) added, so callers pass only an id and text.
 */
namespace Setup.LicensingInstallerKit
{
	using TELTATRO.CoreKit;

	abstract class LocalizedStrings :
		StringManager
	{
		new public static string Get(int id, string s)
		{
			return StringManager.Get(typeof(LocalizedStrings), id, s);

		}

		new public static string Get(StringList langs, int id, string s)
		{
			return StringManager.Get(langs, typeof(LocalizedStrings), id, s);
		}

		new public static string GetSL(int id, string s)
		{
			return StringManager.GetSL(typeof(LocalizedStrings), id, s);
		}
	}
}
