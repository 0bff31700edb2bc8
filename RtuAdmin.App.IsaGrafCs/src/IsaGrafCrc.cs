/*
 * Computes a checksum over the project data set, taken as XML without its resources section, plus
 * the text of the POU STF files. It keeps that value, together with a processor id, in a text file
 * in the download folder. WriteCrcFile records the current value, and IsCrcUnchanged recomputes it
 * and compares both values with the record.
 */
using System.IO;
using System.Text;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.IsaGrafCs
{
  public class IsaGrafCrc
  {
    private static string FILENAME = "isagrafcrc.txt";

    private readonly IIsaGrafDataSet _isaDataSet;
    private readonly IsaGrafSystem _isaSys;
    private readonly string _path;

    public IsaGrafCrc(IIsaGrafDataSet isaDataSet)
    {
      _isaDataSet = isaDataSet;
      _isaSys = isaDataSet.IsaSystem;
      // Joined with a backslash, so the file sits directly in the download folder.
      _path = _isaSys.DownloadIsagrafPath + "\\" + FILENAME;
    }

    public uint CalcCrc()
    {
      var sb = new StringBuilder();
      var crc = 0u;

      var crcAlgorithm = new Crc32();
      var xml = _isaDataSet.DataSet.GetXml();

      // Removing resource section because we are not using code gen.
      int start = xml.IndexOf("<_x005B_Resources_x005D_>");
      int end = xml.IndexOf("</_x005B_Resources_x005D_>");
      string[] files = _isaDataSet.Pous.GetStfFiles();
      // Only when both tags are found in order is anything hashed; otherwise the method returns 0.
      // The removal runs from the first opening tag through the end of the first closing tag:
      // start 100 and end 500 remove 426 characters, 26 of them being the closing tag itself.
      if (start > 0 && end > start)
      {
        xml = xml.Remove(start, end - start + "</_x005B_Resources_x005D_>".Length);
        sb.Append(xml);

        // Adding stf code portion to string for calculation.
        foreach (var file in files)
        {
          // Missing STF files are skipped, so they affect the result only by being absent.
          if (File.Exists(file))
          {
            string text = File.ReadAllText(file);
            sb.Append(text);
          }
        }

        var code = sb.ToString();
        crc = crcAlgorithm.ComputeChecksum(code);
      }

      return crc;
    }

    public bool IsCrcUnchanged(int newProcessorId)
    {
      bool retval = false;
      var crc = CalcCrc();
      uint oldFileCrcValue = 0;
      int oldFileProcessorId = 0;
      var result = ReadCrcFile(out oldFileCrcValue, out oldFileProcessorId);
      // A missing or unreadable file counts as changed.
      if (result)
        retval = (crc == oldFileCrcValue) && (newProcessorId == oldFileProcessorId);

      return retval;
    }

    public bool ReadCrcFile(out uint crc, out int processorId)
    {
      bool retval = false;
      crc = 0;
      processorId = 0;
      try
      {
        if (File.Exists(_path))
        {
          string filetext = File.ReadAllText(_path);
          // Expects text like 12345 7: the CRC, one space, then the processor id. If the id fails
          // to parse, crc keeps its parsed value but the method returns false.
          if ((filetext != null) && (filetext.Length >= 3))
          {
            var splitText = filetext.Split(" ".ToCharArray());
            if (splitText.Length >= 2)
            {
              retval = uint.TryParse(splitText[0], out crc);
              if (retval)
                retval = int.TryParse(splitText[1], out processorId);
            }
          }
        }
      }
      catch
      {
        // do nothing as it will be handled by default return
      }

      return retval;
    }

    public bool WriteCrcFile(int processorId)
    {
      bool retval = false;
      try
      {
        var crc = CalcCrc();
        if (File.Exists(_path))
          File.Delete(_path);
        var text = crc + " " + processorId;
        File.WriteAllText(_path, text);
        retval = true;
      }
      catch
      {
        // do nothing as it will be handled by default return
      }

      return retval;
    }

  }
}
