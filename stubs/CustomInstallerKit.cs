// Stand-in for the installer kit's CustomInstallerKit: the installer host's base class and its context.
namespace TELTATRO.CustomInstallerKit
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml.Serialization;

	using TELTATRO.XmlKit;

	public abstract class CustomInstaller
	{
		public ProductConfiguration ProductConfiguration { get; private set; }

		public InstallContext InstallContext { get; set; }

		/// <summary>
		/// Loads ProductConfiguration.xml from the SOURCEDIR folder, or from the program's folder.
		/// </summary>
		public virtual void Init()
		{
			var path = Path.Combine(InstallContext["SOURCEDIR"] ?? AppContext.BaseDirectory, "ProductConfiguration.xml");
			if (File.Exists(path))
			{
				using (var stream = File.OpenRead(path))
				{
					ProductConfiguration = (ProductConfiguration)new XmlSerializer(typeof(ProductConfiguration)).Deserialize(stream);
				}
			}
		}

		public void LogLine(string line)
		{
			Console.WriteLine(line);
		}
	}

	public class InstallContext
	{
		private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

		/// <summary>
		/// Takes the installer's properties from NAME=value arguments.
		/// </summary>
		public InstallContext(IEnumerable<string> args)
		{
			foreach (var arg in args)
			{
				var i = arg.IndexOf('=');
				if (i > 0)
				{
					_properties[arg.Substring(0, i)] = arg.Substring(i + 1);
				}
			}
		}

		public string this[string name]
		{
			get
			{
				string value;
				return _properties.TryGetValue(name, out value) ? value : null;
			}
		}

		public bool PromptWarning(string title, string message)
		{
			Console.WriteLine(title);
			Console.WriteLine(message);
			var answer = Console.ReadLine();
			return answer != null && answer.StartsWith("y", StringComparison.OrdinalIgnoreCase);
		}
	}
}
