/*
 * Tests how the shell lays out page panels and reports errors, using the per-test copy of the
 * shipped files, sometimes rewritten before Run. Panels are looked up by name through the page's
 * workspace. The shell-wide error is read from an ErrorProvider attached to the container's
 * ErrorLabel, and an empty string means no error. WritePage and AddWideCompanyCard edit the
 * configuration files and must be called before Run. The tests cover two-column placement, a panel
 * that grows in height, a panel refused for lack of room, fallback for an unknown theme, a missing
 * template, and localized text with arguments.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Sage.UI.WorkingArea;
using Xunit;

namespace SageUIWorkingArea.Tests
{
    public class ShellTests
    {
        private static string ShellError(TestArea area)
        {
            ErrorProvider errors = (ErrorProvider)TestArea.Field(area.Container, "ShellErrorProvider");
            // ErrorProvider.GetError returns an empty string when no error is set on the control.
            return errors.GetError((Control)TestArea.Field(area.Container, "ErrorLabel"));
        }

        /// <summary>
        /// Writes the page configuration with the given panels, each "name|gadget|template".
        /// </summary>
        internal static void WritePage(TestArea area, params string[] panels)
        {
            // The whole file holds one working area for navigation bar "Default" with one page,
            // also named "Default", and Run("Default") loads that page.
            string xml = "<WorkingAreaShell><WorkingAreas><WorkingArea NavigationBarId=\"Default\"><Pages><Page Id=\"Default\" Name=\"Default\">";
            foreach (string panel in panels)
            {
                // Each spec must have at least three parts, or indexing throws. The parts go into
                // attributes unescaped, so they must not contain quotes, ampersands or angle
                // brackets.
                string[] parts = panel.Split('|');
                // Every panel allows the Everyone group.
                xml += "<Panel><General Name=\"" + parts[0] + "\" Gadget=\"" + parts[1] + "\" PanelTemplate=\"" + parts[2] + "\" />"
                     + "<Accesses><AllowedGroups><Group Name=\"Everyone\" /></AllowedGroups></Accesses></Panel>";
            }
            // The whole shell file is overwritten, so the shipped panels of the page are replaced
            // by those given here.
            File.WriteAllText(area.WorkingAreaFile("ERP.WorkingAreaShell.xml"), xml + "</Page></Pages></WorkingArea></WorkingAreas></WorkingAreaShell>");
        }

        [Fact]
        public void StartLaysOutThePagePanelsInTwoColumns()
        {
            using (TestArea area = new TestArea())
            {
                area.Run("Default");

                IWorkingAreaPanel company = area.Shell._Page.Workspace.GetPanel("Empresa");
                IWorkingAreaPanel favorites = area.Shell._Page.Workspace.GetPanel("Favoritos");
                // X is the column and Y is the row, as the equal tops and the right frame starting
                // past the left one confirm.
                Assert.Equal(new Point(1, 1), company.MatrixPosition);
                Assert.Equal(new Point(2, 1), favorites.MatrixPosition);
                Control left = (Control)company.Frame, right = (Control)favorites.Frame;
                Assert.Equal(left.Top, right.Top);
                Assert.True(right.Left >= left.Right);
                Assert.Equal("Favoritos", favorites.Frame.Name);
                Assert.Equal("", ShellError(area));
            }
        }

        /// <summary>
        /// Adds the company card template "Wide", three columns wide, and lets the card grow in height.
        /// </summary>
        internal static void AddWideCompanyCard(TestArea area)
        {
            string company = area.WorkingAreaFile(Path.Combine("CompanyInfoGadget", "ERP.CompanyInfoGadget.xml"));
            // The replace applies to the whole file, so every template in it can grow in height,
            // CompanyCard included.
            string card = File.ReadAllText(company).Replace("HeightCanGrow=\"false\"", "HeightCanGrow=\"true\"");
            // Both markers must exist; if either is missing, IndexOf returns -1 and Substring
            // throws.
            int start = card.IndexOf("<PanelTemplate "), end = card.IndexOf("</PanelTemplates>");
            // The copy spans every template up to the closing tag. For a file holding only
            // CompanyCard at Width="1", it yields one more template, Id="Wide" with Width="3".
            string wide = card.Substring(start, end - start).Replace("Id=\"CompanyCard\"", "Id=\"Wide\"").Replace("Width=\"1\"", "Width=\"3\"");
            // The copies go in just before the closing tag, so they sit after the originals.
            File.WriteAllText(company, card.Insert(end, wide));
        }

        [Fact]
        public void GridPlacesGrowsAndRefusesPanels()
        {
            using (TestArea area = new TestArea())
            {
                string favorites = area.WorkingAreaFile(Path.Combine("FavoritesGadget", "ERP.FavoritesGadget.xml"));
                // Favorites becomes two rows tall and one column wide.
                File.WriteAllText(favorites, File.ReadAllText(favorites).Replace("Height=\"1\" Width=\"1\"", "Height=\"2\" Width=\"1\""));
                AddWideCompanyCard(area);
                WritePage(area, "Favoritos|FavoritesGadget|Favorites", "Empresa|CompanyInfoGadget|CompanyCard", "Largo|CompanyInfoGadget|Wide");

                area.Run("Default");

                IWorkingAreaPanel favoritesPanelFrame = area.Shell._Page.Workspace.GetPanel("Favoritos");
                IWorkingAreaPanel companyPanelFrame = area.Shell._Page.Workspace.GetPanel("Empresa");
                Assert.Equal(new Point(1, 1), favoritesPanelFrame.MatrixPosition);
                Assert.Equal(new Point(2, 1), companyPanelFrame.MatrixPosition);
                // Company is set to one row, but it grows to two to match Favorites in the same
                // rows, since its template may now grow in height.
                Assert.Equal(2, companyPanelFrame.Height);
                Assert.Equal(((Control)favoritesPanelFrame.Frame).Height, ((Control)companyPanelFrame.Frame).Height);
                // Wide needs three columns in a two-column page, so it is refused and named in the
                // shell error.
                Assert.Null(area.Shell._Page.Workspace.GetPanel("Largo"));
                Assert.Equal("Não existe espaço na página para os painéis: Largo", ShellError(area));
            }
        }

        [Fact]
        public void UnknownThemeFallsBackToDefault()
        {
            using (TestArea area = new TestArea())
            {
                // The theme name matches nothing, so the shell falls back to the "Default" page.
                area.Run("NoSuchTheme");

                Assert.Equal("Default", area.Shell._Page.Name);
                Assert.NotNull(area.Shell._Page.Workspace.GetPanel("Favoritos"));
            }
        }

        [Fact]
        public void UnknownPanelTemplateShowsTheShellErrorAndGoesOn()
        {
            using (TestArea area = new TestArea())
            {
                string page = area.WorkingAreaFile("ERP.WorkingAreaShell.xml");
                // Only the company panel's template reference is broken; the other panels still
                // load.
                File.WriteAllText(page, File.ReadAllText(page).Replace("PanelTemplate=\"CompanyCard\"", "PanelTemplate=\"Missing\""));

                area.Run("Default");

                Assert.Equal(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorNoExistTemplatePanel)
                             + "Missing (CompanyInfoGadget)", ShellError(area));
                // The error is shown without hiding the shell.
                Assert.True(area.Container.Visible);
            }
        }

        [Fact]
        public void LocalizerFormatsTextsWithArguments()
        {
            using (TestArea area = new TestArea())
            {
                area.Run("Default");

                // The argument is placed after the colon of the localized text.
                Assert.Equal("Não existe espaço na página para os painéis: A, B",
                    WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorTooManyPanels, "A, B"));
                Assert.Equal("A carregar...", WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.LoadingLabel));
            }
        }
    }
}
