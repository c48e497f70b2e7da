/*
 * Declares the COM dispatch event interface through which the WebBrowser control reports
 * navigation failures. An event-args class and a handler delegate go with it, so that the callback
 * can be exposed as a .NET event. The NavigateError parameters map onto the args constructor: the
 * URL, frame and status code as received, plus the cancel flag that a handler may change.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Sage.UI.WorkingArea
{
    #region DWebBrowserEvents2

    /// <summary>
    /// The GUID, the IDispatch interface type and the dispatch id must match the browser's event
    /// interface, or NavigateError will not be bound when this interface is used as an event sink.
    /// </summary>
    [ComImport,
     TypeLibType(TypeLibTypeFlags.FHidden),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
     Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
    public interface DWebBrowserEvents2
    {
        /// <summary>
        /// cancel is passed in and out, so a value set by the sink goes back to the browser.
        /// </summary>
        [DispId(271)]
        void NavigateError(
            [In, MarshalAs(UnmanagedType.IDispatch)] object pDisp,
            [In] ref object URL,
            [In] ref object frame,
            [In] ref object statusCode,
            [In, Out] ref bool cancel);
    }

    #endregion DWebBrowserEvents2

    #region WebBrowserNavigateErrorEventArgs


    /// <summary>
    /// Provides web browser navigate error data for the NavigateError event.
    /// </summary>
    public class WebBrowserNavigateErrorEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the WebBrowserNavigateErrorEventArgs class.
        /// </summary>
        /// <param name="url">The URL the WebBrowser control was directed to navigate to.</param>
        /// <param name="frame">The name of the frame in which the navigation was occurring.</param>
        /// <param name="statusCode">Information about the navigation error.</param>
        /// <param name="cancel">
        /// A value indicating whether the WebBrowser should cancel navigation.  Set to true to
        /// cancel.
        /// </param>
        public WebBrowserNavigateErrorEventArgs( object url, object frame, object statusCode, bool cancel )
        {
            // Values are stored as received; no conversion happens until a getter runs.
            m_Url = url;
            m_Frame = frame;
            m_StatusCode = statusCode;
            m_Cancel = cancel;

        }

        private object m_Url;
        /// <summary>
        /// Gets the URL the WebBrowser control was directed to navigate to.
        /// </summary>
        public object Url
        {
            // The cast throws InvalidCastException if the browser passed a non-string value; the
            // result is still typed as object.
            get
            {
                //value of type 'object' is internally typed 'byref/system.string'. use GetValue ...
                return (string)m_Url;
            }
        }

        private object m_Frame;
        /// <summary>
        /// Gets the name of the frame in which the navigation was occurring.
        /// </summary>
        public object Frame
        {
            get
            {
                //value of type 'object' is internally typed 'byref/system.string'. use GetValue ...
                return (string)m_Frame;
            }
        }

        private object m_StatusCode;
        /// <summary>
        /// Gets information about the navigation error.
        /// </summary>
        public object StatusCode
        {
            get
            {
                // The status code is returned uncast, exactly as the browser supplied it.
                return m_StatusCode;
            }
        }

        private bool m_Cancel;
        /// <summary>
        /// Gets or sets a value indicating whether the WebBrowser should cancel navigation.
        /// </summary>
        public bool Cancel
        {
            get
            {
                return m_Cancel;
            }
            set
            {
                m_Cancel = value;
            }
        }
    }

    #endregion WebBrowserNavigateErrorEventArgs

    #region WebBrowserNavigateErrorEventHandler

    /// <summary>
    /// Defines the signature of methods that can handle WebBrowser control
    /// NavigateError events.
    /// </summary>
    public delegate void WebBrowserNavigateErrorEventHandler( object sender, WebBrowserNavigateErrorEventArgs e );
    #endregion WebBrowserNavigateErrorEventHandler
}
