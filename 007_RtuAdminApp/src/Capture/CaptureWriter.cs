using System.Text;

namespace RtuAdmin.App.Capture
{
    public class CaptureWriter
    {
        protected static ASCIIEncoding _encoder = new ASCIIEncoding();

        public bool WritePacket(System.IO.Stream fs, CapturePacket packet)
        {
            var result = true;
            // Writes one CSV row. Message, offsets, hex and text columns are quoted; the other
            // columns are not. Source and target are left empty when there is no parser.
            string data = packet.Date + ","
                + packet.Time + ","
                + ((packet.Parser != null) ? packet.Parser.SourceRtu.ToString() : "") + ","
                + ((packet.Parser != null) ? packet.Parser.TargetRtu.ToString() : "") + ","
                + packet.Direction + ","
                + packet.Protocol + ","
                + packet.Remarks + ",\""
                + packet.Message + "\",\""
                + packet.Offsets + "\",\""
                + packet.HexLines + "\",\""
                + packet.AlphaLines + "\"\r\n";

            // ASCII encoding turns any non-ASCII character into '?'.
            byte[] buf = _encoder.GetBytes(data);

            fs.Write(buf, 0, buf.Length);

            // Always true; a failed write throws instead.
            return result;
        }
    }
}
