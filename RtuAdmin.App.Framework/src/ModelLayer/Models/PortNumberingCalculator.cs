/*
 * Converts the port and card slot held by an IPortNumberingModel into a display location and back,
 * and works out the port number used by the comms analyzer. OPTION_I2 ports use a "slot.port"
 * form, where the shown slot is the absolute card slot plus one; every other type uses the bare
 * port number.
 */
namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    using System;

    public class PortNumberingCalculator
    {
        private readonly IPortNumberingModel _portNumberingModel;


        public PortNumberingCalculator(IPortNumberingModel portNumberingModel)
        {
            _portNumberingModel = portNumberingModel;
        }


        public string LocationOnModule
        {
            get
            {
                // For example, card slot 2 and port 1 give "3.1"; Math.Abs makes slot -2 give
                // "3.1" as well.
                var optionI2Prefix = _portNumberingModel.PortType == RTUPortType.OPTION_I2 ? (Math.Abs(_portNumberingModel.CardSlotNumber) + 1) + "." : "";
                return optionI2Prefix + _portNumberingModel.PortNumber;
            }
            set
            {
                if (_portNumberingModel.PortType == RTUPortType.OPTION_I2)
                {
                    // For OPTION_I2, input without exactly two dot-separated parts is ignored;
                    // "3.1" sets slot 2 and port 1, and non-numeric parts make int.Parse throw.
                    var split = value.Split('.');
                    if (split.Length == 2)
                    {
                        _portNumberingModel.CardSlotNumber = int.Parse(split[0]) - 1;
                        _portNumberingModel.PortNumber = int.Parse(split[1]);
                    }
                }
                else
                {
                    // The whole string must parse as an integer, or int.Parse throws.
                    _portNumberingModel.PortNumber = int.Parse(value);
                }
            }
        }


        public int MajorLocationOnModule
        {
            get
            {
                var location = LocationOnModule;
                // Takes the text before the first dot; "3.1" gives 3, and a plain "5" gives 5.
                return LocationOnModule.Contains(".") ? int.Parse(location.Substring(0, location.IndexOf('.'))) : int.Parse(location);
            }
        }


        public int GetPortNumberForCommsAnalyzer()
        {
            if (_portNumberingModel.PortType != RTUPortType.OPTION_I2)
            {
                return _portNumberingModel.PortNumber;
            }
            // For OPTION_I2, port 1 maps to the absolute slot plus one and any other port to that
            // plus two; slot 2 gives 3 for port 1 and 5 for port 2.
            var moduleStartPort = Math.Abs(_portNumberingModel.CardSlotNumber);
            if (_portNumberingModel.PortNumber == 1)
            {
                return moduleStartPort + 1;
            }
            return moduleStartPort + 1 + 2;
        }
    }
}
