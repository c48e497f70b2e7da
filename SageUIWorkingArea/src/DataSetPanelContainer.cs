/*
 * Turns clicks in the embedded browser into commands. Every navigation except the one straight
 * after a document load is cancelled. Links in the custom command scheme are decoded and passed to
 * d when d is set. A finished document calls c when c is set.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web;

namespace Sage.UI.WorkingArea
{
    internal partial class DataSetPanelContainer: UserControl
    {
        public delegate void OnLoadingCompleted();
        public delegate void OnExecute(string linkCaption, string commandData);

        private void Browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (!_LoadingDocument) 
            {
                e.Cancel = true;

                if (e.Url.Scheme == "sage") 
                {
                    string CommandData = HttpUtility.UrlDecode(e.Url.Segments[0]);
                    string LinkCaption = "";

                    if (e.Url.Segments.Length > 1) 
                    {
                        LinkCaption = HttpUtility.UrlDecode(e.Url.Segments[1]);
                        // With two segments, the first keeps its separator slash, so that slash is
                        // cut off. For example, segments "Open%20X/" and "Main" give command "Open
                        // X" and caption "Main".
                        CommandData = CommandData.Remove(CommandData.Length - 1);
                    }

                    if (d != null)
                        d(LinkCaption, CommandData);
                }
            }
            // The flag is cleared on every navigation, so later link clicks are cancelled rather
            // than followed.
            _LoadingDocument = false;
        }

        private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (c != null) 
            {
                c();
            }
        }
    }
}
