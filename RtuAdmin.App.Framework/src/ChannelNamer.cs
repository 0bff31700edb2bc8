/*
 * Holds a contiguous, inclusive block of channel indices with a short name and a description, and
 * tests whether a given index falls inside that block.
 */
namespace RtuAdmin.App.Framework
{
    public class ChannelNamer
    {
        public string Description = "????? [chan] ????";
        private readonly int _endIndex;
        public int NumChannels;
        public string ShortName = "??";
        public int StartIndex;

        public ChannelNamer(int startIndex, int numChannels, string shortName, string description)
        {
            StartIndex = startIndex;
            NumChannels = numChannels;
            ShortName = shortName;
            Description = description;
            // The end is inclusive and fixed here. Start 4 with 3 channels gives 6, so indices 4
            // to 6 match. Zero channels gives 3, so nothing matches, and later edits to StartIndex
            // or NumChannels do not move it.
            _endIndex = StartIndex + NumChannels - 1;
        }

        public bool UseThis(int index)
        {
            return index >= StartIndex && index <= _endIndex;
        }
    }
}
