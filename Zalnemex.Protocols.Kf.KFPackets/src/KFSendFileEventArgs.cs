/*
 * Decodes a file segment. A big-endian Segment, Offset and Pin surround a one-byte length at byte
 * 4, followed by that many data bytes from byte 7, which AppendFile can write to disk.
 */
using System;
using System.IO;

namespace Zalnemex.Protocols.Kf.KFPackets
{
	public class KFSendFileEventArgs : KFResponseEventArgs
	{
		public int Segment;
		public int Offset;
		public int FileLength;
		public int Pin;
		public byte[] FileBytes = null;

		/// <summary>
		/// Creates the file if it is absent, otherwise appends; throws when no data was parsed.
		/// </summary>
		public void AppendFile(string path)
		{
			if (FileBytes != null)
			{
				try
				{
					FileStream fs = null;
					if (!File.Exists(path))
					{
						fs = File.Create(path);
					}
					else
					{
						fs = File.Open(path, FileMode.Append);
					}
					fs.Write(FileBytes, 0, FileBytes.Length);
					fs.Close();
					fs.Dispose();
				}
				catch (Exception e)
				{
					throw (e);
				}
			}
			else
			{
				throw new Exception("No File Bytes");
			}
		}

		public override void FromBytes(byte[] b)
		{
			Segment = (b[0] << 8) + b[1];
			Offset = (b[2] << 8) + b[3];
			// One byte, so a segment carries at most 255 data bytes.
			FileLength = b[4];
			Pin = (b[5] << 8) + b[6];
			FileBytes = new byte[FileLength];
			Array.Copy(b, 7, FileBytes, 0, FileLength);
		}
		public override bool HasEnoughBytes(byte[] b)
		{
			return (b.Length >= 7) && ((b.Length >= 7 + b[4]));
		}

		public override byte[] ToBytes()
		{
			return base.ToBytes();
		}
	}
}
