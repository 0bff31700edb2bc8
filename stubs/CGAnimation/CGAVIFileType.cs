// Stand-in for the CG.Animation shell-animation control library: the animation kinds the file
// transfer dialogs ask for. The dialogs show a progress bar in place of the animation.
using System;

namespace CG.Animation
{
    [Flags]
    public enum CGAVIFileType
    {
        CGAI_SLOW_AVI = 1,
        CGAI_FAST_AVI = 2,
        CGAI_GIF = 4,
        FileTypeSpreadsheet = 8
    }
}
