/*
 * A WebBrowser that also reports navigation failures through NavigateError. The failures come from
 * Internet Explorer's DWebBrowserEvents2 sink, which is connected only when the IE control asks for
 * its sink in CreateSink; a browser engine without that COM interface never calls CreateSink, so
 * there the event is simply never raised.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Sage.UI.WorkingArea
{
    internal class WebBrowserExtended : WebBrowser
    {
        private AxHost.ConnectionPointCookie _Cookie;
        private WebBrowserExtendedEvents _Events;

        public event WebBrowserNavigateErrorEventHandler NavigateError;

        protected virtual void OnNavigateError(WebBrowserNavigateErrorEventArgs e)
        {
            if (NavigateError != null)
                NavigateError(this, e);
        }

        protected override void CreateSink()
        {
            base.CreateSink();
            _Events = new WebBrowserExtendedEvents(this);
            _Cookie = new AxHost.ConnectionPointCookie(this.ActiveXInstance, _Events, typeof(DWebBrowserEvents2));
        }

        protected override void DetachSink()
        {
            if (_Cookie != null)
            {
                _Cookie.Disconnect();
                _Cookie = null;
            }
            base.DetachSink();
        }

        [ClassInterface(ClassInterfaceType.None)]
        private class WebBrowserExtendedEvents : StandardOleMarshalObject, DWebBrowserEvents2
        {
            private WebBrowserExtended _Browser;

            public WebBrowserExtendedEvents(WebBrowserExtended browser)
            {
                _Browser = browser;
            }

            public void NavigateError(object pDisp, ref object URL, ref object frame, ref object statusCode, ref bool cancel)
            {
                WebBrowserNavigateErrorEventArgs e = new WebBrowserNavigateErrorEventArgs(URL, frame, statusCode, cancel);
                _Browser.OnNavigateError(e);
                cancel = e.Cancel;
            }
        }
    }
}
