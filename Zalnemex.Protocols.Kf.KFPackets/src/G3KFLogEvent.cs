using System;

namespace Zalnemex.Protocols.Kf.KFPackets
{
	/// <summary>
	/// Logging on Generic3 loggs events and alarms.
	/// See the Generic Protocol Specification "Event Logging" section for
	/// a more detailed breakdown of the following binary breakdown in the payload :
    /// 
	///       ---------------------------------
	///      |  Seconds Since 1970  (BCD)    |
	///      |  Seconds Since 1970           |
	///       ---------------------------------
	///      |  Milliseconds Since 1970      |
	///       ---------------------------------
	///      |       Value                   |
	///       ---------------------------------
	///      | Data Type |     Ref           |
	///       ---------------------------------
	///      |     Rtu       |     User      |
	///       ---------------------------------
	/// <para>	
	///SECONDS_SINCE_1970 	Seconds since 1/1/1970.
	///       (8bit) Most significant bits are BCD - parse with Utils.BCD_parse_fixed_point
	///       (3b349e59) - «714914635» - 714914635/3600/24/365=22,68 = 1992
	///       (3b349e59) - «714914635» - 714914635/86400(24h)=8276 16:10:35 + 6h of CET = 22956 
	///MILLISECONDS_SINCE_1970	Milliseconds since 1/1/1970
	///      (012a) - «298» - 0,298  
	///VALUE 	                Value
	///      (0000) - «0» - invalid value (because low byte is 0)
	///DATA_TYPE 	            Data type
	///              - 00b - set on poinst "engineering" data type
	///              - 01b - set on points "Bit" data type
	///              - 10b - set when changed to online
	///              - 11b - 32bit registers (log value can have 16bit value because of logging limitatins)
	///REF 	                Point  ref num
	///              - Binary output, Counter, Voltage, input bit - 0 = off, 1 = on, 2 = link, 3 = locked
	///              - System event ( j bits in link field)
	///RTU 	                RTU  address = 0 -> this unit
	///CLASS 	                Class of event
	///              - 0 system class
	///              - 1 alarm class
	///              - 2   normal class
	///              - 3   Not used
	///RTU 	                User specific value derived from system class
	///              - Digital output, Counter, Voltage, input bit -         user is 0 for off, 1 for on, 2 for link, 3 for locked
	///               - System event                             user can be used if logging needs additional 
	///				written reference that concerns system event because link parameter can be just 255 
	/// </para>
	/// </summary>
	public class G3KFLogEvent
	{
		const int SYSTEMLOG = 0;
		const int REG16BIT = 1;

		private KFLogEvent _logEvent;
		public KFLogEvent LogEvent 
		{
			get { return _logEvent; }
			set { _logEvent = value; }
		}

		const int LOG_BINARY_OUT = 0;
		const int LOG_ANALOG_OUT_1 = 1;
		const int LOG_ANALOG_OUT_2 = 2;
		const int LOG_BINARY_IN = 3;
		const int LOG_ANALOG_IN_1 = 4;
		const int LOG_ANALOG_IN_2 = 5;
		const int LOG_ALARM_LINK = 6;
		const int LOG_ALARM_VOLTAGE = 7;
		const int LOG_ALARM_SECURITY = 8;
		const int LOG_COUNTER_1 = 9;
		const int LOG_COUNTER_2 = 10;
		const int LOG_VOLTAGE = 11;
		const int LOG_SIGNAL = 12;
		const int LOG_TEMPERATURE = 13;

		static readonly string[] SystemLogRefStr = {
			"",
			"Cold Start",
			"Warm Start",
			"Cold Start Command", 
			"Warm Start Command",
			"Set Time",
			"Load Config", 
			"Load Ladder",
			"Reset Logs",
			"",
			"",
			"Battery Low",
			"Battery OK",
			"Port Access",
		};

		static readonly string[] Reg16BitRefStr = {
			"Digital Out",
			"Analog 1 Out",
			"Analog 2 Out",
			"Digital In",
			"Analog 1 In",
			"Analog 2 In",
			"Alarm Link",
			"Alarm Voltage",
			"Alarm Security",
			"Counter 1",
			"Counter 2",
			"Voltage",
			"Signal",
			"Temperature",
		};

		static readonly string[] BinaryOutValueStr = {
			"DO1 Off / DO2 Off",
			"DO1 On / DO2 Off",
			"DO1 Off / DO2 On",
			"DO1 On / DO2 On",
		};

		static readonly string[] BinaryInValueStr = {
			"DI1 Off / DI2 Off",
			"DI1 On / DI2 Off",
			"DI1 Off / DI2 On",
			"DI1 On / DI2 On",
		};

		static readonly string[] AlarmLinkValueStr = {
			"Normal",
			"Failed"
		};

		static readonly string[] AlarmVoltageValueStr = {
			"Normal",
			"Low Voltage"
		};

		static readonly string[] AlarmSecurityValueStr = {
			"Normal",
			"Locked"
		};

		static readonly string[] DataTypeStr = {
			"System Log",
			"16 Bit Register",
			"Register Bit",
			"32 bit Register",
		};

		/// <summary>
		/// DataType is two bits, so 0 to 3 always falls within DataTypeStr; the catch covers a null
		/// event.
		/// </summary>
		public string DataType
		{
			get
			{
				string rtn;
				try
				{
					rtn = (DataTypeStr[_logEvent.DataType]);
				}
				catch (Exception)
				{
					rtn = "Invalid";
				}
				return rtn;
			}
		}

		/// <summary>
		/// Only system log and 16 bit register types have reference names; other types return an
		/// empty string.
		/// </summary>
		public string Ref
		{
			get
			{
				string rtn = ("");
				try
				{
					if (_logEvent.DataType == SYSTEMLOG)
						rtn = (SystemLogRefStr[_logEvent.Ref]);
					if (_logEvent.DataType == REG16BIT)
						rtn = (Reg16BitRefStr[_logEvent.Ref]);
				}
				catch (Exception)
				{
					rtn = "Invalid";
				}
				return rtn;
			}
		}

		/// <summary>
		/// Formats as day/month/year then 24 hour time with milliseconds, e.g. 05/03/2012
		/// 14:07:09.250.
		/// </summary>
		public string TheDateTime
		{
			get
			{
				return _logEvent.Time.ToString("dd'/'MM'/'yyyy") + " " + _logEvent.Time.ToString("HH':'mm':'ss'.'fff");
			}
		}

		public string Value
		{
			get
			{
				string rtn = "";
				try
				{
					// System log events skip the point cases below and show their plain value.
					switch (_logEvent.DataType == SYSTEMLOG ? -1 : _logEvent.Ref)
					{
						case LOG_BINARY_OUT:
							// Values 0 to 3 map two outputs as bit pairs; 4 or more indexes past
							// the array and yields "Invalid".
							rtn = (BinaryOutValueStr[_logEvent.Value]);
							break;

						case LOG_BINARY_IN:
							rtn = (BinaryInValueStr[_logEvent.Value]);
							break;

						case LOG_ALARM_LINK:
							rtn = (AlarmLinkValueStr[_logEvent.Value]);
							break;

						case LOG_ALARM_VOLTAGE:
							rtn = (AlarmVoltageValueStr[_logEvent.Value]);
							break;

						case LOG_ALARM_SECURITY:
							rtn = (AlarmSecurityValueStr[_logEvent.Value]);
							break;

						case LOG_VOLTAGE:
							// Voltage is logged in tenths, so a value of 123 displays as 12.3.
							rtn = string.Format("{0:0.0}", (_logEvent.Value / 10.0));
							break;

						default:
							rtn = (_logEvent.Value.ToString());
							break;
					}
				}
				catch (Exception)
				{
					rtn = "Invalid";
				}
				return rtn;
			}
		}

	}
}
