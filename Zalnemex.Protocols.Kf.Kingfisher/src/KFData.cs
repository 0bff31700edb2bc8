namespace Zalnemex.Protocols.Kf.Kingfisher
{
    /// <summary>
    /// Data type codes of the value in an event log record (byte 37 of each 40-byte event). No
    /// other code names these numbers, so they follow the order KfProtocol.ReadEvents lists them.
    /// </summary>
    public static class KFData
    {
        public const int KF_DATA_TYPE_CHAR = 0;
        public const int KF_DATA_TYPE_SIGNED_CHAR = 1;
        public const int KF_DATA_TYPE_UNSIGNED_SHORT = 2;
        public const int KF_DATA_TYPE_SIGNED_SHORT = 3;
        public const int KF_DATA_TYPE_UNSIGNED_LONG = 4;
        public const int KF_DATA_TYPE_SIGNED_LONG = 5;
        public const int KF_DATA_TYPE_FLOAT = 6;
        public const int KF_DATA_TYPE_DOUBLE = 7;
        public const int KF_DATA_TYPE_KF_STRING = 8;
    }
}
