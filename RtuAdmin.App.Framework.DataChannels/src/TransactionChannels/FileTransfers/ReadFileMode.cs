namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers
{
    public enum ReadFileMode
    {
        /// <summary>
        /// The first value is the default, so an unset mode means the file is expected to exist.
        /// </summary>
        FileKnownToExist,
        FileMayNotExist,

        ReadExistingFile = FileKnownToExist,
        Normal = FileKnownToExist,
        /// <summary>
        /// A missing file is read as an empty one.
        /// </summary>
        IgnoreMissingFilesReadAsEmpty = FileMayNotExist,
        Peek,
        Text,
        ReadOnly,
        BinaryDataFile
    }
}
