/*
 * Builds the ModulePoints layout for a module type. When the RTU type is G30SA, a second table is
 * tried first and its layouts win; these place points at CardStartIndex 128 or 64. For any other
 * RTU type, or when that table returns null, the general table is used, where every layout starts
 * at 0. A module type missing from the table consulted yields null, so callers must handle that.
 * Layouts that need them add namers and groups after construction.
 */
namespace RtuAdmin.App.Framework
{
    public class ModulePointsFactory
    {
        /// <summary>
        /// Under G30SA, a type found only in the general table, such as AI4, falls through to it;
        /// under any other RTU type, MX2, ACR and the other types found only in the G30SA table
        /// give null.
        /// </summary>
        public static ModulePoints GetModulePointTypes(RtuTypes rtuType, RTUModuleType modType)
        {
            ModulePoints mp = null;

            ModulePoints proc = null;

            if (rtuType == RtuTypes.G30SA)
                proc = GetModulePointTypes(modType);

            if (proc != null)
                return proc;

            switch (modType)
            {
                // Arguments are CardStartIndex, then count and start for AI, AO, DI and DO, then
                // the name. AI4 has 8 AI at 0-7; the empty blocks start at 8, just past it.
                case RTUModuleType.AI4:
                    mp = new ModulePoints(0,
                                          8, 0,
                                          0, 8,
                                          0, 8,
                                          0, 8,
                                          "AI1");
                    break;

                // 8 AI at 0-7 and 16 DI at 8-23. Namers split the DI points into underrange flags
                // 8-15 and overrange flags 16-23, each numbered 1-8 from its own start.
                case RTUModuleType.AI10:
                    mp = new ModulePoints(0,
                                          8, 0,
                                          0, 8,
                                          16, 8,
                                          0, 24,
                                          "AI10");
                    mp.AddNamer(8, 8, "DI", "Channel [chan] Underrange Flag");
                    mp.AddNamer(16, 8, "DI", "Channel [chan] Overrange Flag");
                    break;

                // Only 4 AO points, at 0-3.
                case RTUModuleType.AO2:
                    mp = new ModulePoints(0,
                                          0, 0,
                                          4, 0,
                                          0, 4,
                                          0, 4,
                                          "AO2");
                    break;

                // 4 AO at 0-3 and 4 DI at 4-7; the DI points are described as open-loop
                // indications for channels 1-4.
                case RTUModuleType.AO3:
                    mp = new ModulePoints(0,
                                          0, 0,
                                          4, 0,
                                          4, 4,
                                          0, 8,
                                          "AO3");
                    mp.AddNamer(4, 4, "DI", "Channel [chan] Open Loop Indication");
                    break;

                // 16 DI at 0-15 and 7 AI at 16-22, all counter-named, so RealAnalogOffsets is
                // empty for this module.
                case RTUModuleType.DI10:
                    mp = new ModulePoints(0,
                                          7, 16,
                                          0, 0,
                                          16, 0,
                                          0, 16,
                                          "DI10");
                    mp.AddNamer(16, 7, "AI", "Counter [chan]");
                    break;

                // 16 DI at 0-15 and 8 AI at 16-23, described as counts at 16-19 and frequencies at
                // 20-23. Both descriptions contain "Counter", so IsCounter holds for all eight.
                case RTUModuleType.DI5:
                    mp = new ModulePoints(0,
                                          8, 16,
                                          0, 0,
                                          16, 0,
                                          0, 16,
                                          "DI5");
                    mp.AddNamer(16, 4, "AI", "Counter [chan]");
                    mp.AddNamer(20, 4, "AI", "Counter [chan] Frequency");
                    break;

                // DI1, DO1 and DO5 each have a single block starting at 0: 16 DI, 8 DO and 16 DO.
                case RTUModuleType.DI1:
                    mp = new ModulePoints(0,
                                          0, 0,
                                          0, 0,
                                          16, 0,
                                          0, 16,
                                          "DI1");
                    break;

                case RTUModuleType.DO1:
                    mp = new ModulePoints(0,
                                          0, 0,
                                          0, 0,
                                          0, 0,
                                          8, 0,
                                          "DO1");
                    break;

                case RTUModuleType.DO5:
                    mp = new ModulePoints(0,
                                          0, 0,
                                          0, 0,
                                          0, 0,
                                          16, 0,
                                          "DO5");
                    break;

                // 8 DI at 0-7 and 8 DO at 8-15.
                case RTUModuleType.IO2:
                    mp = new ModulePoints(0,
                                          0, 0,
                                          0, 0,
                                          8, 0,
                                          8, 8,
                                          "IO2");
                    break;

                // IO3 and IO5 share this base: 4 AI at 0-3, 1 AO at 4, 4 DI at 5-8 and 4 DO at
                // 9-12.
                case RTUModuleType.IO3:
                    mp = new ModulePoints(0,
                                          4, 0,
                                          1, 4,
                                          4, 5,
                                          4, 9,
                                          "IO3");
                    break;

                // 2 AI at 0-1, 8 DI at 2-9 and 2 DO at 10-11.
                case RTUModuleType.IO4:
                    mp = new ModulePoints(0,
                                          2, 0,
                                          0, 2,
                                          8, 2,
                                          2, 10,
                                          "IO4");
                    break;

                // IO5 adds a namer over the DI block and an AI group at 13-16. GetChannelNum
                // numbers the group as AI channels 5-8, while descriptions number it 1-4 through
                // its counter namer, which also keeps it out of RealAnalogOffsets.
                case RTUModuleType.IO5:
                    mp = new ModulePoints(0,
                                          4, 0,
                                          1, 4,
                                          4, 5,
                                          4, 9,
                                          "IO5");
                    mp.AddNamer(5, 4, "DI", "Digital Input [chan]");
                    mp.AddGroup(13, 4, IoType.AnalogueInput);
                    mp.AddNamer(13, 4, "AI", "DI [chan] Counter");
                    break;

                // 4 AI at 0-3, 8 DI at 4-11 and 3 DO at 12-14, plus an AI group at 15-17 numbered
                // as AI channels 5-7; the layout is named "PS11" as written.
                case RTUModuleType.PS2x:
                    mp = new ModulePoints(0,
                                          4, 0,
                                          0, 4,
                                          8, 4,
                                          3, 12,
                                          "PS11");
                    mp.AddGroup(15, 3, IoType.AnalogueInput);
                    break;

                // CP30 and the three MC types have no points, so every offset list for them is
                // empty and every count is 0.
                case RTUModuleType.CP30:
                    mp = new ModulePoints(0,
                                          0, 0,
                                          0, 0,
                                          0, 0,
                                          0, 0,
                                          "CP30");
                    break;

                case RTUModuleType.MC30:
                case RTUModuleType.MC11:
                case RTUModuleType.MC31:
                    mp = new ModulePoints(0,
                                          0, 0,
                                          0, 0,
                                          0, 0,
                                          0, 0,
                                          "MC30");
                    break;
            }

            return mp;
        }

        /// <summary>
        /// Table used only when the RTU type is G30SA. Its layouts are shifted by CardStartIndex,
        /// and a type with no case returns null so the caller falls back to the general table.
        /// </summary>
        static ModulePoints GetModulePointTypes(RTUModuleType ModType)
        {
            switch (ModType)
            {
                // ACR, DCR and DCU share one layout: 5 AI at 0-4, 1 AO at 5, 4 DI at 6-9 and 3 DO
                // at 10-12, which gives offsets 128-140.
                case RTUModuleType.ACR:
                {
                    var mp = new ModulePoints(128,
                                              5, 0,
                                              1, 5,
                                              4, 6,
                                              3, 10,
                                              "ACR");
                    return mp;
                }


                case RTUModuleType.DCR:
                {
                    var mp = new ModulePoints(128,
                                              5, 0,
                                              1, 5,
                                              4, 6,
                                              3, 10,
                                              "DCR");
                    return mp;
                }

                case RTUModuleType.DCU:
                {
                    var mp = new ModulePoints(128,
                                              5, 0,
                                              1, 5,
                                              4, 6,
                                              3, 10,
                                              "DCU");
                    return mp;
                }

                // The G30's own AC/DC power supply: the power cards' layout above, taken as a guess.
                case RTUModuleType.PS30ACDC:
                {
                    var mp = new ModulePoints(128,
                                              5, 0,
                                              1, 5,
                                              4, 6,
                                              3, 10,
                                              "PS30");
                    return mp;
                }

                // 6 AI at 0-5, 14 DI at 6-19 and 8 DO at 20-27, which gives offsets 64-91.
                case RTUModuleType.MX2:
                {
                    var mp = new ModulePoints(64,
                                              6, 0,
                                              0, 6,
                                              14, 6,
                                              8, 20,
                                              "MX2");
                    return mp;
                }

                // Adds 2 AO at 6-7 to the MX2 layout, which moves DI to 8-21 and DO to 22-29, for
                // offsets 64-93.
                case RTUModuleType.MX3:
                {
                    var mp = new ModulePoints(64,
                                              6, 0,
                                              2, 6,
                                              14, 8,
                                              8, 22,
                                              "MX3");
                    return mp;
                }

                // 16 DI at 0-15 and 16 DO at 16-31, which gives offsets 64-95.
                case RTUModuleType.MX4:
                {
                    var mp = new ModulePoints(64,
                                              0, 0,
                                              0, 0,
                                              16, 0,
                                              16, 16,
                                              "MX4");
                    return mp;
                }

                // The G30 base beside the processor has no points of its own either.
                case RTUModuleType.G30Proc:
                case RTUModuleType.G30Base_Cp_B:
                {
                    var mp = new ModulePoints(0,
                                              0, 0,
                                              0, 0,
                                              0, 0,
                                              0, 0,
                                              "G30");
                    return mp;
                }
                // An empty layout like the one above, differing only in its name.
                case RTUModuleType.G30SA:
                {
                    var mp = new ModulePoints(0,
                                              0, 0,
                                              0, 0,
                                              0, 0,
                                              0, 0,
                                              "G30SA");
                    return mp;
                }
                // This null is what sends the public overload on to the general table.
                default:
                    return null;
            }
        }
    }
}
