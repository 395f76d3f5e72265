/*
 * Chooses where plug-in user settings are saved. The folder comes from the PlugInUserConfigPath
 * application setting or a fixed default, must be an absolute path, and is created on demand. The
 * file base name is the file name of the calling object's assembly. A failure to create the
 * folder, or a relative setting, ends in InvalidOperationException.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace BelneVel.PlugIn
{
	/// <summary>
	/// Summary description for UserConfigSerializer.
	/// </summary>
	public class UserConfigSerializer : NamedObjectSerializer
	{
		private const string DefaultUserConfigPath = @"C:\KRC\HMI\Config\Save";

		public UserConfigSerializer()
		{
		}

		#region Properties & Methods
		protected override string GenerateBaseFileName(object sender)
		{
			string fileBaseName = Path.GetFileName(sender.GetType().Assembly.CodeBase);

			string userConfigDirectory = GetUserConfigDirectory();
			if (!Directory.Exists(userConfigDirectory))
			{
				Trace.WriteLine(String.Format(
					CultureInfo.InvariantCulture,
					"Directory \"{0}\" does not exist or is not accessible.",
					userConfigDirectory));
				try
				{
					Trace.WriteLine(String.Format(
						CultureInfo.InvariantCulture,
						"Creating Directory \"{0}\"...",
						userConfigDirectory));
					Directory.CreateDirectory(userConfigDirectory);
				}
				catch (Exception ex)
				{
					// Wraps any creation error, such as denied access, and keeps the original as
					// the inner exception.
					throw new InvalidOperationException(String.Format(
						CultureInfo.InvariantCulture,
						"Creation of Directory \"{0}\" failed.",
						userConfigDirectory),
						ex);
				}
				Trace.WriteLine(String.Format(
					CultureInfo.InvariantCulture,
					"Creation of Directory \"{0}\" succeeded.",
					userConfigDirectory));
			}

			return Path.Combine(userConfigDirectory, fileBaseName);
		}

		/// <summary>
		/// Static, so the missing-setting trace appears once per process rather than once for every
		/// serializer.
		/// </summary>
		private static bool MissingConfigEncountered = false;
		internal string GetUserConfigDirectory()
		{
			string directory = this.UserConfigDirectorySetting;

			if (directory == null)
			{
				directory = DefaultUserConfigPath;
				Trace.WriteLineIf(!MissingConfigEncountered,
					"Missing Configuration.",
					String.Format(
						CultureInfo.InvariantCulture,
						"AppSetting \"PlugInUserConfigPath\" not found; using Default: {0}",
						DefaultUserConfigPath));
				MissingConfigEncountered = true;
			}
			// A relative setting such as Config\Save is rejected instead of being resolved against
			// the working folder.
			if (!Path.IsPathRooted(directory))
			{
				throw new InvalidOperationException(String.Format(
					CultureInfo.InvariantCulture,
					"Format of directory \"{0}\" is not valid.",
					directory));
			}
			return directory;
		}
		/// <summary>
		/// Virtual so that a subclass can supply the folder from another source; null means the
		/// default is used.
		/// </summary>
		protected virtual string UserConfigDirectorySetting
		{
			get
			{
				return ConfigurationManager.AppSettings["PlugInUserConfigPath"];
			}
		}
		#endregion

	}
}
