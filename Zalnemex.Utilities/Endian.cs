namespace Zalnemex.Utilities
{
    public static class Endian
    {
        /// <summary>
        /// Reverses the byte order of the value.
        /// </summary>
        public static uint Swap(uint value)
        {
            return (value >> 24) | ((value >> 8) & 0x0000FF00) | ((value << 8) & 0x00FF0000) | (value << 24);
        }
    }
}
