using System;
using System.Windows;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Utilities;
using RtuAdmin.Users.Views;

namespace RtuAdmin.Users.ViewModels.Dialogs
{
    /// <summary>
    /// A modal dialog over the owning window: title, heading, body paragraphs and the texts of
    /// its two buttons (no cancel button when that text is null).
    /// </summary>
    public abstract class DialogViewModelBase
    {
        private readonly string _title;
        private readonly string _heading;
        private readonly string[] _body;
        private readonly string _acceptText;
        private readonly string _cancelText;
        private readonly IOwningWindow _owner;
        private readonly INavigationController _navigation;
        private readonly HelpTopics? _helpTopic;

        protected DialogViewModelBase(string title, string heading, string[] body, string acceptText, string cancelText,
                                      IOwningWindow owner, INavigationController navigation, HelpTopics? helpTopic)
        {
            _title = title;
            _heading = heading;
            _body = body;
            _acceptText = acceptText;
            _cancelText = cancelText;
            _owner = owner;
            _navigation = navigation;
            _helpTopic = helpTopic;
        }

        /// <summary>
        /// True when the dialog was closed with its accept button.
        /// </summary>
        public bool DialogResult { get; private set; }

        /// <summary>
        /// Shows the dialog until it is closed. validate, if given, is asked on accept: a
        /// message keeps the dialog open and is shown in it.
        /// </summary>
        protected bool Run(UIElement input = null, Func<string> validate = null)
        {
            var view = new DialogView(_title, _heading, _body, input, _acceptText, _cancelText, _owner, _navigation, _helpTopic)
                       {
                           Validate = validate
                       };
            DialogResult = view.ShowDialog() == true;
            return DialogResult;
        }
    }
}
