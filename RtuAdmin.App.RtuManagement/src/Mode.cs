/*
 * Lists transfer modes, with two aliases sharing earlier values.
 */
namespace RtuAdmin.App.RtuManagement
{
	public enum Mode
	{
		FILE_DOWNLOAD,
		FILE_UPLOAD,
		CONFIGURATION_DOWNLOAD,
		CONFIGURATION_UPLOAD,
		FIRMWARE_DOWNLOAD,
		/// <summary>
		/// Alias: RTU equals CONFIGURATION_DOWNLOAD, value 2.
		/// </summary>
		RTU = CONFIGURATION_DOWNLOAD,
		Firmware = FIRMWARE_DOWNLOAD
	}
}
