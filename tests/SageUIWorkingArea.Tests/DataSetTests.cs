/*
 * Drives DataSetGadget panels end to end inside a TestArea. Each test writes a page layout, may
 * edit the gadget template XML or the shell's parameter list, runs the "Default" page, and then
 * reads the panel's WebBrowser HTML. The helpers reach private controls by field name through
 * reflection. Page asserts on the rendered text and reports the panel error on failure, while
 * Filter answers the filter dialog before clicking the frame's DoFilter button. The cache tests
 * change the database port in Host.settings.xml to 1 and run again, so their rows have to come
 * from earlier runs.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sage.UI.WorkingArea;
using Xunit;

namespace SageUIWorkingArea.Tests
{
    public class DataSetTests
    {
        /// <summary>
        /// The template file edited by several tests before Run. The search strings passed to Edit
        /// must match its text exactly, including XML entities such as &amp;gt;.
        /// </summary>
        private const string Templates = "DataSetGadget/ERP.DataSetGadget.xml";

        private static IWorkingAreaPanel Panel(TestArea area, string name)
        {
            return area.Shell._Page.Workspace.GetPanel(name);
        }

        private static WebBrowser Browser(TestArea area, string name)
        {
            // Reads the container's non-public field named Browser; the cast requires it to hold a
            // WebBrowser.
            return (WebBrowser)TestArea.Field(Panel(area, name).Container, "Browser");
        }

        private static string Page(TestArea area, string name, string expected)
        {
            // The failure message carries the current HTML and the panel error, so a timeout shows
            // what was actually rendered.
            Assert.True(TestArea.WaitFor(() => Browser(area, name).DocumentText.Contains(expected)), "[" + Browser(area, name).DocumentText + "] " + area.PanelError(name));
            // Returns HTML read after the wait, which by then holds the expected text.
            return Browser(area, name).DocumentText;
        }

        /// <summary>
        /// Clicks the frame's filter button and answers the filter dialog with the value, then OK.
        /// </summary>
        private static void Filter(TestArea area, string name, string value)
        {
            // Registered before the click because the click itself opens the dialog. Single()
            // requires exactly one TextBox, and setting DialogResult to OK closes the modal form
            // as a confirmation.
            TestArea.WhenOpen("DataSetFilter", filter =>
            {
                filter.Controls.OfType<TextBox>().Single().Text = value;
                filter.DialogResult = DialogResult.OK;
            });
            object button = TestArea.Field(Panel(area, name).Frame, "DoFilter");
            // Invokes the button's protected OnClick so the frame runs its own click handling, as
            // a user click would.
            button.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void ListPanelShowsTheQueryRowsWithCommandLinks()
        {
            using (TestArea area = new TestArea())
            {
                // The first '|' field becomes the panel name that Panel and Page look up below.
                ShellTests.WritePage(area, "Saldos|DataSetGadget|CustomerBalances");
                // Adds a Parameters block right after Accesses, giving MinBalance the value 0.
                area.Edit("ERP.WorkingAreaShell.xml", "</Accesses>", "</Accesses><Parameters><Parameter Name=\"MinBalance\" Value=\"0\" /></Parameters>");
                area.Run("Default");

                // Names are compared in escaped form because the page writes non-ASCII characters
                // as numeric entities (&#231; and so on).
                string page = Page(area, "Saldos", "Gama Servi&#231;os, Lda.");
                // The code column is rendered as a sage: link carrying the record command.
                Assert.Contains("<a href=\"sage:Customer.C001\">C001</a>", page);
                // The balance appears with ',' as the decimal separator and '.' grouping
                // thousands.
                Assert.Contains("4.120,75", page);
                Assert.Equal("", area.PanelError("Saldos"));

                // Following a sage: link must reach the host as an execute of Customer.C003 with
                // an empty caption and an empty command id.
                Browser(area, "Saldos").Navigate("sage:Customer.C003");
                Assert.True(TestArea.WaitFor(() => area.HostOutput.Contains(TestArea.Executed("", "", "Customer.C003"))));
            }
        }

        [Fact]
        public void FilterValueRequeriesAndNoRowsShowTheNoDataPage()
        {
            using (TestArea area = new TestArea())
            {
                ShellTests.WritePage(area, "Saldos|DataSetGadget|CustomerBalances");
                area.Edit("ERP.WorkingAreaShell.xml", "</Accesses>", "</Accesses><Parameters><Parameter Name=\"MinBalance\" Value=\"0\" /></Parameters>");
                area.Run("Default");
                // Waits for the first load before filtering, so the absence check below cannot
                // pass on a page that has not loaded yet.
                Page(area, "Saldos", "Beta Com&#233;rcio");

                // With the template's saldo >= condition, a value of 1000 drops Beta while Gama
                // and Alfa stay.
                Filter(area, "Saldos", "1000");

                // The absence of Beta is awaited first because the old page already shows Gama.
                // Waiting only for Gama would pass before the requery lands.
                Assert.True(TestArea.WaitFor(() => !Browser(area, "Saldos").DocumentText.Contains("Beta Com&#233;rcio")));
                string page = Page(area, "Saldos", "Gama Servi&#231;os");
                Assert.Contains("Alfa Distribui&#231;&#227;o", page);

                Filter(area, "Saldos", "1000000");

                // A threshold that no row reaches must switch the panel to its no-data page.
                Page(area, "Saldos", "Não existem dados para apresentar.");
            }
        }

        [Fact]
        public void ParameterValuesReachTheQueryAsValues()
        {
            using (TestArea area = new TestArea())
            {
                ShellTests.WritePage(area, "Saldos|DataSetGadget|CustomerBalances");
                // Rewrites the WHERE clause so that @Saldo stands for a whole range condition and
                // @SaldoNome for a quoted string.
                area.Edit(Templates, "WHERE saldo &gt;= @MinBalance ORDER BY", "WHERE @Saldo AND nome &lt;&gt; @SaldoNome ORDER BY");
                // Replaces the single MinBalance definition with two parameters. One is a range
                // whose Expression uses @ for each end; the other is a unique string that its
                // Expression wraps in quotes.
                area.Edit(Templates, "<Parameter Name=\"MinBalance\" Title=\"Saldo mínimo\" ValueType=\"System.Integer\" ValueMultiplicity=\"unique\" Size=\"10\" Expression=\"@\" />",
                    "<Parameter Name=\"Saldo\" Title=\"Saldo\" ValueType=\"System.String\" ValueMultiplicity=\"range\" Size=\"20\" Expression=\"saldo &gt;= @ AND saldo &lt;= @\" />"
                    + "<Parameter Name=\"SaldoNome\" Title=\"Excepto\" ValueType=\"System.String\" ValueMultiplicity=\"unique\" Size=\"40\" Expression=\"'@'\" />");
                // 830 is one value given to a range parameter. D'Ávila puts a quote character
                // inside a value that its Expression wraps in quotes. The empty panel error
                // asserted below shows the query still ran.
                area.Edit("ERP.WorkingAreaShell.xml", "</Accesses>", "</Accesses><Parameters><Parameter Name=\"Saldo\" Value=\"830\" /><Parameter Name=\"SaldoNome\" Value=\"D'Ávila\" /></Parameters>");
                area.Run("Default");

                // Beta shows and Gama does not, which is the result when 830 bounds both ends of
                // the range.
                Assert.DoesNotContain("Gama Servi&#231;os", Page(area, "Saldos", "Beta Com&#233;rcio"));
                Assert.Equal("", area.PanelError("Saldos"));
            }
        }

        [Fact]
        public void RangeFilterWithOneValueTakesItForBothEnds()
        {
            using (TestArea area = new TestArea())
            {
                ShellTests.WritePage(area, "Saldos|DataSetGadget|CustomerBalances");
                // Same range conversion as the previous test, but keeping the name MinBalance, the
                // parameter the filter dialog sets here.
                area.Edit(Templates, "WHERE saldo &gt;= @MinBalance ORDER BY", "WHERE @MinBalance ORDER BY");
                area.Edit(Templates, "ValueMultiplicity=\"unique\" Size=\"10\" Expression=\"@\"", "ValueMultiplicity=\"range\" Size=\"20\" Expression=\"saldo &gt;= @ AND saldo &lt;= @\"");
                // Two comma-separated values give both ends explicitly, so Gama shows on the first
                // load.
                area.Edit("ERP.WorkingAreaShell.xml", "</Accesses>", "</Accesses><Parameters><Parameter Name=\"MinBalance\" Value=\"0,1000000\" /></Parameters>");
                area.Run("Default");
                Page(area, "Saldos", "Gama Servi&#231;os");

                // A single value typed into the range filter serves as both the lower and the
                // upper bound, narrowing the rows to a balance of 830.
                Filter(area, "Saldos", "830");

                Assert.True(TestArea.WaitFor(() => !Browser(area, "Saldos").DocumentText.Contains("Gama Servi&#231;os")));
                Page(area, "Saldos", "Beta Com&#233;rcio");
            }
        }

        [Fact]
        public void ChartColorsListedTwiceAreDrawnOnce()
        {
            // Created without any page or panel. Only two private fields are set before the colour
            // routine is called directly.
            DataSetGadget gadget = new DataSetGadget();
            // The same colour is listed twice.
            typeof(DataSetGadget).GetField("_ColorsLegend", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gadget, new[] { "FF0000", "FF0000" });
            typeof(DataSetGadget).GetField("_Colors", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gadget, true);
            string colors = null;
            // Runs on a background thread joined with a 5-second limit, so a call that never
            // returns fails the test instead of hanging the run. Being a background thread, it
            // does not keep the process alive.
            System.Threading.Thread draw = new System.Threading.Thread(() => colors = (string)typeof(DataSetGadget).GetMethod("GetRandomColorList", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gadget, null)) { IsBackground = true };
            draw.Start();

            Assert.True(draw.Join(5000));
            // The duplicate collapses to a single '#'-prefixed entry.
            Assert.Equal("#FF0000", colors);
        }

        [Fact]
        public void ChartPanelPassesItsDataAndSettingsToThePage()
        {
            using (TestArea area = new TestArea())
            {
                ShellTests.WritePage(area, "Vendas|DataSetGadget|MonthlySales");
                area.Run("Default");

                string page = Page(area, "Vendas", "chart_data=");
                Assert.Contains("amcolumn.swf", page);
                // Chart data follows the settings file path as newline-separated 'label;value'
                // lines with two decimals.
                Assert.Contains("/columnSettings.xml&chart_data=\nJaneiro;15200.00\nFevereiro;13150.50\nMarço;17800.25", page);
            }
        }

        [Fact]
        public void GaugePanelDrawsTheGaugeImageForItsValue()
        {
            using (TestArea area = new TestArea())
            {
                ShellTests.WritePage(area, "Objectivo|DataSetGadget|SalesTarget");
                area.Run("Default");

                Page(area, "Objectivo", "<img id=\"gauge\" src=\"file://");
                // dynamic lets the test read the panel's gauge properties without casting to its
                // concrete type.
                dynamic panel = Panel(area, "Objectivo");
                Assert.Equal(99921.55f, (float)panel.ValueGauge);
                Assert.Equal(150000f, (float)panel.MaxValueGauge);
                Assert.Equal("Realizado", (string)panel.LabelGauge);
                Assert.Equal(1, (int)panel.ShapeTypeGauge);

                string file = Path.Combine(area.Folder, "gauge.png");
                panel.LoadGauge(file);
                using (Bitmap image = new Bitmap(file))
                    Assert.Equal(Panel(area, "Objectivo").Container.Width - 20, image.Width);

                // Runs again under en-US, where '.' is the decimal separator, and expects the same
                // gauge value. DefaultThreadCurrentCulture applies to threads that start
                // afterwards.
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
                try
                {
                    area.Run("Default");
                    Page(area, "Objectivo", "<img id=\"gauge\" src=\"file://");
                    Assert.Equal(99921.55f, (float)((dynamic)Panel(area, "Objectivo")).ValueGauge);
                }
                finally
                {
                    // Reset in finally so later tests don't inherit en-US.
                    CultureInfo.DefaultThreadCurrentCulture = null;
                }
            }
        }

        [Fact]
        public void CachedDataIsPersistedThroughTheHostAndReusedWithoutTheDatabase()
        {
            using (TestArea area = new TestArea())
            {
                ShellTests.WritePage(area, "Vendas|DataSetGadget|MonthlySales");
                area.Run("Default");
                Page(area, "Vendas", "Janeiro;15200.00");
                // The first run must leave a cache file holding a <Data> element before the
                // database is made unreachable.
                Assert.True(TestArea.WaitFor(() => Directory.GetFiles(Path.Combine(area.Folder, "cache")).Any(f => File.ReadAllText(f).Contains("<Data>"))));

                string settings = Path.Combine(area.Folder, "Host.settings.xml");
                // With port 1 a fresh query can't reach the database server, so rows on the next
                // run must come from the cache.
                File.WriteAllText(settings, File.ReadAllText(settings).Replace("Port=55432", "Port=1"));
                area.Run("Default");

                Page(area, "Vendas", "Janeiro;15200.00");
                // The cached rows show and no error is reported.
                Assert.Equal("", area.PanelError("Vendas"));
            }
        }

        [Fact]
        public void PanelsOfOneTemplateKeepTheirOwnCachedRows()
        {
            using (TestArea area = new TestArea())
            {
                // Two panels built from the same template.
                ShellTests.WritePage(area, "Saldos|DataSetGadget|CustomerBalances", "Devedores|DataSetGadget|CustomerBalances");
                area.Edit("ERP.WorkingAreaShell.xml", "</Accesses>", "</Accesses><Parameters><Parameter Name=\"MinBalance\" Value=\"0\" /></Parameters>");
                string file = area.WorkingAreaFile("ERP.WorkingAreaShell.xml"), xml = File.ReadAllText(file);
                // Value="0" is 9 characters, and offset 7 is its '0', so inserting "100" there
                // turns the last occurrence into Value="1000". The two panels then get different
                // thresholds.
                File.WriteAllText(file, xml.Insert(xml.LastIndexOf("Value=\"0\"") + 7, "100"));
                area.Run("Default");
                Page(area, "Saldos", "Beta Com&#233;rcio");
                // One panel shows Beta; the one with the higher threshold does not.
                Assert.DoesNotContain("Beta Com&#233;rcio", Page(area, "Devedores", "Gama Servi&#231;os"));

                string settings = Path.Combine(area.Folder, "Host.settings.xml");
                File.WriteAllText(settings, File.ReadAllText(settings).Replace("Port=55432", "Port=1"));
                // Second run with the database unreachable: each panel must get back its own
                // cached rows, not another panel's rows from the same template.
                area.Run("Default");

                Page(area, "Saldos", "Beta Com&#233;rcio");
                Assert.DoesNotContain("Beta Com&#233;rcio", Page(area, "Devedores", "Gama Servi&#231;os"));
            }
        }

        [Fact]
        public void RefreshPanelByNameRequeriesTheSourceWithThePanelsParameters()
        {
            // Connects directly to the PostgreSQL database on port 55432, the port the host
            // settings name, to add a row the panel hasn't seen.
            using (TestArea area = new TestArea())
            using (OdbcConnection erp = new OdbcConnection("Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=55432;Database=erp;Uid=postgres;"))
            {
                ShellTests.WritePage(area, "Saldos|DataSetGadget|CustomerBalances");
                area.Edit("ERP.WorkingAreaShell.xml", "</Accesses>", "</Accesses><Parameters><Parameter Name=\"MinBalance\" Value=\"1000\" /></Parameters>");
                area.Run("Default");
                Assert.DoesNotContain("Beta Com&#233;rcio", Page(area, "Saldos", "Gama Servi&#231;os"));
                erp.Open();
                // C005 with 2000 passes the MinBalance of 1000, so it can only appear after a
                // requery.
                new OdbcCommand("INSERT INTO clientes VALUES ('C005', 'Epsilon Novo, Lda.', 2000)", erp).ExecuteNonQuery();
                try
                {
                    // A separate Cache on the same panel whose Refresh handler throws. Calling
                    // DoRefresh twice checks that the exception reaches the caller on each call.
                    Cache failing = new Cache(Panel(area, "Saldos"), "1h", true);
                    failing.Refresh += delegate { throw new InvalidOperationException(); };
                    Assert.Throws<InvalidOperationException>(() => failing.DoRefresh(true));
                    Assert.Throws<InvalidOperationException>(() => failing.DoRefresh(true));

                    // Refreshing by panel name must rerun the query with that panel's own
                    // MinBalance of 1000: the new row appears and Beta stays filtered out.
                    area.Container.Shell.RefreshPanel("Saldos");

                    string page = Page(area, "Saldos", "Epsilon Novo");
                    Assert.DoesNotContain("Beta Com&#233;rcio", page);
                    Assert.Contains("Alfa Distribui&#231;&#227;o", page);
                    Assert.Equal("", area.PanelError("Saldos"));
                }
                finally
                {
                    // Deleted in finally so the shared database has no extra row afterwards.
                    new OdbcCommand("DELETE FROM clientes WHERE codigo = 'C005'", erp).ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void WrongQueryShowsTheFrameError()
        {
            using (TestArea area = new TestArea())
            {
                ShellTests.WritePage(area, "Vendas|DataSetGadget|MonthlySales");
                // Points the query at a table that doesn't exist, so loading fails.
                area.Edit(Templates, "FROM vendas_mensais ORDER BY mes\" />", "FROM no_such_table\" />");
                area.Run("Default");

                Assert.True(TestArea.WaitFor(() => area.PanelError("Vendas") != ""));
                // The frame's ErrorDescription label is made visible when the panel has an error.
                Assert.True(((Label)TestArea.Field(Panel(area, "Vendas").Frame, "ErrorDescription")).Visible);
                Assert.Contains("no_such_table", area.PanelError("Vendas"));

                ((PanelFrame)Panel(area, "Vendas").Frame).SetErrorInfo(new Exception("Sem ligação"));
                // SetErrorInfo puts the exception message into that same label.
                Assert.Equal("Sem ligação", ((Label)TestArea.Field(Panel(area, "Vendas").Frame, "ErrorDescription")).Text);
            }
        }
    }
}
