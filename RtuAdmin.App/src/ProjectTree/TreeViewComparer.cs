using System;
using System.Collections;
using System.Windows.Forms;

namespace RtuAdmin.App.ProjectTree
{
    /// <summary>
    /// Order of the project tree: under a node, groups come first, then RTUs, then the other
    /// nodes (security, backups) in the order they were added; nodes of one kind are sorted by
    /// text, with numbers compared by value so "9 : Pump" comes before "10 : Tank".
    /// </summary>
    public class TreeViewComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var a = x as TreeNode;
            var b = y as TreeNode;
            if (a == null || b == null)
            {
                return 0;
            }
            int rankA = Rank(a);
            int rankB = Rank(b);
            if (rankA != rankB)
            {
                return rankA.CompareTo(rankB);
            }
            if (rankA == 2)
            {
                return a.Index.CompareTo(b.Index);
            }
            return CompareText(a.Text, b.Text);
        }

        private static int Rank(TreeNode node)
        {
            var data = (node as TBTreeNode)?.Tag as TreeNodeData;
            if (data == null)
            {
                return 1;
            }
            switch (data.NodeType)
            {
                case NavTreeNodeType.Group:
                    return 0;
                case NavTreeNodeType.RTU:
                case NavTreeNodeType.Project:
                    return 1;
                default:
                    return 2;
            }
        }

        private static int CompareText(string a, string b)
        {
            long numberA, numberB;
            if (long.TryParse(LeadingNumber(a), out numberA) && long.TryParse(LeadingNumber(b), out numberB) && numberA != numberB)
            {
                return numberA.CompareTo(numberB);
            }
            return string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
        }

        private static string LeadingNumber(string text)
        {
            int length = 0;
            while (length < text.Length && char.IsDigit(text[length]))
            {
                length++;
            }
            return text.Substring(0, length);
        }
    }
}
