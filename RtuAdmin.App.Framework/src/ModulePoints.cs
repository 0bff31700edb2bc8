/*
 * Describes one module's points as four main blocks of consecutive card-relative indexes, one per
 * type in AI, AO, DI, DO order, plus optional extra groups and namers that relabel index ranges.
 * Offsets are indexes plus CardStartIndex, and lookups subtract it again before checking groups
 * and then the main blocks. Channels count from 1 within a block, and a type's group continues the
 * numbering after its main block. Namers are searched in the order added and override type names
 * and descriptions. A namer whose description mentions "counter" marks its range as counters,
 * which offset lists can leave out.
 */
using System.Collections.Generic;

namespace RtuAdmin.App.Framework
{
    public class ModulePoints
    {
        /// <summary>
        /// GetIoName and GetIoType(string) convert between positions in this array and IoType by
        /// casting, so each name's position is taken as that type's numeric value.
        /// </summary>
        public static string[] IOTYPENAMES = new string[] { "AI", "AO", "DI", "DO" };
        /// <summary>
        /// Each type's main block is a start index and a count; a zero count means no main block,
        /// though GetChannelNum still compares against its start.
        /// </summary>
        public readonly int AiIdx;
        public readonly int AiNum;
        public readonly int AoIdx;
        public readonly int AoNum;
        /// <summary>
        /// Added to every card-relative index to form an offset.
        /// </summary>
        public readonly int CardStartIndex;
        public readonly int DiIdx;
        public readonly int DiNum;
        public readonly int DoIdx;
        public readonly int DoNum;
        public readonly string Name;
        /// <summary>
        /// GetNumPoints, GetIndexes and GetIndexFromChannel use only the first group of each type;
        /// AllOffsets, GetIoType and GetChannelNum find any group that contains an index.
        /// </summary>
        readonly List<ModulePointGroup> _groups = new List<ModulePointGroup>();
        /// <summary>
        /// Searched front to back, so where ranges overlap the namer added first wins.
        /// </summary>
        readonly LinkedList<ChannelNamer> _namers = new LinkedList<ChannelNamer>();

        public ModulePoints(int cardStartIndex,
                            int aiNum, int aiIdx,
                            int aoNum, int aoIdx,
                            int diNum, int diIdx,
                            int doNum, int doIdx,
                            string name)
        {
            CardStartIndex = cardStartIndex;

            AiNum = aiNum;
            AiIdx = aiIdx;

            AoNum = aoNum;
            AoIdx = aoIdx;

            DiNum = diNum;
            DiIdx = diIdx;

            DoNum = doNum;
            DoIdx = doIdx;

            Name = name;
        }

        /// <summary>
        /// Main blocks in AI, AO, DI, DO order with counters included, each followed by the first
        /// group of its type, then the ranges of every other group.
        /// </summary>
        public List<int> AllOffsets
        {
            get
            {
                var all = new List<int>();
                AddSomeOffsets(all, IoType.AnalogueInput, true);
                AddSomeOffsets(all, IoType.AnalogueOutput, true);
                AddSomeOffsets(all, IoType.DigitalInput, true);
                AddSomeOffsets(all, IoType.DigitalOutput, true);

                // GetIndexes has already appended each type's first group, so those groups are
                // skipped here by reference comparison and no offset is listed twice.
                foreach (var g in _groups)
                {
                    if (g == GetGroupFromIoType(g.IoType)) continue;
                    for (var i = 0; i < g.Num; i++)
                        all.Add(g.Index + i + CardStartIndex);
                }

                return all;
            }
        }

        /// <summary>
        /// Includes counter-named ranges. For DI5, whose AI points 16-23 are all counter-named,
        /// this lists 16-23 while RealAnalogOffsets is empty.
        /// </summary>
        public List<int> AnalogOffsets
        {
            get
            {
                var off = new List<int>();
                AddSomeOffsets(off, IoType.AnalogueInput, true);
                AddSomeOffsets(off, IoType.AnalogueOutput, true);
                return off;
            }
        }

        /// <summary>
        ///   Returns indexes of REAL analogue values. ie. not counters.
        /// </summary>
        public List<int> RealAnalogOffsets
        {
            get
            {
                var off = new List<int>();
                AddSomeOffsets(off, IoType.AnalogueInput, false);
                AddSomeOffsets(off, IoType.AnalogueOutput, false);
                return off;
            }
        }

        public void AddGroup(int index, int num, IoType ioType)
        {
            var g = new ModulePointGroup(index, num, ioType);
            AddGroup(g);
        }

        /// <summary>
        /// IsCounter compares startIndex with card-relative indexes.
        /// </summary>
        public void AddNamer(int startIndex, int numChannels, string shortName, string description)
        {
            var n = new ChannelNamer(startIndex, numChannels, shortName, description);
            _namers.AddLast(n);
        }

        /// <summary>
        /// A point in a group is numbered after the type's main block: in IO5, offset 13 lies in
        /// the AI group starting at 13, the index becomes 13 + 4 = 17, and the channel is 17 - 13 +
        /// 1 = 5.
        /// </summary>
        public int GetChannelNum(int offset)
        {
            var channel = 0;

            var index = offset - CardStartIndex;

            var startIndex = 0;

            var g = GetGroupFromIndex(index);

            if (g != null)
            {
                startIndex = g.Index;
                switch (g.IoType)
                {
                    case IoType.AnalogueInput:
                        index += AiNum;
                        break;

                    case IoType.AnalogueOutput:
                        index += AoNum;
                        break;

                    case IoType.DigitalInput:
                        index += DiNum;
                        break;

                    case IoType.DigitalOutput:
                        index += DoNum;
                        break;
                }
            }
            else
            {
                // Each later check overrides the earlier ones, so the start used is that of the
                // last type, in AI, AO, DI, DO order, whose start does not exceed the index;
                // counts are not consulted. In IO3, index 6 gives 6 - 5 + 1 = 2.
                if (index >= AiIdx) startIndex = AiIdx;
                if (index >= AoIdx) startIndex = AoIdx;
                if (index >= DiIdx) startIndex = DiIdx;
                if (index >= DoIdx) startIndex = DoIdx;
            }

            channel = (index - startIndex) + 1;
            return channel;
        }

        /// <summary>
        /// For AI10 index 9 the namer starting at 8 gives "Channel 2 Underrange Flag"; index 2 has
        /// no namer, so "Input" becomes "Input 3".
        /// </summary>
        public string GetDescription(int index, string desc)
        {
            var chanNum = GetDescriptionChanNum(index);

            // The placeholder is appended first so the plain text also gets the channel number; a
            // namer's description replaces the text, and any [chan] it holds is filled in instead.
            desc += " [chan]";

            var n = GetNamer(index);
            if (n != null) desc = n.Description;

            desc = desc.Replace("[chan]", chanNum.ToString());

            return desc;
        }

        /// <summary>
        /// Inside a namer's range, channels count from 1 at the namer's start: DI5 offset 21, in
        /// the namer starting at 20, gives 2, where GetChannelNum gives 6.
        /// </summary>
        public int GetDescriptionChanNum(int offset)
        {
            var chanNum = 99999;

            var n = GetNamer(offset);

            if (n == null)
            {
                chanNum = GetChannelNum(offset);
            }
            else
            {
                chanNum = offset - n.StartIndex + 1;
            }
            return chanNum;
        }

        /// <summary>
        /// Ranges run from Index to MaxIndex inclusive; the first match in the order added wins.
        /// </summary>
        public ModulePointGroup GetGroupFromIndex(int index)
        {
            foreach (var g in _groups)
            {
                if (index >= g.Index && index <= g.MaxIndex)
                    return g;
            }

            return null;
        }

        /// <summary>
        /// Inverse of GetChannelNum: channels 1 to the main-block count map into the main block,
        /// and higher ones map into the first group, so IO5 AI channel 5 gives (5 - 4 - 1) + 13 =
        /// 13. Outside the main block, with no group, the block's start is returned; -1 remains
        /// only for a type that matches no case.
        /// </summary>
        public int GetIndexFromChannel(int chanNum, IoType ioType)
        {
            var index = -1;
            var num = 0;

            switch (ioType)
            {
                case IoType.AnalogueInput:
                    num = AiNum;
                    index = AiIdx;
                    break;

                case IoType.AnalogueOutput:
                    num = AoNum;
                    index = AoIdx;
                    break;

                case IoType.DigitalInput:
                    num = DiNum;
                    index = DiIdx;
                    break;

                case IoType.DigitalOutput:
                    num = DoNum;
                    index = DoIdx;
                    break;
            }

            if (chanNum > 0 && chanNum <= num)
            {
                index += (chanNum - 1);
            }
            else
            {
                var g = GetGroupFromIoType(ioType);

                if (g != null)
                    index = (chanNum - num - 1) + g.Index;
            }

            return index;
        }

        /// <summary>
        /// For IO5 AI with counters excluded this gives 0-3, because the group 13-16 is named "DI
        /// [chan] Counter".
        /// </summary>
        public int[] GetIndexes(IoType ioType, bool includeCounters)
        {
            var num = 0;
            var index = 0;

            switch (ioType)
            {
                case IoType.AnalogueInput:
                    num = AiNum;
                    index = AiIdx;
                    break;

                case IoType.AnalogueOutput:
                    num = AoNum;
                    index = AoIdx;
                    break;

                case IoType.DigitalInput:
                    num = DiNum;
                    index = DiIdx;
                    break;

                case IoType.DigitalOutput:
                    num = DoNum;
                    index = DoIdx;
                    break;
            }

            var all = new List<int>();
            for (var i = 0; i < num; i++)
            {
                if (includeCounters ||
                    !IsCounter(index + i))
                {
                    all.Add(index + i);
                }
            }


            var g = GetGroupFromIoType(ioType);
            if (g != null)
            {
                for (var i = g.Index; i <= g.MaxIndex; i++)
                {
                    if (includeCounters ||
                        !IsCounter(i))
                    {
                        all.Add(i);
                    }
                }
            }

            return all.ToArray();
        }

        public string GetIoName(int offset)
        {
            var io = "!!";

            var n = GetNamer(offset);

            if (n == null)
            {
                var type = GetIoType(offset);
                io = IOTYPENAMES[(int) type];
            }
            else
            {
                io = n.ShortName;
            }
            return io;
        }

        /// <summary>
        /// Case and surrounding spaces are ignored. A name not in IOTYPENAMES gives -1 cast to
        /// IoType rather than an error.
        /// </summary>
        public static IoType GetIoType(string typeName)
        {
            var name = typeName.ToUpper().Trim();
            var t = (IoType) System.Array.IndexOf(IOTYPENAMES, name);
            return t;
        }

        /// <summary>
        ///   Return the first namer relevant to given offset.
        /// </summary>
        public ChannelNamer GetNamer(int offset)
        {
            ChannelNamer n = null;

            foreach (var namer in _namers)
            {
                if (namer.UseThis(offset))
                {
                    n = namer;
                    break;
                }
            }

            return n;
        }

        /// <summary>
        /// IO5 has 4 + 4 = 8 AI points and PS2x has 4 + 3 = 7.
        /// </summary>
        public int GetNumPoints(IoType ioType)
        {
            var num = 0;

            var g = GetGroupFromIoType(ioType);
            if (g != null)
                num += g.Num;

            switch (ioType)
            {
                case IoType.AnalogueInput:
                    num += AiNum;
                    break;

                case IoType.AnalogueOutput:
                    num += AoNum;
                    break;

                case IoType.DigitalInput:
                    num += DiNum;
                    break;

                case IoType.DigitalOutput:
                    num += DoNum;
                    break;
            }
            return num;
        }

        /// <summary>
        /// For ACR, with CardStartIndex 128, DI channel 1 maps to index 6 and offset 134.
        /// </summary>
        public int GetOffsetFromChannel(int chanNum, IoType ioType)
        {
            var index = GetIndexFromChannel(chanNum, ioType);
            var offset = index + CardStartIndex;
            return offset;
        }

        public List<int> GetOffsets(IoType ioType, bool includeCounters)
        {
            var off = new List<int>();
            AddSomeOffsets(off, ioType, includeCounters);
            return off;
        }

        /// <summary>
        /// Matches any namer whose description contains "counter" in any letter case and whose
        /// range StartIndex up to StartIndex + NumChannels, exclusive, holds the index; DI10's
        /// namer marks 16-22.
        /// </summary>
        public bool IsCounter(int index)
        {
            foreach (var n in _namers)
            {
                if (n.Description.ToLower().Contains("counter"))
                {
                    if (n.StartIndex <= index)
                    {
                        var maxIndex = n.StartIndex + n.NumChannels;
                        if (index < maxIndex)
                            return true;
                    }
                }
            }
            return false;
        }

        void AddGroup(ModulePointGroup group)
        {
            _groups.Add(group);
        }

        /// <summary>
        /// AnalogOffsets, RealAnalogOffsets, GetOffsets and the main part of AllOffsets are all
        /// filled through this method.
        /// </summary>
        void AddSomeOffsets(List<int> all, IoType ioType, bool includeCounters)
        {
            var indexes = GetIndexes(ioType, includeCounters);
            foreach (var i in indexes)
            {
                all.Add(i + CardStartIndex);
            }
        }

        ModulePointGroup GetGroupFromIoType(IoType ioType)
        {
            foreach (var g in _groups)
            {
                if (g.IoType == ioType)
                    return g;
            }

            return null;
        }

        /// <summary>
        /// A containing group wins; otherwise start and count are checked in AI, AO, DI, DO order,
        /// and an index in no range reports IoType.AnalogueInput.
        /// </summary>
        IoType GetIoType(int offset)
        {
            var io = IoType.AnalogueInput;

            var index = offset - CardStartIndex;

            var g = GetGroupFromIndex(index);

            if (g != null)
            {
                io = g.IoType;
            }
            else
            {
                if (index >= AiIdx && index < (AiIdx + AiNum))
                    io = IoType.AnalogueInput;
                else
                    if (index >= AoIdx && index < (AoIdx + AoNum))
                        io = IoType.AnalogueOutput;
                    else
                        if (index >= DiIdx && index < (DiIdx + DiNum))
                            io = IoType.DigitalInput;
                        else
                            if (index >= DoIdx && index < (DoIdx + DoNum))
                                io = IoType.DigitalOutput;
            }
            return io;
        }
    }
}
