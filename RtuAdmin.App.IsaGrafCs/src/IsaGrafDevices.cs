/*
 * Builds and looks up the fixed I/O device descriptors for two RTU kinds: CP30RTU with four I/O
 * types and G30RTU with nine. The constructor first reads each device's RefDevice number from the
 * IODevice table by name. It then builds one descriptor array per RTU kind from those numbers, so
 * the reads must come first. Callers find a descriptor either by RTU kind and I/O type, where the
 * I/O type is the array index, or by a RefDevice number matched against the stored fields in a
 * fixed order.
 */
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.IsaGrafCs
{
    public class IsaGrafDevices
    {
        public const int BOOLEAN = 1;
        /// <summary>
        /// RTU kind selectors passed as rtuType to Get, GetAllDevices and NumIoTypes: CP30RTU is 0
        /// and G30RTU is 1.
        /// </summary>
        public const int CP30RTU = 0;
        public const int DINT = 3;
        /// <summary>
        /// DI_COUNT, DI_QUAD, DI_FREQ, DO_FREQ and DO_PULSE (4 to 8) are the positions of the extra
        /// entries built by MakeG30 and returned by GetFromRefDevice. Reordering that array would
        /// make them point at the wrong descriptors.
        /// </summary>
        public const int DI_COUNT = 4;
        public const int DI_FREQ = 6;
        public const int DI_QUAD = 5;
        public const int DO_FREQ = 7;
        public const int DO_PULSE = 8;
        public const int FREE_ATTRIB = 3;
        public const int G30RTU = 1;
        /// <summary>
        /// These counts must equal the number of entries built by MakeCP30 (4) and MakeG30 (9),
        /// since NumIoTypes reports them as the number of valid indexes.
        /// </summary>
        public const int NUM_CP30_IOTYPES = 4;

        public const int NUM_G30_IOTYPES = 9;
        /// <summary>
        /// In both arrays, input devices get READ_ATTRIB and output devices get FREE_ATTRIB.
        /// </summary>
        public const int READ_ATTRIB = 1;
        public const int REAL = 4;
        public const int WRITE_ATTRIB = 2;
        /// <summary>
        /// Indexed by I/O type and built once in the constructor. GetAllDevices hands out these
        /// array instances themselves, so every caller shares the same descriptors.
        /// </summary>
        private readonly IsaGrafDevice[] CP30Devices;
        private readonly IsaGrafDevice[] G30Devices;
        private readonly IsaGrafDataSet IsaDataSet;
        /// <summary>
        /// RefDevice numbers filled by InitDeviceNums; each stays 0 when its name has no row in the
        /// IODevice table.
        /// </summary>
        private int RefDeviceAI_CP30;
        private int RefDeviceAI_G30;

        public int RefDeviceAI_G30_Real;

        private int RefDeviceAO_CP30;
        private int RefDeviceAO_G30;
        private int RefDeviceDI_CP30;
        private int RefDeviceDI_G30;

        public int RefDeviceDI_G30_Counter;

        public int RefDeviceDI_G30_Freq;

        public int RefDeviceDI_G30_Quad;

        private int RefDeviceDO_CP30;
        private int RefDeviceDO_G30;
        private int RefDeviceDO_G30_Freq;

        private int RefDeviceDO_G30_Pulse;

        #region public

        public IsaGrafDevices(IsaGrafDataSet isaSet)
        {
            IsaDataSet = isaSet;

            // InitDeviceNums must run before MakeCP30 and MakeG30, because the descriptors are
            // built from the RefDevice fields; if the arrays were built first, they would capture
            // 0 for every device.
            InitDeviceNums();

            CP30Devices = MakeCP30();
            G30Devices = MakeG30();
        }

        /// <summary>
        /// The numeric value of ioType is used directly as the array index: only 0 to 3 are valid
        /// for CP30 and 0 to 8 for G30, which the asserts check. For example, Get(G30RTU, type 6)
        /// returns the DI.Freq entry. Any rtuType other than CP30RTU or G30RTU yields null.
        /// </summary>
        public IsaGrafDevice Get(int rtuType, Framework.IoType ioType)
        {
            DebugUtil.Assert((int)ioType >= 0, "IsGrafDevice.Get ioType<0: ioType=" + ioType);

            if (rtuType == CP30RTU)
            {
                DebugUtil.Assert((int)ioType < CP30Devices.Length, "IsGrafDevice.Get ioType>=NUM_IOTYPES: ioType=" + ioType);
                return CP30Devices[(int)ioType];
            }
            else if (rtuType == G30RTU)
            {
                DebugUtil.Assert((int)ioType < G30Devices.Length, "IsGrafDevice.Get ioType>=NUM_IOTYPES: ioType=" + ioType);
                return G30Devices[(int)ioType];
            }

            return null;
        }

        /// <summary>
        /// Returns the stored array itself rather than a copy, or null for an unknown rtuType.
        /// </summary>
        public IsaGrafDevice[] GetAllDevices(int rtuType)
        {
            if (rtuType == CP30RTU)
            {
                return CP30Devices;
            }
            else if (rtuType == G30RTU)
            {
                return G30Devices;
            }

            return null;
        }

        /// <summary>
        /// Reverse lookup from a RefDevice number to its descriptor, checking the CP30 fields
        /// before the G30 ones. If two fields hold the same number, for example both 0 because
        /// their names were not found, the earlier branch wins. A number that matches no field
        /// yields null.
        /// </summary>
        public IsaGrafDevice GetFromRefDevice(int refDevice)
        {
            if (refDevice == RefDeviceAI_CP30)
            {
                return CP30Devices[0];
            }
            else if (refDevice == RefDeviceAO_CP30)
            {
                return CP30Devices[1];
            }
            else if (refDevice == RefDeviceDI_CP30)
            {
                return CP30Devices[2];
            }
            else if (refDevice == RefDeviceDO_CP30)
            {
                return CP30Devices[3];
            }
            else if (refDevice == RefDeviceAI_G30)
            {
                return G30Devices[0];
            }
            else if (refDevice == RefDeviceAO_G30)
            {
                return G30Devices[1];
            }
            else if (refDevice == RefDeviceDI_G30)
            {
                return G30Devices[2];
            }
            else if (refDevice == RefDeviceDO_G30)
            {
                return G30Devices[3];
            }
            else if (refDevice == RefDeviceDI_G30_Counter)
            {
                return G30Devices[4];
            }
            else if (refDevice == RefDeviceDI_G30_Quad)
            {
                return G30Devices[5];
            }
            else if (refDevice == RefDeviceDI_G30_Freq)
            {
                return G30Devices[6];
            }
            else if (refDevice == RefDeviceDO_G30_Freq)
            {
                return G30Devices[7];
            }
            else if (refDevice == RefDeviceDO_G30_Pulse)
            {
                return G30Devices[8];
            }

            return null;
        }

        /// <summary>
        /// Asks DbTable.Find for the IODevice row whose Name column matches deviceName and returns
        /// its RefDevice value cast to int, or 0 when no row is found.
        /// </summary>
        public int GetRefDevice(string deviceName)
        {
            var refDevice = 0;
            var row = DbTable.Find(IsaDataSet.TblIODevice, "Name", deviceName);
            if (row != null)
            {
                refDevice = (int)row["RefDevice"];
            }

            return refDevice;
        }

        /// <summary>
        /// Each field receives the integer value at call time. Calling this again after
        /// construction changes only the fields, not the descriptors already built from the earlier
        /// values.
        /// </summary>
        public void InitDeviceNums()
        {
            RefDeviceAI_CP30 = GetRefDevice("rtunetAnalogIn");
            RefDeviceAO_CP30 = GetRefDevice("rtunetAnalogOut");
            RefDeviceDI_CP30 = GetRefDevice("rtunetDigitalIn");
            RefDeviceDO_CP30 = GetRefDevice("rtunetDigitalOut");

            RefDeviceAI_G30 = GetRefDevice("IoAI");
            RefDeviceAO_G30 = GetRefDevice("IoAO");
            RefDeviceDI_G30 = GetRefDevice("IoDI");
            RefDeviceDO_G30 = GetRefDevice("IoDO");

            RefDeviceDI_G30_Counter = GetRefDevice("IoCI");
            RefDeviceDI_G30_Freq = GetRefDevice("IoFI");
            RefDeviceDI_G30_Quad = GetRefDevice("IoQC");
            RefDeviceDO_G30_Freq = GetRefDevice("IoFO");
            RefDeviceDO_G30_Pulse = GetRefDevice("IoPO");
        }

        /// <summary>
        /// Any rtuType other than CP30RTU, including unknown values, is counted as G30 and gets 9.
        /// </summary>
        public static int NumIoTypes(int rtuType)
        {
            if (rtuType == CP30RTU)
            {
                return NUM_CP30_IOTYPES;
            }

            return NUM_G30_IOTYPES;
        }

        #endregion public

        #region private

        /// <summary>
        /// Entry order is fixed as Analog Input, Analog Output, Digital Input, Digital Output,
        /// matching indexes 0 to 3 in GetFromRefDevice. The third argument is passed through
        /// unchanged.
        /// </summary>
        private IsaGrafDevice[] MakeCP30()
        {
            IsaGrafDevice[] devs = {
                new IsaGrafDevice(RefDeviceAI_CP30, 	IsaDataSet.IoPoint_D,	218,	DataDirection.INPUTDIRECTION,	READ_ATTRIB,	IsaDataSet.Groups.AiGroup,  "AI", 	"Analog Input"),
                 new IsaGrafDevice(RefDeviceAO_CP30, 	IsaDataSet.IoPoint_D,	227,	DataDirection.OUTPUTDIRECTION,	FREE_ATTRIB,	IsaDataSet.Groups.AoGroup,  "AO", 	"Analog Output"),
                new IsaGrafDevice(RefDeviceDI_CP30, 	IsaDataSet.IoPoint_B,	224,	DataDirection.INPUTDIRECTION,	READ_ATTRIB,	IsaDataSet.Groups.DiGroup,  "DI", 	"Digital Input"),
                 new IsaGrafDevice(RefDeviceDO_CP30,	IsaDataSet.IoPoint_B,	221,	DataDirection.OUTPUTDIRECTION,	FREE_ATTRIB,	IsaDataSet.Groups.DoGroup,  "DO", 	"Digital Output"),
            };

            return devs;
        }

        /// <summary>
        /// The first four entries follow the CP30 layout. Entries 4 to 8 are the counter, quad,
        /// frequency input, frequency output and pulse output variants at DI_COUNT to DO_PULSE. The
        /// input variants reuse the DI group and third argument 230, and the output variants reuse
        /// the DO group and 233. DO.Freq is the only entry built with IoPoint_R.
        /// </summary>
        private IsaGrafDevice[] MakeG30()
        {
            IsaGrafDevice[] devs = {
                new IsaGrafDevice(RefDeviceAI_G30,       IsaDataSet.IoPoint_D,       239,        DataDirection.INPUTDIRECTION,   READ_ATTRIB,    IsaDataSet.Groups.AiGroup,      "AI",               "Analog Input"),
                new IsaGrafDevice(RefDeviceAO_G30,       IsaDataSet.IoPoint_D,       245,        DataDirection.OUTPUTDIRECTION,  FREE_ATTRIB,    IsaDataSet.Groups.AoGroup,      "AO",               "Analog Output"),
                new IsaGrafDevice(RefDeviceDI_G30,       IsaDataSet.IoPoint_B,       230,        DataDirection.INPUTDIRECTION,   READ_ATTRIB,    IsaDataSet.Groups.DiGroup,      "DI",               "Digital Input"),
                new IsaGrafDevice(RefDeviceDO_G30,       IsaDataSet.IoPoint_B,       233,        DataDirection.OUTPUTDIRECTION,  FREE_ATTRIB,    IsaDataSet.Groups.DoGroup,      "DO",               "Digital Output"),
                new IsaGrafDevice(RefDeviceDI_G30_Counter, IsaDataSet.IoPoint_D,     230,        DataDirection.INPUTDIRECTION,   READ_ATTRIB,    IsaDataSet.Groups.DiGroup,      "DI.Counter",       "Digital Input Counter"),
                new IsaGrafDevice(RefDeviceDI_G30_Quad,  IsaDataSet.IoPoint_D,       230,        DataDirection.INPUTDIRECTION,   READ_ATTRIB,    IsaDataSet.Groups.DiGroup,      "DI.Quad",          "Digital Input Quad Counter"),
                new IsaGrafDevice(RefDeviceDI_G30_Freq,  IsaDataSet.IoPoint_D,       230,        DataDirection.INPUTDIRECTION,   READ_ATTRIB,    IsaDataSet.Groups.DiGroup,      "DI.Freq",          "Digital Input Frequency Counter"),
                new IsaGrafDevice(RefDeviceDO_G30_Freq,  IsaDataSet.IoPoint_R,       233,        DataDirection.OUTPUTDIRECTION,  FREE_ATTRIB,    IsaDataSet.Groups.DoGroup,      "DO.Freq",          "Digital Output Frequency Counter"),
                new IsaGrafDevice(RefDeviceDO_G30_Pulse, IsaDataSet.IoPoint_D,       233,        DataDirection.OUTPUTDIRECTION,  FREE_ATTRIB,    IsaDataSet.Groups.DoGroup,      "DO.Pulse",         "Digital Output Pulse Counter"),
            };

            return devs;
        }
        #endregion private
    }
}
