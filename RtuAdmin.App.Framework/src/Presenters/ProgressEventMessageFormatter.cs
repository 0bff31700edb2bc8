/*
 * Turns a chain of progress objects, linked through Inner, into one message. Kept messages are
 * joined by line breaks, a message starting with "_" is skipped, and one starting with "~"
 * discards everything gathered so far.
 */
using System.Text;
using IxvoRio.NWorkflow.ProgressMonitoring;

namespace RtuAdmin.App.Framework.Presenters
{
    public class ProgressEventMessageFormatter
    {
        public static string Format(IActivityProgress progress)
        {
            return progress.Message;
        }

        public static string Format(IProgress progress)
        {
            var formattedString = new StringBuilder();
            FormatEventMessage(progress, formattedString);
            return formattedString.ToString().Trim();
        }

        /// <summary>
        /// The first kept message ends with exactly one period, so "Building.." becomes
        /// "Building."; later messages go on new lines unchanged, and a later "~Done" leaves just
        /// "Done.".
        /// </summary>
        private static void FormatEventMessage(IProgress progress, StringBuilder stringBuilder)
        {
            if (progress != null)
            {
                if (!string.IsNullOrEmpty(progress.Message))
                {
                    if (!progress.Message.StartsWith("_") && !progress.Message.StartsWith("~"))
                    {
                        if (stringBuilder.Length > 0)
                        {
                            stringBuilder.AppendLine();
                            stringBuilder.AppendFormat("{0}", progress.Message);
                        }
                        else
                        {
                            stringBuilder.AppendFormat("{0}.", progress.Message.TrimEnd(new[] {'.'}));
                        }
                    }
                    else if (progress.Message.StartsWith("~"))
                    {
                        stringBuilder.Clear();
                        stringBuilder.AppendFormat("{0}.", progress.Message.Trim(new[] {'.', '~'}));
                    }
                }
                // Recursion continues past skipped and empty messages and stops at the first null
                // Inner.
                FormatEventMessage(progress.Inner, stringBuilder);
            }
        }
    }
}
