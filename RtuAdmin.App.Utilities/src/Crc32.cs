/*
 * Computes a table-driven, bit-reflected 32-bit checksum. The constructor builds a 256-entry
 * lookup table once, and every overload reduces its input to bytes first: a DataSet through its
 * XML text, a string through ASCII.
 */
using System;
using System.Data;
using System.Text;

namespace RtuAdmin.App.Utilities
{
	public class Crc32
	{
		private readonly uint[] table;

		public Crc32()
		{
			uint num = 3988292384u;
			this.table = new uint[256];
			for (uint num2 = 0u; num2 < (uint)this.table.Length; num2 += 1u)
			{
				uint num3 = num2;
				for (int i = 8; i > 0; i--)
				{
					if ((num3 & 1u) == 1u)
					{
						num3 = (num3 >> 1 ^ num);
					}
					else
					{
						num3 >>= 1;
					}
				}
				this.table[num2] = num3;
			}
		}

		public uint ComputeChecksum(DataSet dataSet)
		{
			string text = dataSet.GetXml();
			return this.ComputeChecksum(text);
		}

		public uint ComputeChecksum(string str)
		{
			return this.ComputeChecksum(new ASCIIEncoding().GetBytes(str));
		}

		public uint ComputeChecksum(byte[] bytes)
		{
			// The register starts at all ones and is complemented on return, so an empty array
			// gives 0.
			uint num = uint.MaxValue;
			for (int i = 0; i < bytes.Length; i++)
			{
				byte b = (byte)(num & 255u ^ bytes[i]);
				num = (num >> 8 ^ this.table[b]);
			}
			return ~num;
		}

		public byte[] ComputeChecksumBytes(byte[] bytes)
		{
			return BitConverter.GetBytes(this.ComputeChecksum(bytes));
		}
	}
}
