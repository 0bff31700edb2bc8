using System.Text;

namespace RtuAdmin.App.Capture
{
    public class CaptureWriter
    {
        protected static ASCIIEncoding _encoder = new ASCIIEncoding();

        public bool WritePacket(System.IO.Stream fs, CapturePacket packet)
        {
            var result = true;
            // Writes one CSV row. Message, offsets, hex and text columns are quoted, and remarks when
            // they hold a comma, quote or line break; the other columns are not. Source and target are
            // left empty when there is no parser.
            string data = packet.Date + ","
                + packet.Time + ","
                + ((packet.Parser != null) ? packet.Parser.SourceRtu.ToString() : "") + ","
                + ((packet.Parser != null) ? packet.Parser.TargetRtu.ToString() : "") + ","
                + packet.Direction + ","
                + packet.Protocol + ","
                + CsvIfNeeded(packet.Remarks) + ","
                + Csv(packet.Message) + ","
                + Csv(packet.Offsets) + ","
                + Csv(packet.HexLines) + ","
                + Csv(packet.AlphaLines) + "\r\n";

            // ASCII encoding turns any non-ASCII character into '?'.
            byte[] buf = _encoder.GetBytes(data);

            fs.Write(buf, 0, buf.Length);

            // Always true; a failed write throws instead.
            return result;
        }

        private static string Csv(object value)
        {
            string text = (value == null) ? "" : value.ToString();
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        private static string CsvIfNeeded(string text)
        {
            return (text != null && text.IndexOfAny(new[] {',', '"', '\r', '\n'}) >= 0) ? Csv(text) : text;
        }
    }
}
