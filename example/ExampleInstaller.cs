/*
 * Runs one licensing step, named by the first command-line argument, and turns its outcome into an
 * exit code. The constructor hands every argument to the install context before Init, so
 * initialization can read properties such as SOURCEDIR.
 */
namespace Example
{
	using Setup.LicensingInstallerKit;

	using TELTATRO.CoreKit;
	using TELTATRO.CustomInstallerKit;

	/// <summary>
	/// The installer host's part: makes the install context from NAME=value arguments, initializes and runs one step.
	/// </summary>
	public class ExampleInstaller : LicensingInstaller
	{
		public ExampleInstaller(string[] args)
		{
			InstallContext = new InstallContext(args);

			Init();
		}

		public static int Main(string[] args)
		{
			// With no arguments the step is null, which reaches the default case, logs the step
			// list and returns 1.
			return new ExampleInstaller(args).Run(args.Length > 0 ? args[0] : null);
		}

		public int Run(string step)
		{
			switch (step)
			{
				case "IsProductActivated":
					LogLine("Product activated: " + IsProductActivated(GlobalVariables.ProgramVersion));
					return 0;
				case "CanActivateProduct":
					LogLine("Product eligible for activation: " + CanActivateProduct());
					return 0;
				case "DeactivateProduct":
					DeactivateProduct();
					return 0;
				case "DeactivatePreviousProduct":
					DeactivatePreviousProduct();
					return 0;
				case "DeactivateIneligibleProduct":
					// Only this step's result sets the exit code; the other steps return 0 once
					// they finish.
					return DeactivateIneligibleProduct() ? 0 : 1;
				default:
					LogLine("Steps: IsProductActivated, CanActivateProduct, DeactivateProduct, DeactivatePreviousProduct, DeactivateIneligibleProduct");
					return 1;
			}
		}
	}
}
