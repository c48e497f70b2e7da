/*
 * Tests the process-flow panel by writing a page with a single "Fluxo" panel built from the
 * SalesFlow template, running it, and reaching into the drawing panel's private item and
 * connection lists through reflection. The helpers find the drawing, pick an item by its caption,
 * and fake a left click by calling the drawing's protected mouse handlers and then pumping
 * messages. One test checks how the fork and its branches are laid out and joined. The other
 * checks that a click reaches the host output only while the item's link is enabled.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SageUIWorkingArea.Tests
{
    public class ProcessFlowTests
    {
        private static Panel Drawing(TestArea area)
        {
            // The drawing is the private DrawingPanel field of the panel's container, and Field
            // reads it by reflection.
            return (Panel)TestArea.Field(area.Shell._Page.Workspace.GetPanel("Fluxo").Container, "DrawingPanel");
        }

        private static dynamic Item(TestArea area, string caption)
        {
            // Single throws if no item has the caption or if several do, so each caption used in
            // these tests must appear once in the template.
            return ((IEnumerable)TestArea.Field(Drawing(area), "_Items")).Cast<dynamic>().Single(i => i.Caption == caption);
        }

        private static void Click(TestArea area, int x, int y)
        {
            Panel drawing = Drawing(area);
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
            // Move is sent before click, as a real pointer would, so whatever the drawing does on
            // move has happened by the time the click is handled.
            typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(drawing, new object[] { e });
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(drawing, new object[] { e });
            // Pump runs queued window messages for 100 ms, which lets the click's work finish
            // before the caller asserts.
            TestArea.Pump(100);
        }

        private static TestArea Start()
        {
            TestArea area = new TestArea();
            // The page file must be written before Run, because Run reads the configuration.
            ShellTests.WritePage(area, "Fluxo|ProcessFlowGadget|SalesFlow");
            area.Run("Default");
            return area;
        }

        [Fact]
        public void ForkFansOutIntoItsBranchesAndBackIn()
        {
            using (TestArea area = Start())
            {
                dynamic quote = Item(area, "Orçamento"), order = Item(area, "Encomenda"), note = Item(area, "Guia de remessa");
                dynamic cash = Item(area, "Venda a dinheiro"), invoice = Item(area, "Factura");
                // Columns run left to right: quote, then order (with cash in the same column),
                // then note, then invoice.
                Assert.True(quote.Left < order.Left && order.Left < note.Left && note.Left < invoice.Left);
                Assert.Equal(order.Left, cash.Left);
                // The fork at quote places one branch above its row and one below it, and invoice
                // rejoins on quote's row.
                Assert.True(order.Top < quote.Top && quote.Top < cash.Top);
                Assert.Equal(quote.Top, invoice.Top);
                Assert.Equal(order.Top, note.Top);

                var lines = ((IEnumerable)TestArea.Field(Drawing(area), "_Connections")).Cast<dynamic>()
                    .Select(c => (string)c.StartingItem.Caption + ">" + (string)c.EndingItem.Caption).OrderBy(s => s);
                Assert.Equal(new[] { "Encomenda>Guia de remessa", "Guia de remessa>Factura", "Orçamento>Encomenda", "Orçamento>Venda a dinheiro", "Venda a dinheiro>Factura" }, lines);
            }
        }

        [Fact]
        public void ClickingAnItemSendsItsCommandUnlessItIsDisabled()
        {
            using (TestArea area = Start())
            {
                dynamic invoice = Item(area, "Factura");
                Click(area, invoice.Left + 5, invoice.Top + 5);
                // WaitFor pumps messages for up to 30 s until the host output holds the Execute
                // line for the item.
                Assert.True(TestArea.WaitFor(() => area.HostOutput.Contains(TestArea.Executed("Factura", "Sales", "Sales.Invoice"))));

                // This point is 12 px left of the item's left edge, which moves the pointer off
                // the item before the link changes.
                Click(area, invoice.Left - 12, invoice.Top + 5);
                area.Container.Shell.EnableLink("Sales.Invoice", false);
                Assert.False((bool)invoice.Enabled);
                Click(area, invoice.Left + 5, invoice.Top + 5);
                // A negative cannot be awaited, so the test pumps for a fixed 300 ms before
                // counting.
                TestArea.Pump(300);
                // The first click's line should be the only one that mentions Sales.Invoice.
                Assert.Single(area.HostOutput.Split('\n').Where(l => l.Contains("Sales.Invoice")));

                area.Container.Shell.EnableAllLinks(true);
                Click(area, invoice.Left + 5, invoice.Top + 5);
                // Once every link is enabled again, a second line appears.
                Assert.True(TestArea.WaitFor(() => area.HostOutput.Split('\n').Count(l => l.Contains("Sales.Invoice")) == 2));
            }
        }
    }
}
