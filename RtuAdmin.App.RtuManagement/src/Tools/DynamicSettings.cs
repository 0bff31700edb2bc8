using System;
using System.IO;

namespace RtuAdmin.App.RtuManagement.Tools
{
	public class DynamicSettings
	{
		// *** Private Const ***
		private const string ConfigFullFileName = "DynamicSettings.config";

		// *** Field ***
		private readonly string _brandName;

		/// <summary>
		/// Create an instance of the Dynamic Settings object.
		/// </summary>
		/// <param name="brandName"></param>
		public DynamicSettings(string brandName)
		{
			_brandName = brandName;

			string fileName = GetConfigPath();
			
			// Seeding happens only on first run, so an existing file, edited or not, is never
			// overwritten.
			if (!File.Exists(fileName))
			{
				LoadDefaultConfigFile(fileName);
				// The default resource may have written nothing usable; an empty file still
				// guarantees later readers find the settings file.
				if (!File.Exists(fileName))
				{
					File.Create(fileName).Close();
				}
			}
		}

		#region *** Methods ***
		/// <summary>
		/// Return the folder of the settings file, creating it if needed.
		/// </summary>
		/// <returns></returns>
		public string GetConfigFolder()
		{
			// Every brand gets its own folder under the machine-wide data folder, shared by all
			// users.
			string dynamicSettingsPath = Path.Combine(
				Environment.GetFolderPath(
					Environment.SpecialFolder.CommonApplicationData), _brandName);

			if (!Directory.Exists(dynamicSettingsPath))
			{
				Directory.CreateDirectory(dynamicSettingsPath);
			}

			return dynamicSettingsPath;
		}

	    private string GetConfigPath()
	    {
	        return Path.Combine(GetConfigFolder(), ConfigFullFileName);
	    }

	    /// <summary>
		/// Writes the default config file from the embedded resource.
		/// </summary>
		/// <param name="outputPath"></param>
		private void LoadDefaultConfigFile(string outputPath)
		{
			Type thisType = GetType();
			// The manifest name is the namespace plus file name, so moving this class or renaming
			// the resource breaks seeding.
			string embeddedResourcePath =
				thisType.Namespace + "." + "DynamicSettings.config";

			byte[] bytes = new byte[1048576];
			using (Stream writer = File.OpenWrite(outputPath))
			{
				using (Stream reader = thisType.Assembly.GetManifestResourceStream(embeddedResourcePath))
				{
					while (true)
					{
						// A read may return fewer bytes than the 1 MiB buffer holds, so only
						// numBytes are written on each pass.
						int numBytes = reader.Read(bytes, 0, bytes.Length);
						if (numBytes <= 0)
						{
							break;
						}
						else
						{
							writer.Write(bytes, 0, numBytes);
						}
					}
				}
			}
		}
		#endregion
	}
}
