/*
 * Carries an I/O value request and its IOPoint results. Each IOPoint holds a value with its
 * timestamp, flags and type, and can count how long the value has stayed at a chosen inactive
 * value.
 */
using System;
using System.Collections.Generic;

namespace Zalnemex.Protocols.Kf.KFPackets
{
	public class KFReqIOValuesEventArgs : KFResponseEventArgs
	{
		public int Rack = -1;
		public int Slot = -1;
		public int RtuAddress = -1;
		public int StartIndex;
		public int NumberOfPoints;
		public List<IOPoint> IOPoints = null;
	}

	public class IOPoint
	{
		public uint sec;
		public ushort msec;
		public byte flags;
		public byte type;
		private object _value = null;
		public object _inactiveValue = null;
		private bool _useInactive = false;
		private int _inactiveCount = 0;
		/// <summary>
		/// The number of consecutive inactive readings needed before IsInactive turns true.
		/// </summary>
		public int MaxInactiveCount = 10;

		public IOPoint()
		{
		}
		public IOPoint(object value, uint sec, ushort msec, byte flags, byte type)
			: this()
		{
			this.Value = value;
			this.sec = sec;
			this.msec = msec;
			this.flags = flags;
			this.type = type;
		}
		/// <summary>
		/// Copies the value and metadata but not the inactive settings, so the copy starts
		/// untracked.
		/// </summary>
		public IOPoint(IOPoint iopoint)
			: this()
		{
			this.Value = iopoint.Value;
			sec = iopoint.sec;
			msec = iopoint.msec;
			flags = iopoint.flags;
			type = iopoint.type;
		}

		public object InactiveValue
		{
			// Enables tracking without clearing the current count.
			set
			{
				this._inactiveValue = value;
				_useInactive = true;
			}
		}

		public bool IsInactive
		{
			get
			{
				return _useInactive && !(_inactiveCount < MaxInactiveCount);
			}
		}

		public object Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
				// Any other value, or tracking being off, restarts the count. With
				// MaxInactiveCount 10, the tenth inactive value in a row makes IsInactive true.
				if (!_useInactive || !Equals(_value, _inactiveValue))
				{
					_inactiveCount = 0;
				}
				else
				{
					if (_inactiveCount < MaxInactiveCount)
					{
						_inactiveCount++;
					}
				}
			}
		}

		public static bool Equal(IOPoint ioPoint1, IOPoint ioPoint2)
		{

			if (ioPoint1.sec == ioPoint2.sec && ioPoint1.msec == ioPoint2.msec && ioPoint1.flags == ioPoint2.flags) {
				if (ioPoint1.type == ioPoint2.type) {
					try
					{
						// Bits 4-5 of type pick the comparison: type 0x20 gives 2, a float
						// compare. A value of 3 or a failed conversion yields false.
						var t = (ioPoint1.type >> 4) & 0x3;
						switch (t)
						{
							case 0: {return (Convert.ToInt32(ioPoint1.Value) == Convert.ToInt32(ioPoint2.Value));}
							case 1: {return (Convert.ToUInt32(ioPoint1.Value) == Convert.ToUInt32(ioPoint2.Value));}
							case 2: {return (Convert.ToSingle(ioPoint1.Value) == Convert.ToSingle(ioPoint2.Value));}
						}
					}
					catch
					{
					}
				}

			}
			return false;
		}

		/// <summary>
		/// Returns false and 0 when Value cannot be converted.
		/// </summary>
		public bool GetFloatValue(out double val)
		{
			try
			{
				val = Convert.ToDouble(Value);
				return true;
			}
			catch
			{
				val = 0;
				return false;
			}
		}

		public bool GetInt32Value(out Int32 val)
		{
			try
			{
				val = Convert.ToInt32(Value);
				return true;
			}
			catch
			{
				val = 0;
				return false;
			}
		}
	}

}
