/*
 * Builds a WPF stack with a bold banner line, then each body line as wrapped text. An empty
 * TextBlock before each line acts as a spacer.
 */
using System.Windows;
using System.Windows.Controls;

namespace RtuAdmin.App.Framework.Views
{
    public class BannerAndBodyTextElementsBuilder
    {
        public string Banner { get; set; }
        public string[] Body { get; set; }

        /// <summary>
        /// The width limit applies to body lines only, not the banner. A null Body throws at the
        /// foreach.
        /// </summary>
        public UIElement GetContent(int maxWidth = 250)
        {
            var stackPanel = new StackPanel(); 
            stackPanel.Children.Add(new TextBlock { Text = Banner, FontWeight = FontWeights.Bold });
            foreach (var line in Body)
            {
                stackPanel.Children.Add(new TextBlock());
                stackPanel.Children.Add(new TextBlock
                {
                    Text = line,
                    TextWrapping = TextWrapping.Wrap,
                    MaxWidth = maxWidth
                });
            }
            return stackPanel;
        }
    }
}
