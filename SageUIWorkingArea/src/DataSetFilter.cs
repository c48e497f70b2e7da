/*
 * The filter dialog of a data-set panel. DataSetPanel adds a label and a text box for each
 * parameter as direct children and reads the text boxes back after OK; Cancel discards them.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Sage.UI.WorkingArea
{
    internal class DataSetFilter : Form
    {
        private Button OkButton;
        private Button CancelButtonControl;

        public DataSetFilter()
        {
            OkButton = new Button();
            CancelButtonControl = new Button();
            SuspendLayout();
            OkButton.Text = "OK";
            OkButton.DialogResult = DialogResult.OK;
            OkButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            OkButton.Location = new Point(ClientSize.Width - 170, ClientSize.Height - 35);
            CancelButtonControl.Text = "Cancelar";
            CancelButtonControl.DialogResult = DialogResult.Cancel;
            CancelButtonControl.CausesValidation = false;
            CancelButtonControl.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            CancelButtonControl.Location = new Point(ClientSize.Width - 85, ClientSize.Height - 35);
            Controls.Add(OkButton);
            Controls.Add(CancelButtonControl);
            AcceptButton = OkButton;
            CancelButton = CancelButtonControl;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }
    }
}
