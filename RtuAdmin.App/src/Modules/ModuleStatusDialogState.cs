/*
 * Dialog states numbered explicitly from 1 to 4, so the default value 0 matches none of them.
 */
using System.CodeDom.Compiler;

namespace RtuAdmin.App.Modules
{
    public enum ModuleStatusDialogState
    {
        Initializing     = 1,
        Initialized      = 2,
        ModuleCheckError = 3,
        ConnectionError  = 4
    } ;
}
