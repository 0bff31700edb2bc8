/*
 * Overwrites the address stored in a NetworkConf.xtc file in the given folder with a debug IP
 * address. ChangeIpAddress reads the whole file, and SearchforIpAddress finds the offset just past
 * a fixed four-byte marker. The file is then rewritten as its bytes up to that offset, followed by
 * a fixed-size field holding the new address. If the marker is not found, the file is left
 * unchanged.
 */
using System.IO;
using System.Text;

namespace RtuAdmin.App
{
   public class DebugIpAddressFile
    {
        private readonly string _folderPath;
        private readonly string _debugIp;

        public DebugIpAddressFile(string folderPath, string debugIp)
        {
            _folderPath = folderPath;
            _debugIp = debugIp;
        }

        public void ChangeIpAddress()
        {
            var file = _folderPath + "\\NetworkConf.xtc";

            var ipBytes = Encoding.UTF8.GetBytes(_debugIp);

            var stream = new FileStream(file, FileMode.Open, FileAccess.ReadWrite);
            stream.Seek(0, SeekOrigin.Begin);

            var networkConfBytes = new byte[stream.Length];
            stream.Read(networkConfBytes, 0, (int) stream.Length);

            var ipOffset = SearchforIpAddress(networkConfBytes);

            if (ipOffset > 0)
            {
                // Everything after the marker is replaced by a 20-byte field, so the UTF-8 address
                // must fit in 20 bytes. For example, a marker ending at offset 100 gives a
                // 120-byte file with the address at 100 and zero bytes after it.
                var newNetworkFileBytes = new byte[ipOffset + 20];
                System.Buffer.BlockCopy(networkConfBytes, 0, newNetworkFileBytes, 0, ipOffset);
                System.Buffer.BlockCopy(ipBytes, 0, newNetworkFileBytes, ipOffset, ipBytes.Length);

                // Truncating before the write removes any of the old tail that extends past the
                // new, shorter content.
                stream.SetLength(0);
                stream.Write(newNetworkFileBytes, 0, newNetworkFileBytes.Length);
            }

            stream.Close();
        }

        private int SearchforIpAddress(byte[] bytes)
        {
            var needle = new byte[] {0x52, 0x45, 0x53, 0x00};
            int needleSize = needle.Length;

            int bytesSize = bytes.Length;

            for (int i = 0; i < bytesSize; i++)
            {
                // A cheap first-byte check is done before copying a four-byte window; the first
                // full match wins.
                if (needle[0] != bytes[i])
                    continue;

                // Fewer than four bytes remain, so no match is possible from here on.
                if (bytesSize - i < needleSize)
                    break;

                var haystack = new byte[needleSize];
                System.Array.Copy(bytes, i, haystack, 0, needleSize);

                if (haystack[0] == needle[0] && haystack[1] == needle[1] && haystack[2] == needle[2] &&
                    haystack[3] == needle[3])
                    return i + 4;
            }

            return -1;
        }
    }
}
