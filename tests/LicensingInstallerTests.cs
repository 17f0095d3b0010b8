/*
 * Drives the example installer through its steps and checks what it writes to the console. Each
 * test instance sends Console output to its own StringWriter, which is never cleared, so each Run
 * in a test returns the log of every step run so far. All tests but one read
 * ProductConfiguration.xml from the program's folder; that one points SOURCEDIR at an empty
 * temporary folder.
 */
namespace Tests
{
	using System;
	using System.IO;

	using Example;

	using TELTATRO.CoreKit;

	using Xunit;

	/// <summary>
	/// Runs the example installer on example/ProductConfiguration.xml, behind the refusing licence stand-in, and reads its log.
	/// </summary>
	public class LicensingInstallerTests
	{
		private readonly StringWriter _log = new StringWriter();

		public LicensingInstallerTests()
		{
			Console.SetOut(_log);
		}

		private string Run(params string[] args)
		{
			// args[0] is the step and is also handed to the install context; every step run here
			// must exit with 0.
			Assert.Equal(0, new ExampleInstaller(args).Run(args[0]));

			// Line breaks become \n so the expected text can spell them out.
			return _log.ToString().Replace(Environment.NewLine, "\n");
		}

		[Fact]
		public void Init_AppliesConfigurationAndMakesLicenseControllerLazily()
		{
			// The statics are cleared first so the asserts below show that the constructor set
			// them.
			Branding.Name = Branding.Version = GlobalVariables.Company = GlobalVariables.ProgramVersion = GlobalVariables.ProgramTitle = null;
			WebProxyFactory.Shared = null;

			var installer = new ExampleInstaller(new string[0]);

			Assert.Equal("Example Product", Branding.Name);
			Assert.Equal("5.2", Branding.Version);
			Assert.Equal("Example Company", GlobalVariables.Company);
			Assert.Equal("5.2.7", GlobalVariables.ProgramVersion);
			Assert.Equal("Example Product 5", GlobalVariables.ProgramTitle);
			Assert.NotNull(WebProxyFactory.Shared);
			Assert.NotNull(installer.LicenseController);
			// The same instance comes back twice, so the controller is made once and kept.
			Assert.Same(installer.LicenseController, installer.LicenseController);
		}

		[Fact]
		public void WithoutConfiguration_NothingIsMadeOrDeactivated()
		{
			var folder = Directory.CreateTempSubdirectory().FullName;
			var installer = new ExampleInstaller(new[] { "SOURCEDIR=" + folder });

			Assert.Null(installer.ProductConfiguration);
			Assert.Null(installer.LicenseController);
			Assert.Contains("Product eligible for activation: False", Run("CanActivateProduct", "SOURCEDIR=" + folder));
			Run("DeactivateProduct", "SOURCEDIR=" + folder);
			// The log still holds the DeactivateProduct run above, so this shows neither step
			// logged a deactivation.
			Assert.DoesNotContain("Deactivating", Run("DeactivateIneligibleProduct", "SOURCEDIR=" + folder));
		}

		[Fact]
		public void Checks_AreRefusedBehindTheLicence()
		{
			Assert.Contains("Checking product activation\nProduct activated: False", Run("IsProductActivated"));
			Assert.Contains("eligibility for version: 5.2\nProduct eligible for activation: False", Run("CanActivateProduct"));
		}

		[Fact]
		public void DeactivatePreviousProduct_ReleasesOnlyAChangedMajorOrMinor()
		{
			Assert.DoesNotContain("Deactivating", Run("DeactivatePreviousProduct", "PREVIOUSVERSION=5.2.1", "PREVIOUSNAME=Example Product 5"));

			// 4.1 differs from the configured 5.2, unlike 5.2.1 above, and the logged title drops
			// the " (x64)" suffix.
			var log = Run("DeactivatePreviousProduct", "PREVIOUSVERSION=4.1", "PREVIOUSNAME=Example Product 4 (x64)");

			Assert.Contains("Deactivating product:\n\tTitle: Example Product 4\n\tVersion: 4.1\n", log);
			Assert.Contains("refused to release Example Product 4 4.1", log);
		}

		/// <summary>
		/// An x86 suffix is stripped like x64, while a version of 4.x, or a name left empty once
		/// "(x64)" is stripped, gives the current product, 5.2.
		/// </summary>
		[Theory]
		[InlineData("PREVIOUSVERSION=4.1", "PREVIOUSNAME=Example Product 4 x86", "Title: Example Product 4\n\tVersion: 4.1\n")]
		[InlineData("PREVIOUSVERSION=4.x", "PREVIOUSNAME=Example Product 4", "Title: Example Product 5\n\tVersion: 5.2\n")]
		[InlineData("PREVIOUSVERSION=4.1", "PREVIOUSNAME=(x64)", "Title: Example Product 5\n\tVersion: 5.2\n")]
		public void DeactivateIneligibleProduct_ReleasesThePreviousOrElseTheCurrentProduct(string version, string name, string released)
		{
			Assert.Contains("Deactivating product:\n\t" + released, Run("DeactivateIneligibleProduct", version, name));
		}
	}
}
