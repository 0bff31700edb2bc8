/*
 * Extracts a firmware revision and an optional file number from a package filename. For example,
 * fw2130_2.tgz gives revision 2130 and file number 2.
 */
using System;
using System.Text.RegularExpressions;

namespace RtuAdmin.App.Downloading
{
    public class FirmwarePackageFilenameParser : IFirmwarePackageFilenameParser
    {
        public FileDescriptor Parse(string filename)
        {
            // Matching ignores case. The revision must be exactly four digits and the file number
            // one digit. A name that doesn't match leaves both texts empty, so TryParse yields 0
            // for each instead of throwing; a missing file number also gives 0.
            var regex = new Regex(@"^((fw)|(firmware))(?<revNum>\d{4})(_(?<fileNumber>\d))?.tgz$", RegexOptions.IgnoreCase);
            var matches = regex.Matches(filename);
            string revNumText = "";
            string fileNumberText = "";
            if (matches.Count == 1)
            {
                revNumText = matches[0].Groups["revNum"].Value;
                fileNumberText = matches[0].Groups["fileNumber"].Value;
            }
            int revNum;
            int fileNumber;
            Int32.TryParse(revNumText, out revNum);
            Int32.TryParse(fileNumberText, out fileNumber);
            return new FileDescriptor {FwRevision = revNum, FileNumber = fileNumber};
        }

        public class FileDescriptor
        {
            public int FileNumber { get; set; }
            public int FwRevision { get; set; }
        }
    }
}
