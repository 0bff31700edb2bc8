/*
 * Gathers pre-save errors: AddError ignores null or blank text, and Error joins the stored
 * messages with CRLF.
 */
using System.Collections.Generic;
using System.Linq;

namespace RtuAdmin.App.Framework
{
    public class PreSaveNotificationEvent
    {
        private readonly List<string> _errors = new List<string>();

        public bool HasError
        {
            get { return _errors.Any(); }
        }

        public string Error
        {
            get
            {
                // Only messages longer than one character appear here, so a lone one-character
                // error sets HasError yet leaves Error empty.
                return string.Join("\r\n", _errors.Where(x => x.Length > 1));
            }
        }

        public void AddError(string error)
        {
            if (!string.IsNullOrWhiteSpace(error))
            {
                _errors.Add(error);
            }
        }
    }
}
