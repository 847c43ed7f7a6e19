/*
 * Checks the two static collectors of ticked nodes on a hand-built tree, without opening any form.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BelsaNor.Tests
{
    public class TreeSelectionTests
    {
        /// <summary>
        /// Builds a node whose tick follows its state image: 0 is unticked, and 1 and 2 are ticked.
        /// </summary>
        private static TreeNode Node(string text, int state, params TreeNode[] children)
        {
            TreeNode node = new TreeNode(text, children) { StateImageIndex = state, Checked = state != 0 };
            node.Tag = new FolderIdGetSet { Type = "EML Folder" };
            return node;
        }

        [Fact]
        public void OtherTargetsTakeFullyCheckedFoldersWithoutTheirSubtreeAndSearchPartlyCheckedOnes()
        {
            TreeNode root = Node("Root", 2,
                Node("Whole", 1, Node("WholeChild", 1)),
                Node("Part", 2, Node("PartChild", 1), Node("PartOther", 0)),
                Node("None", 0, Node("NoneChild", 0)));

            List<TreeNode> others = new List<TreeNode>();
            // Only root.Nodes is passed, so Root itself is never collected. FindCheckedNodesOthers
            // takes a fully ticked node (1) and skips its subtree, and takes a partly ticked node
            // (2) and then searches its children: Whole, Part, PartChild. FindCheckedNodes takes
            // every ticked node in depth-first order, so it adds WholeChild as well.
            MainFormCustom.FindCheckedNodesOthers(others, root.Nodes);
            List<TreeNode> all = new List<TreeNode>();
            MainFormCustom.FindCheckedNodes(all, root.Nodes);

            Assert.Equal(new[] { "Whole", "Part", "PartChild" }, others.Select(n => n.Text));
            Assert.Equal(new[] { "Whole", "WholeChild", "Part", "PartChild" }, all.Select(n => n.Text));
        }
    }
}
