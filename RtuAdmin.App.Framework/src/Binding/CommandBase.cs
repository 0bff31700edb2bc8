/*
 * Keeps a command's enabled flag, which starts true and is overwritten whenever a bool parameter
 * arrives.
 */
namespace RtuAdmin.App.Framework.Binding
{
    public class CommandBase
    {
        private bool _enabled = true;

        protected bool IsEnabled(object param)
        {
            // A null or non-bool parameter gives null here, so the last stored state is returned.
            var commandEnabled = param as bool?;
            if (commandEnabled != null)
            {
                _enabled = commandEnabled.Value;
            }
            return _enabled;
        }
    }
}
