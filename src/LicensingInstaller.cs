/*
 * An abstract installer base that checks, weighs and releases product license activations during
 * setup, logging each step. Init copies the product configuration into Branding and
 * GlobalVariables, and the license controller and operating-system wrapper, injected or lazily
 * created, serve the checks. DeactivateIneligibleProduct combines the previous version and name
 * from the install context, internet connectivity and activation eligibility, may ask the user to
 * confirm, and then releases an activation through DeactivateProduct. Exceptions thrown while
 * creating or calling a license controller are logged and turned into false or a skipped release.
 */
namespace Setup.LicensingInstallerKit
{
	using System;

	using TELTATRO.CoreKit;
	using TELTATRO.CustomInstallerKit;
	using TELTATRO.LicensingKit;
	using TELTATRO.XmlKit;

	public abstract class LicensingInstaller : CustomInstaller
	{
		/// <summary>
		/// Cached on first read of LicenseController; it stays null while ProductConfiguration is
		/// null or creation throws, so the getter tries again on each later read.
		/// </summary>
		private ILicenseController _controller;
		
		private IOperatingSystem _os;

		public ILicenseController LicenseController
		{
			get
			{
				if (_controller == null)
				{
					_controller = TryCreateLicenseController();
				}

				return _controller;
			}
		}

		/// <summary>
		/// Gets the IOperatingSystem instance.
		/// </summary>
		/// <value>
		/// The <see cref="IOperatingSystem" />.
		/// </value>
		public IOperatingSystem OperatingSystem
		{
			get
			{
				// Falls back to WindowsOperatingSystem only when no instance was passed to the
				// constructor.
				if (_os == null)
				{
					_os = new WindowsOperatingSystem();
				}

				return _os;
			}
		}

		public LicensingInstaller()
		{
		}

		/// <summary>
		/// Passing null for either argument leaves the matching property to create its default on
		/// first read.
		/// </summary>
		public LicensingInstaller(ILicenseController controller, IOperatingSystem os)
		{
			_controller = controller;

			_os = os;
		}

		/// <summary>
		/// Performs the initialization.
		/// Applies the product configuration to the branding and global variables, and sets up the shared web proxy factory.
		/// </summary>
		public override void Init()
		{
			base.Init();

			if (ProductConfiguration != null)
			{
				Branding.Name = ProductConfiguration.Name;
				Branding.Version = ProductConfiguration.Version;

				GlobalVariables.Company = ProductConfiguration.CompanyName;
				GlobalVariables.ProgramVersion = ProductConfiguration.ProgramVersion;
				GlobalVariables.ProgramTitle = ProductConfiguration.ProductTitle;

				// Set only when a configuration exists; otherwise WebProxyFactory.Shared keeps
				// whatever it held before.
				WebProxyFactory.Shared =
					new WebProxyFactory(new ProxyDataProvider());
			}
		}

		/// <summary>
		/// Instantiates the license controller using current product configuration and 
		/// releases the activation.
		/// </summary>
		protected void DeactivateProduct()
		{
			if (ProductConfiguration == null)
			{
				return;
			}

			DeactivateProduct(ProductConfiguration.ProductTitle, ProductConfiguration.AssemblyVersionMajor,
							  ProductConfiguration.AssemblyVersionMinor);
		}

		/// <summary>
		/// Instantiates a license controller using the specified product title, releasing the
		/// activation with the specified major and minor versions.
		/// </summary>
		protected void DeactivateProduct(string title, int versionMajor, int versionMinor)
		{
			// Returns without logging when there is no configuration, since creating a controller
			// depends on it.
			if (ProductConfiguration == null)
			{
				return;
			}

			LogLine(LocalizedStrings.Get(1, "Deactivating product") + ":");
			LogLine("\tTitle: " + title);
			LogLine(string.Format("\tVersion: {0}.{1}", versionMajor, versionMinor));
			try
			{
				// Builds a new controller for the given title instead of using the cached one, so
				// a previous product's title can be released; this also overwrites
				// GlobalVariables.ProgramTitle with that title.
				var controller = TryCreateLicenseController(title);

				controller.ReleaseActivation(versionMajor, versionMinor);
			}
			catch (Exception e)
			{
				LogLine(e.ToString());
			}
		}

		protected void DeactivatePreviousProduct()
		{
			string previousName;
			Version previousVersion;
			if (TryGetPreviousName(out previousName) && TryGetPreviousVersion(out previousVersion))
			{
				// Releases only when major or minor differs: previous 3.2.5 against a configured
				// 3.2 keeps the activation, while 3.1 against 3.2 releases 3.1.
				if (previousVersion.Major != ProductConfiguration.AssemblyVersionMajor || 
					previousVersion.Minor != ProductConfiguration.AssemblyVersionMinor)
				{
					DeactivateProduct(previousName, previousVersion.Major, previousVersion.Minor);
				}
			}
		}
		
		/// <summary>
		/// Checks if the product with the matching version is activated.  If the version does not
		/// match, the product is not considered to be activated.
		/// </summary>
		protected bool IsProductActivated(string version)
		{
			LogLine(LocalizedStrings.Get(2, "Checking product activation"));
			try
			{
				// Short-circuits: a null controller or a false CheckLicense for the version string
				// returns false before IsActivated is read.
				return LicenseController != null && 
					   LicenseController.CheckLicense(version, false) && 
					   LicenseController.IsActivated;
			}
			catch (Exception e)
			{
				LogLine(e.ToString());
			}

			return false;
		}

		/// <summary>
		/// Returns true if license controller is instantiated and reports that the product
		/// with the configured major and minor version is activatable.
		/// </summary>
		protected bool CanActivateProduct()
		{
			if (ProductConfiguration == null)
			{
				return false;
			}

			return CanActivateProduct(ProductConfiguration.AssemblyVersionMajor, ProductConfiguration.AssemblyVersionMinor);
		}

		/// <summary>
		/// Returns true if license controller is instantiated and reports that the product
		/// with matching major and minor version is activatable.
		/// </summary>
		protected bool CanActivateProduct(int versionMajor, int versionMinor)
		{
			LogLine(string.Format("Checking product activation eligibility for version: {0}.{1}", versionMajor, versionMinor));
			try
			{
				return LicenseController != null && LicenseController.CanActivateProduct(versionMajor, versionMinor);
			}
			catch (Exception e)
			{
				LogLine(e.ToString());
			}

			return false;
		}

		protected bool DeactivateIneligibleProduct()
		{
			string previousName = null;
			Version previousVersion;
			// The name is read only after the version parses, so previousName stays null when
			// PREVIOUSVERSION is absent or invalid.
			var hasPreviousVersion = TryGetPreviousVersion(out previousVersion) &&
			                         TryGetPreviousName(out previousName);
			
			var isConnectedToInternet = OperatingSystem.IsConnectedToInternet();
			
			var eligibleForActivation = isConnectedToInternet && CanActivateProduct();
			
			bool previousProductActivated;
			if (hasPreviousVersion)
			{
				previousProductActivated = IsProductActivated(previousVersion.ToString());
			}
			else
			{
				// With no previous install recorded, current eligibility is used as the activation
				// state, so the prompt below cannot appear and a release happens only when the
				// product is not eligible.
				previousProductActivated = eligibleForActivation;
			}

			LogLine(string.Format("Previous version: {0}", previousVersion));
			LogLine(string.Format("Previous product activated: {0}", previousProductActivated));
			LogLine(string.Format("New product eligible for activation: {0}", eligibleForActivation));

			var networkError = LocalizedStrings.Get(3,
				"Unable to check the current license key due to a network connection issue.  If you continue,\u200B " +
				"product will be in trial mode and will need\u200B to be reactivated after upgrade completes.");

			var notEligible = LocalizedStrings.Get(4,
				"With your current maintenance plan, you are not eligible for this upgrade.  If you continue, your " +
				"product will be deactivated and you can only work in trial mode.");

			// The network message takes priority because eligibility is false whenever there is no
			// connection.
			var msg = !isConnectedToInternet ? networkError : notEligible;

			// Returns false only when an activated previous product would lose its activation and
			// the user declines the warning.
			if (previousProductActivated && 
			    !eligibleForActivation && 
				!InstallContext.PromptWarning(LocalizedStrings.Get(5, "Confirm Deactivation"), msg))
			{
				return false;
			}

			// Only the combination activated and eligible keeps the license; every other case
			// releases the previous product's activation, or the current product's when no
			// previous version exists.
			if (!previousProductActivated ||
				!eligibleForActivation)
			{
				if (hasPreviousVersion)
				{
					DeactivateProduct(previousName, previousVersion.Major, previousVersion.Minor);
				}
				else
				{
					DeactivateProduct();
				}
			}

			return true;
		}

		private ILicenseController TryCreateLicenseController()
		{
			if (ProductConfiguration == null)
			{
				return null;
			}

			return TryCreateLicenseController(ProductConfiguration.ProductTitle);
		}
		
		private ILicenseController TryCreateLicenseController(string productTitle)
		{
			if (ProductConfiguration == null)
			{
				return null;
			}

			LicenseController controller = null;

			// ProgramTitle is written before construction because it is then passed to the
			// LicenseController constructor.
			Branding.Name = ProductConfiguration.Name;
			Branding.Version = ProductConfiguration.Version;
			GlobalVariables.ProgramVersion = ProductConfiguration.ProgramVersion;
			GlobalVariables.ProgramTitle = productTitle;
			try
			{
				controller = new LicenseController(GlobalVariables.ProgramTitle, true, null);
				controller.ShowDialogs = false;
				controller.KeyVersion = ProductConfiguration.ProductKeyVersion.ToString();
			}
			catch (Exception e)
			{
				// On failure the controller stays null, which IsProductActivated and
				// CanActivateProduct report as false.
				LogLine(e.ToString());
			}

			return controller;
		}

		private bool TryGetPreviousVersion(out Version previousVersion)
		{
			// Fails when PREVIOUSVERSION is missing or not parseable as a version such as 3.2.5.
			return Version.TryParse(InstallContext["PREVIOUSVERSION"], out previousVersion);
		}
		
		private bool TryGetPreviousName(out string previousName)
		{
			previousName = InstallContext["PREVIOUSNAME"];
						
			if (!string.IsNullOrEmpty(previousName))
			{
				// DeactivateIneligibleProduct and DeactivatePreviousProduct later pass this
				// stripped name to DeactivateProduct as the controller's product title.
				previousName = ProductConfiguration.StripPlatformSuffix(previousName);
			}
			
			return !string.IsNullOrEmpty(previousName);
		}
	}
}
