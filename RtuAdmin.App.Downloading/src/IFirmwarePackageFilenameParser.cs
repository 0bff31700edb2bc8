/*
 * Declares the contract for turning a firmware package filename into its FileDescriptor.
 */
namespace RtuAdmin.App.Downloading
{
    public interface IFirmwarePackageFilenameParser
    {
        FirmwarePackageFilenameParser.FileDescriptor Parse(string filename);
    }
}
