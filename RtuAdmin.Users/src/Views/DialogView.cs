using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Utilities;
using RtuAdmin.Users.Dialogs;

namespace RtuAdmin.Users.Views
{
    /// <summary>
    /// The modal window of the user and role dialogs: a heading, the body paragraphs, an optional
    /// input area and a message line, then Help (when a topic is given), the accept button and
    /// the cancel button (when it has a text). It is owned by the WinForms main window.
    /// </summary>
    public class DialogView : Window
    {
        private readonly TextBlock _message = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 250, Visibility = Visibility.Collapsed };

        public DialogView(string title, string heading, string[] body, UIElement input, string acceptText, string cancelText,
                          IOwningWindow owner, INavigationController navigation, HelpTopics? helpTopic)
        {
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            new WindowInteropHelper(this) { Owner = owner.Handle };

            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = heading, FontWeight = FontWeights.Bold, FontSize = 14, Margin = new Thickness(0, 0, 0, 8) });
            panel.Children.Add(new BodyTextElementsBuilder { Body = body ?? new string[0] }.GetContent());
            if (input != null)
            {
                panel.Children.Add(input);
            }
            panel.Children.Add(_message);

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
            if (helpTopic.HasValue)
            {
                var help = new Button { Content = "Help", MinWidth = 75, Margin = new Thickness(4, 0, 0, 0) };
                help.Click += (sender, e) => navigation.ShowHelp(helpTopic.Value);
                buttons.Children.Add(help);
            }
            var accept = new Button { Content = acceptText, IsDefault = true, MinWidth = 75, Margin = new Thickness(4, 0, 0, 0) };
            accept.Click += (sender, e) => OnAccept();
            buttons.Children.Add(accept);
            if (cancelText != null)
            {
                buttons.Children.Add(new Button { Content = cancelText, IsCancel = true, MinWidth = 75, Margin = new Thickness(4, 0, 0, 0) });
            }
            panel.Children.Add(buttons);
            Content = panel;
        }

        /// <summary>
        /// Asked on accept: a message keeps the window open and is shown; null closes it with a
        /// true result.
        /// </summary>
        public System.Func<string> Validate { get; set; }

        private void OnAccept()
        {
            string message = Validate == null ? null : Validate();
            if (message != null)
            {
                _message.Text = message;
                _message.Visibility = Visibility.Visible;
                return;
            }
            DialogResult = true;
        }
    }
}
