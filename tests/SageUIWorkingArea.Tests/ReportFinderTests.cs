/*
 * Tests the report tree of the "Mapas" panel on the default page, reading its private TreeView and
 * preview-picture fields through reflection. The tree's nodes come from the template, and only
 * report nodes carry command data in their Tag. Selecting a report shows a preview, while
 * selecting a group or a node without a picture clears it. Pressing Enter on a selected report
 * writes its Execute line to the host output.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sage.UI.WorkingArea;
using Xunit;

namespace SageUIWorkingArea.Tests
{
    public class ReportFinderTests
    {
        private static TreeView Tree(TestArea area)
        {
            // _Reports is a private field of the panel container, read with TestArea.Field.
            return (TreeView)TestArea.Field(area.Shell._Page.Workspace.GetPanel("Mapas").Container, "_Reports");
        }

        private static bool HasPicture(TestArea area)
        {
            object picture = TestArea.Field(area.Shell._Page.Workspace.GetPanel("Mapas").Container, "_PreviewPicture");
            // HasPicture is read by reflection because the test never refers to the picture
            // control's type.
            return (bool)picture.GetType().GetProperty("HasPicture").GetValue(picture);
        }

        [Fact]
        public void TreeIsBuiltFromTheTemplate()
        {
            using (TestArea area = new TestArea())
            {
                area.Run("Default");
                TreeView tree = Tree(area);

                Assert.Equal(new[] { "Vendas", "Contabilidade" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                // The path [1][0][0] reaches a report two levels below the second top-level node.
                Assert.Equal("Balancete geral", tree.Nodes[1].Nodes[0].Nodes[0].Text);
                // A report's Tag holds the command data that is later passed to the host.
                Assert.Equal("Report.TrialBalance;TrialBalance", tree.Nodes[1].Nodes[0].Nodes[0].Tag);
                // Group nodes have no Tag, which marks them as nodes that cannot be opened.
                Assert.Null(tree.Nodes[1].Tag);
            }
        }

        [Fact]
        public void SelectingAReportShowsItsPreviewAndOthersShowNone()
        {
            using (TestArea area = new TestArea())
            {
                area.Run("Default");
                TreeView tree = Tree(area);

                // The selections alternate between picture and none, so each check shows the
                // preview being replaced or cleared and not just left over from the last
                // selection.
                tree.SelectedNode = tree.Nodes[0].Nodes[1];
                Assert.True(HasPicture(area));
                tree.SelectedNode = tree.Nodes[1];
                Assert.False(HasPicture(area));
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                Assert.True(HasPicture(area));
                tree.SelectedNode = tree.Nodes[1].Nodes[1];
                Assert.False(HasPicture(area));
            }
        }

        [Fact]
        public void OpeningAReportSendsItsCommandToTheHost()
        {
            using (TestArea area = new TestArea())
            {
                area.Run("Default");
                TreeView tree = Tree(area);
                tree.SelectedNode = tree.Nodes[0].Nodes[1];

                // Enter is delivered through the protected OnKeyDown handler, called by
                // reflection.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { new KeyEventArgs(Keys.Enter) });

                // The command id is empty, and the node's Tag is passed unchanged as command data.
                Assert.True(TestArea.WaitFor(() => area.HostOutput.Contains(TestArea.Executed("Vendas mensais", "", "Report.MonthlySales;MonthlySales"))));
            }
        }
    }
}
