/*
 * Base for file serialisers. GetBytes runs Write against an in-memory BinaryWriter and returns
 * what was written. The base Read and Write throw, so a subclass must override them.
 */
using System;
using System.IO;

namespace Zalnemex.Protocols.Kf.KFPackets
{
	public class KFFileParser
	{
		/// <summary>
		/// 1st 2 bytes
		/// </summary>
		public static Int32 Segment
		{
			// Static and fixed at 0, as are Offset and FileSize.
			get {return 0;}
		}

		/// <summary>
		/// 3rd 2 bytes
		/// </summary>
		public static Int32 Offset
		{
			get { return 0; }
		}

		/// <summary>
		/// 5th byte
		/// </summary>
		public static Int32 FileSize
		{
			get { return 0; }
		}

		public byte[] GetBytes()
		{
			var m = new MemoryStream();
			var w = new BinaryWriter(m);
			Write(w);
			return m.ToArray();
		}

		public virtual void Read(BinaryReader r)
		{
			throw (new Exception("Read not implemented"));
		}

		public virtual void Write(BinaryWriter w)
		{
			throw (new Exception("Write not implemented"));
		}
		
	}
}
