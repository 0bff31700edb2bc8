/*
 * Opens the user guide, either at its start or at the page for a given help topic.
 */
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Help
{
    public class ContextHelp
    {
        private readonly UserGuide _userGuide;
        private readonly HelpTopicNames _nameMapping;
        public ContextHelp(UserGuide userGuide)
        {
            _nameMapping = new HelpTopicNames();
            _userGuide = userGuide;
        }

        public void Show()
        {
            _userGuide.Show();
        }

        /// <summary>
        /// The UserGuide topic opens the guide with no page name. Any other topic is mapped to a
        /// page name by HelpTopicNames.
        /// </summary>
        public void Show(HelpTopics topic)
        {
            if (topic == HelpTopics.UserGuide)
            {
                _userGuide.Show();
            }
            else
            {
                _userGuide.Show(_nameMapping.GetName(topic));
            }
        }
    }
}
