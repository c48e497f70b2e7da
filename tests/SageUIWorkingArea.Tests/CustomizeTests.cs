/*
 * These tests drive page customisation in a running shell, both through ContextBuilder's calls and
 * through its dialogs. Each test builds a TestArea, writes a page of panels given as
 * "Name|Gadget|Template", runs the "Default" theme, then acts and checks two results: the
 * configuration saved in the custom folder and the live page's Workspace. Dialog work is queued
 * with TestArea.WhenOpen before the call that opens the dialog. Each callback ends its dialog by
 * setting DialogResult, which closes a modal WinForms form, so the call that opened it can return.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Sage.UI.WorkingArea;
using Xunit;

namespace SageUIWorkingArea.Tests
{
    public class CustomizeTests
    {
        /// <summary>
        /// Reads the saved configuration afresh on every call, so an assertion sees the file as it
        /// stands after the most recent change and not an earlier copy.
        /// </summary>
        private static string Saved(TestArea area)
        {
            return File.ReadAllText(Path.Combine(area.Folder, "custom", "UI", "WorkingArea", "ERP.WorkingAreaShell.xml"));
        }

        /// <summary>
        /// Two panels in this order, Empresa first and Favoritos second; the dialog tests rely on
        /// that order through node indexes.
        /// </summary>
        private static TestArea Start()
        {
            TestArea area = new TestArea();
            ShellTests.WritePage(area, "Empresa|CompanyInfoGadget|CompanyCard", "Favoritos|FavoritesGadget|Favorites");
            area.Run("Default");
            return area;
        }

        [Fact]
        public void AddRenameSetParameterAndDeleteAreWrittenAndShown()
        {
            using (TestArea area = Start())
            {
                ContextBuilder builder = area.Container.Shell.ContextBuilder;

                // After the call the new panel appears both in the saved file, with its template's
                // MinBalance parameter at 0, and in the running page.
                builder.AddPanel("Default", "DataSetGadget", "CustomerBalances", "Saldos", true);
                Assert.Contains("<General Name=\"Saldos\" Gadget=\"DataSetGadget\" PanelTemplate=\"CustomerBalances\" />", Saved(area));
                Assert.Contains("<Parameter Name=\"MinBalance\" Value=\"0\" />", Saved(area));
                Assert.NotNull(area.Shell._Page.Workspace.GetPanel("Saldos"));

                // A rename must drop the old name from the live workspace, not only add the new
                // one; the name with an apostrophe also checks that it round-trips through the
                // XML.
                builder.PanelName("Default", "Saldos", "Clientes d'Ouro", true);
                Assert.Null(area.Shell._Page.Workspace.GetPanel("Saldos"));
                Assert.NotNull(area.Shell._Page.Workspace.GetPanel("Clientes d'Ouro"));

                builder.PanelParameter("Default", "Clientes d'Ouro", "MinBalance", "1000", true);
                Assert.Contains("<Parameter Name=\"MinBalance\" Value=\"1000\" />", Saved(area));
                // The panel is read through dynamic to reach its Parameters list; the live value
                // must match the one just written to the file.
                Assert.Equal("1000", ((dynamic)area.Shell._Page.Workspace.GetPanel("Clientes d'Ouro")).Parameters[0].Value);

                builder.DeletePanel("Default", "Empresa", true);
                Assert.DoesNotContain("CompanyCard", Saved(area));
                Assert.Null(area.Shell._Page.Workspace.GetPanel("Empresa"));
                // With Empresa gone, Favoritos, which was second, now sits in the first cell
                // (1,1), so the remaining panels close up rather than leaving a hole.
                Assert.Equal(new System.Drawing.Point(1, 1), area.Shell._Page.Workspace.GetPanel("Favoritos").MatrixPosition);
            }
        }

        [Fact]
        public void DialogReorderThenOkWritesTheNewOrder()
        {
            using (TestArea area = Start())
            {
                // Registered before Edit, which does not return until this callback has closed the
                // dialog; the assertions below run only after that.
                TestArea.WhenOpen("CustomizeTheme", dialog =>
                {
                    TreeView list = ((CustomizeTheme)dialog).listTreeView;
                    // Node 1 is Favoritos; pressing up moves it ahead of Empresa, and OK makes
                    // Edit write the new order and apply it to the page.
                    list.SelectedNode = list.Nodes[1];
                    ((Button)TestArea.Field(dialog, "upButton")).PerformClick();
                    dialog.DialogResult = DialogResult.OK;
                });

                area.Container.Shell.ContextBuilder.Edit("Default");

                string saved = Saved(area);
                // Comparing offsets in the saved text checks the order without parsing the XML.
                Assert.True(saved.IndexOf("Favoritos") < saved.IndexOf("Empresa"));
                Assert.Equal(new System.Drawing.Point(1, 1), area.Shell._Page.Workspace.GetPanel("Favoritos").MatrixPosition);
            }
        }

        [Fact]
        public void SelectingAPanelThatDidNotFitThePreviewLeavesTheDialogOpen()
        {
            using (TestArea area = new TestArea())
            {
                // Largo uses the Wide template added here; it is the second node, so selecting it
                // exercises the panel that does not fit the preview.
                ShellTests.AddWideCompanyCard(area);
                ShellTests.WritePage(area, "Empresa|CompanyInfoGadget|CompanyCard", "Largo|CompanyInfoGadget|Wide");
                area.Run("Default");
                bool selected = false;
                TestArea.WhenOpen("CustomizeTheme", dialog =>
                {
                    TreeView list = ((CustomizeTheme)dialog).listTreeView;
                    list.SelectedNode = list.Nodes[1];
                    // Visible is read right after the selection and before Cancel, so it shows
                    // whether selecting alone closed the dialog.
                    selected = dialog.Visible;
                    dialog.DialogResult = DialogResult.Cancel;
                });

                area.Container.Shell.ContextBuilder.Edit("Default");

                Assert.True(selected);
            }
        }

        [Fact]
        public void AddDialogBuildsTheParametersAndBackWaitsForNext()
        {
            using (TestArea area = new TestArea())
            {
                ShellTests.WritePage(area, "Empresa|CompanyInfoGadget|CompanyCard");
                // The parameter's title gets a comma and its multiplicity becomes multiple; the
                // expected label "Saldo, mínimo" proves the title reaches the parameters page
                // whole, comma included.
                area.Edit(Path.Combine("DataSetGadget", "ERP.DataSetGadget.xml"), "Title=\"Saldo mínimo\" ValueType=\"System.Integer\" ValueMultiplicity=\"unique\"",
                    "Title=\"Saldo, mínimo\" ValueType=\"System.Integer\" ValueMultiplicity=\"multiple\"");
                area.Run("Default");
                string label = null;
                bool okAfterBack = true;
                TestArea.WhenOpen("CustomizeTheme", dialog =>
                {
                    // Registered inside the outer callback because AvailablePanels opens only when
                    // addButton is clicked below, while CustomizeTheme is already showing.
                    TestArea.WhenOpen("AvailablePanels", form =>
                    {
                        AvailablePanels panels = (AvailablePanels)form;
                        TreeNode indicators = panels.listTreeView.Nodes["Indicadores"];
                        panels.listTreeView.SelectedNode = indicators.Nodes["CustomerBalances"];
                        ((Button)TestArea.Field(panels, "nextButton")).PerformClick();
                        label = ((Control)TestArea.Field(panels, "parametersPanel")).Controls.OfType<Label>().Single().Text;
                        panels.ValidateChildren();
                        ((Button)TestArea.Field(panels, "previousButton")).PerformClick();
                        panels.listTreeView.SelectedNode = indicators.Nodes["MonthlySales"];
                        // After going back and choosing another template, OK must stay disabled
                        // until Next builds that template's parameters again; the flag starts
                        // true, so a skipped check would fail the test.
                        okAfterBack = ((Button)TestArea.Field(panels, "OkButton")).Enabled;
                        panels.DialogResult = DialogResult.Cancel;
                    });
                    ((Button)TestArea.Field(dialog, "addButton")).PerformClick();
                    dialog.DialogResult = DialogResult.Cancel;
                });

                area.Container.Shell.ContextBuilder.Edit("Default");

                Assert.Equal("Saldo, mínimo", label);
                Assert.False(okAfterBack);
            }
        }

        [Fact]
        public void PropertiesOkRefusesAValueThatIsNotANumber()
        {
            using (TestArea area = new TestArea())
            {
                ShellTests.WritePage(area, "Saldos|DataSetGadget|CustomerBalances");
                // Gives the panel a MinBalance parameter of 0 in the configuration, so the
                // properties dialog shows exactly one text box for it.
                area.Edit("ERP.WorkingAreaShell.xml", "</Accesses>", "</Accesses><Parameters><Parameter Name=\"MinBalance\" Value=\"0\" /></Parameters>");
                area.Run("Default");
                bool warned = false, stayed = false;
                XmlNode panel = null;
                TestArea.WhenOpen("CustomizeTheme", dialog =>
                {
                    TestArea.WhenOpen("PanelProperties", properties =>
                    {
                        // Answers the warning box that OK should show for the bad value; warned
                        // proves it appeared.
                        TestArea.WhenOpen("MessageBox", box =>
                        {
                            warned = true;
                            box.DialogResult = DialogResult.OK;
                        });
                        ((Control)TestArea.Field(properties, "parametersPanel")).Controls.OfType<TextBox>().Single().Text = "12a";
                        ((Button)TestArea.Field(properties, "OkButton")).PerformClick();
                        stayed = properties.Visible;
                        properties.DialogResult = DialogResult.Cancel;
                    });
                    ((Button)TestArea.Field(dialog, "propertiesButton")).PerformClick();
                    // The dialog's own copy of the panel XML; after the cancels, its value must
                    // still be "0", so the refused text was never written into it.
                    panel = ((CustomizeTheme)dialog)._Panels.Values.Single();
                    dialog.DialogResult = DialogResult.Cancel;
                });

                area.Container.Shell.ContextBuilder.Edit("Default");

                Assert.True(warned);
                Assert.True(stayed);
                Assert.Equal("0", panel.SelectSingleNode("Parameters/Parameter").Attributes["Value"].Value);
            }
        }

        [Fact]
        public void PreviewLaysOutTheConfigurationPage()
        {
            using (TestArea area = Start())
            using (PreviewContainer preview = new PreviewContainer())
            {
                // 300 by 200 pixels gives the layout numbers checked below.
                preview.Size = new System.Drawing.Size(300, 200);
                preview.Shell = area.Container.Shell;
                preview.LoadPreview("<WorkingAreaShell><WorkingAreas><WorkingArea NavigationBarId=\"Default\"><Pages><Page>"
                    + "<Panel><General Name=\"Mapas\" Gadget=\"ReportFinderGadget\" PanelTemplate=\"Reports\" /></Panel>"
                    + "<Panel><General Name=\"Empresa\" Gadget=\"CompanyInfoGadget\" PanelTemplate=\"CompanyCard\" /></Panel>"
                    + "</Page></Pages></WorkingArea></WorkingAreas></WorkingAreaShell>");
                preview.Run();

                // Two panels on one page give three frames: one for each panel and a free panel
                // filling the cell they leave empty.
                Control[] frames = preview.Controls.Cast<Control>().ToArray();
                Assert.Equal(3, frames.Length);
                IPanelFrame reports = (IPanelFrame)frames.Single(f => ((IPanelFrame)f).Name == "Mapas");
                IPanelFrame company = (IPanelFrame)frames.Single(f => ((IPanelFrame)f).Name == "Empresa");
                Control free = frames.Single(f => (PreviewPanelTypes)f.Tag == PreviewPanelTypes.FreePanel);
                // With 4-pixel margins and gaps, two rows of 94 fill 200 (4+94+4+94+4) and two
                // columns of 144 fill 300 (4+144+4+144+4); Mapas spans the whole first row, 292
                // wide, Empresa takes the left cell of the second row at y 102, and the free panel
                // the right one at x 152.
                Assert.Equal(new System.Drawing.Rectangle(4, 4, 292, 94), ((Control)reports).Bounds);
                Assert.Equal(new System.Drawing.Rectangle(4, 102, 144, 94), ((Control)company).Bounds);
                Assert.Equal(new System.Drawing.Rectangle(152, 102, 144, 94), free.Bounds);
                // The company panel's frame shows an image, checked through the background of its
                // client control.
                Assert.NotNull(company.Client.BackgroundImage);
            }
        }
    }
}
