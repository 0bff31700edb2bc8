/*
 * Event data with one public flag for active RTU communication.
 */
using System;

namespace RtuAdmin.App
{
	public class CommunicatingToRTUEventArgs : EventArgs
	{
		public bool CommunicatingToRTU;
	}
}
