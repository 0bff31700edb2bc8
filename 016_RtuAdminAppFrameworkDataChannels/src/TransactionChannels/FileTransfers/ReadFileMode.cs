namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers
{
    public enum ReadFileMode
    {
        /// <summary>
        /// The first value is the default, so an unset mode means the file is expected to exist.
        /// </summary>
        FileKnownToExist,
        FileMayNotExist
    }
}
