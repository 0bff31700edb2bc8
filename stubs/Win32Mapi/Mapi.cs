// Stand-in for the Win32Mapi Simple-MAPI wrapper (mail sending through the user's mail client).
// There is no MAPI mail client to drive here, so the message is written as an .eml file (with
// its attachments) and handed by name to the desktop's document opener (xdg-open), which opens it
// in the program registered for mail (Mono's Process.Start hands no document to an opener).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Win32Mapi
{
    public class Mapi
    {
        private readonly List<string> _attachments = new List<string>();
        private bool _loggedOn;

        public bool Logon(IntPtr hwnd)
        {
            _loggedOn = true;
            return true;
        }

        public void Attach(string filePath)
        {
            _attachments.Add(filePath);
        }

        /// <summary>
        /// Writes the message with its attachments to a file in the temp folder and hands it to the opener.
        /// </summary>
        public bool Send(string subject, string body, bool showDialog)
        {
            if (!_loggedOn)
            {
                return false;
            }
            const string boundary = "----=_Part_0";
            var sb = new StringBuilder();
            sb.Append("X-Unsent: 1\r\n");
            sb.Append("Subject: " + subject + "\r\n");
            sb.Append("MIME-Version: 1.0\r\n");
            sb.Append("Content-Type: multipart/mixed; boundary=\"" + boundary + "\"\r\n\r\n");
            sb.Append("--" + boundary + "\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n" + body + "\r\n");
            foreach (string file in _attachments)
            {
                string name = Path.GetFileName(file);
                sb.Append("--" + boundary + "\r\n");
                sb.Append("Content-Type: application/octet-stream; name=\"" + name + "\"\r\n");
                sb.Append("Content-Transfer-Encoding: base64\r\n");
                sb.Append("Content-Disposition: attachment; filename=\"" + name + "\"\r\n\r\n");
                sb.Append(Convert.ToBase64String(File.ReadAllBytes(file), Base64FormattingOptions.InsertLineBreaks) + "\r\n");
            }
            sb.Append("--" + boundary + "--\r\n");
            string emlPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".eml");
            File.WriteAllText(emlPath, sb.ToString());
            if (showDialog)
            {
                Process.Start(new ProcessStartInfo("xdg-open", "\"" + emlPath + "\"") {UseShellExecute = false});
            }
            return true;
        }

        public void Logoff()
        {
            _loggedOn = false;
            _attachments.Clear();
        }
    }
}
