using Zalnemex.Utilities;

namespace RtuAdmin.App.Utilities
{
	/// <summary>
	/// One wait-then-send step for SerialExchange.WaitSend: texts to wait for, a command to send, a
	/// timeout in milliseconds (0 means practically none), and error texts paired with their
	/// messages. WaitSend does not read ProgressStr.
	/// </summary>
	public class SerialExchangeRequest
	{
		#region Public Fields

		/// <summary>
		/// An array of pairs - each pair is an error text to look for and its error message
		/// </summary>
		public Pair[] Errors;

		/// <summary>
		/// ProgressStr
		/// </summary>
		public string ProgressStr;

		/// <summary>
		/// SendStr
		/// </summary>
		public string SendStr;

		/// <summary>
		/// Timeout
		/// </summary>
		public long Timeout;

		/// <summary>
		/// An array of strings with the key inside
		/// </summary>
		public string[] WaitStrs;

		#endregion

		#region Constructors

		public SerialExchangeRequest(string waitStr, string sendStr, long timeout)
			: this(waitStr, sendStr, timeout, null, null)
		{
		}

		public SerialExchangeRequest(string waitStr, string sendStr, long timeout, string progressStr)
			: this(waitStr, sendStr, timeout, progressStr, null)
		{
		}

		public SerialExchangeRequest(string waitStr, string sendStr, long timeout, Pair[] errors)
			: this(waitStr, sendStr, timeout, null, errors)
		{
		}

		public SerialExchangeRequest(string waitStr,
			string sendStr,
			long timeout,
			string progressStr,
			Pair[] errors)
		{
			// A single wait text is wrapped in a one-element array because matching iterates over
			// WaitStrs.
			this.WaitStrs = new string[1];
			this.WaitStrs[0] = waitStr;
			this.SendStr = sendStr;
			this.Timeout = timeout;
			this.ProgressStr = progressStr;
			this.Errors = errors;
		}

		public SerialExchangeRequest(string[] waitStrs,
			string sendStr,
			long timeout,
			string progressStr,
			Pair[] errors
			)
		{
			this.WaitStrs = waitStrs;
			this.SendStr = sendStr;
			this.Timeout = timeout;
			this.ProgressStr = progressStr;
			this.Errors = errors;
		}

		#endregion
	}
}
