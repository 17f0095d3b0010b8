// Stand-in for the installer kit's LicensingKit, the client of the licence server: it always refuses.
namespace TELTATRO.LicensingKit
{
	using System;

	public interface ILicenseController
	{
		bool IsActivated { get; }

		bool CheckLicense(string version, bool showDialogs);

		bool CanActivateProduct(int versionMajor, int versionMinor);

		void ReleaseActivation(int versionMajor, int versionMinor);
	}

	public class LicenseController : ILicenseController
	{
		private readonly string _title;

		public LicenseController(string title, bool online, object owner)
		{
			_title = title;
		}

		public bool ShowDialogs { get; set; }

		public string KeyVersion { get; set; }

		public bool IsActivated
		{
			get { return false; }
		}

		public bool CheckLicense(string version, bool showDialogs)
		{
			return false;
		}

		public bool CanActivateProduct(int versionMajor, int versionMinor)
		{
			return false;
		}

		public void ReleaseActivation(int versionMajor, int versionMinor)
		{
			throw new InvalidOperationException(string.Format("The licence server refused to release {0} {1}.{2}.", _title, versionMajor, versionMinor));
		}
	}
}
