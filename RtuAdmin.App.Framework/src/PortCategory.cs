/*
 * Defines port kinds as integer values; many names alias one value, so ToString on such a value
 * returns only one of its names.
 */
namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// NotSpecified is 0, so it is the default value.
    /// </summary>
    public enum PortCategory
    {
        NotSpecified = 0,
        Ethernet,
        Serial,
        Modem,
        Usb,
        Line2,
        Hart,
        Radio,
        Wiz3,
        Wiz5,
        TCPIP = Ethernet,
        IpNetwork = Ethernet,
        RS232 = Serial,
        Dialout = Modem,
        USB = Usb,
        Wiz3Ec = Wiz3,
        Wiz5Ec = Wiz5,
        RS485 = 10,
        Serial300 = 11,
        Serial1200 = 12,
        Serial2400 = 13,
        Network = Ethernet,
        ControlNet = Wiz5,
        /// <summary>
        /// WAN jumps to 16, leaving 14 and 15 without a name; a cast to either gives a value that
        /// ToString prints as a number.
        /// </summary>
        WAN = 16,
        Terminal = 17,
        Passthru = 18,
        PassThruIn = 19,
        PassThruOut = 20,
        EthernetIn = 21,
        EthernetOut = 22,
        RTU = 23,
        Virtual = 24,
        VirtualX = 25
    }
}
