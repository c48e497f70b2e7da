/*
 * Tests the favourites panel through its ListView and the frame's context menu, both reached by
 * private field name. Raise stands in for user input by invoking a protected On... handler that
 * takes the exact event-argument type. Option uses Raise to click a menu item chosen by its Tag,
 * optionally answering the confirmation box first. Saved reads the shell XML under
 * custom/UI/WorkingArea, so each test can check that a change to the list reached disk. The last
 * test runs the page again to check the saved settings are read back.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sage.UI.WorkingArea;
using Xunit;

namespace SageUIWorkingArea.Tests
{
    public class FavoritesTests
    {
        private static ListView List(TestArea area)
        {
            return (ListView)TestArea.Field(area.Shell._Page.Workspace.GetPanel("Favoritos").Container, "FavoritesListView");
        }

        private static string Saved(TestArea area)
        {
            return File.ReadAllText(Path.Combine(area.Folder, "custom", "UI", "WorkingArea", "ERP.WorkingAreaShell.xml"));
        }

        private static void Raise(object control, string method, EventArgs e)
        {
            Type type = control.GetType();
            // Climbs to the base type until one yields a non-public instance method with exactly
            // this parameter type. If none does, type becomes null and the next call throws.
            while (type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null) == null)
                type = type.BaseType;
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Chooses the option menu command on the favourites frame, answering a confirmation with
        /// the given button.
        /// </summary>
        private static void Option(TestArea area, string action, DialogResult answer = DialogResult.None)
        {
            // Registered before the click because the confirmation opens during it. With None, no
            // box is expected.
            if (answer != DialogResult.None) TestArea.WhenOpen("MessageBox", box => box.DialogResult = answer);
            ContextMenuStrip menu = (ContextMenuStrip)TestArea.Field(area.Shell._Page.Workspace.GetPanel("Favoritos").Frame, "contextMenuStrip");
            // Menu items are matched by their Tag string, not their text, and Single requires
            // exactly one match.
            Raise(menu, "OnItemClicked", new ToolStripItemClickedEventArgs(menu.Items.Cast<ToolStripItem>().Single(i => (string)i.Tag == action)));
            // Gives queued UI work time to finish before the caller inspects the list or the file.
            TestArea.Pump(100);
        }

        [Fact]
        public void FavoritesAreShownAndOpenedThroughTheHost()
        {
            using (TestArea area = new TestArea())
            {
                // Inserts an XML comment before the Facturas entry; the list must still show all
                // three items in file order.
                area.Edit("ERP.WorkingAreaShell.xml", "<FavoriteItem Text=\"Facturas\"", "<!-- vendas --><FavoriteItem Text=\"Facturas\"");
                area.Run("Default");
                ListView list = List(area);
                Assert.Equal(new[] { "Clientes", "Facturas", "Balancete" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                // One image per item.
                Assert.Equal(3, list.LargeImageList.Images.Count);

                list.Items[1].Selected = true;
                // Double-clicking the selected second item must send caption Facturas, command id
                // Favorite and data Invoices to the host.
                Raise(list, "OnDoubleClick", EventArgs.Empty);

                Assert.True(TestArea.WaitFor(() => area.HostOutput.Contains(TestArea.Executed("Facturas", "Favorite", "Invoices"))));
            }
        }

        [Fact]
        public void HostAddsAFavoriteThatIsWritten()
        {
            using (TestArea area = new TestArea())
            {
                area.Run("Default");

                // Added from the host side. It lands at the end of the list (index 3) and is
                // written with its image file as the Image attribute.
                area.Container.AddFavorite(new FavoritesItem { Text = "Fornecedores", Command = "Suppliers", ImageFile = "Clientes.png" });

                Assert.Equal("Fornecedores", List(area).Items[3].Text);
                Assert.Contains("<FavoriteItem Text=\"Fornecedores\" Command=\"Suppliers\" Image=\"Clientes.png\" />", Saved(area));
            }
        }

        [Fact]
        public void RenameAndDeleteAreWrittenAndNoKeepsTheItem()
        {
            using (TestArea area = new TestArea())
            {
                area.Run("Default");
                ListView list = List(area);
                list.Items[0].Selected = true;
                // The rename arrives through the label-edit event: Text changes and Command is
                // kept.
                Raise(list, "OnAfterLabelEdit", new LabelEditEventArgs(0, "Os meus clientes"));
                Assert.Contains("Text=\"Os meus clientes\" Command=\"Customers\"", Saved(area));

                list.Items[2].Selected = true;
                // Answering No leaves the item in both the list and the saved file.
                Option(area, "DEFAULT.FAVORITES.DELETE", DialogResult.No);
                Assert.Equal(3, list.Items.Count);
                Assert.Contains("TrialBalance", Saved(area));

                // The third item is still selected, so Yes removes it from both the list and the
                // file.
                Option(area, "DEFAULT.FAVORITES.DELETE", DialogResult.Yes);
                Assert.Equal(2, list.Items.Count);
                Assert.DoesNotContain("TrialBalance", Saved(area));
            }
        }

        [Fact]
        public void IconSizeAndViewAreWrittenAndReadBackOnTheNextRun()
        {
            using (TestArea area = new TestArea())
            {
                area.Run("Default");
                // Two commands in a row, icon size 48 and then the small-icon view, both saved as
                // attributes of Favorites.
                Option(area, "DEFAULT.FAVORITES.ICON48");
                Option(area, "DEFAULT.FAVORITES.SMALLICON");
                Assert.Contains("<Favorites Width=\"48\" Height=\"48\" ViewIcon=\"small\">", Saved(area));

                area.Run("Default");

                // The next run restores the saved size and view.
                Assert.Equal(48, List(area).LargeImageList.ImageSize.Width);
                Assert.Equal(View.SmallIcon, List(area).View);
                Option(area, "DEFAULT.FAVORITES.LARGEICON");
                Assert.Contains("ViewIcon=\"large\"", Saved(area));
            }
        }
    }
}
