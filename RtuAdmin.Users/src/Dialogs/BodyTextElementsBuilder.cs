/*
 * Turns the Body strings into a vertical StackPanel of wrapped, non-focusable text blocks for a
 * dialog body; Body must be set before GetContent, or the loop throws.
 */
using System.Windows;
using System.Windows.Controls;

namespace RtuAdmin.Users.Dialogs
{
    public class BodyTextElementsBuilder
    {
        #region Public methods
        public UIElement GetContent(int maxWidth = 250)
        {
            StackPanel panel = new StackPanel();

            foreach (string item in Body)
            {
                // An empty TextBlock goes before each item but the first, as a spacer between
                // paragraphs with no leading gap.
                if (panel.Children.Count > 0)
                {
                    panel.Children.Add(new TextBlock { Focusable = false });
                }
                panel.Children.Add(new TextBlock { TextWrapping = System.Windows.TextWrapping.Wrap,
                                                   MaxWidth = maxWidth,
                                                   Text = item,
                                                   Focusable = false });
            }

            return panel;
        }
        #endregion

        #region Properties
        public string[] Body { set; get; }
        #endregion

    }
}
