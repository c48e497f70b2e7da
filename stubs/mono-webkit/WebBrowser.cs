/*
 * Stand-in for the browser engine (a renderer, which is not rebuilt here). Mono's WebBrowser loads
 * it when MONO_BROWSER_ENGINE=webkit: the assembly mono-webkit, class Mono.WebKit.WebBrowser. It
 * keeps the document it is given, so DocumentText reads back what was set and a file: URL's
 * content becomes the document, and for each document set and each navigation it raises the load
 * events (LoadStarted, LoadCommited, LoadFinished) on the control's thread, a tenth of a second
 * after the call, as an engine takes a while to load a document; a reload raises none. A URL of a
 * scheme it cannot load (a command link such as sage:) raises LoadStarted only, so the page sees
 * the link and the navigation goes no further. It draws nothing,
 * fetches nothing from the network and runs no script; members that nothing calls throw
 * NotSupportedException.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser, INavigation
    {
        private Control _Control;
        private readonly Document _Document;
        private bool _Initialized;

        public WebBrowser()
        {
            _Document = new Document(this);
        }

        private event LoadStartedEventHandler _LoadStarted;
        private event LoadCommitedEventHandler _LoadCommited;
        private event LoadFinishedEventHandler _LoadFinished;

        /// <summary>
        /// Keeps the document and raises the load events for it once the caller has returned.
        /// </summary>
        internal void Open(string url, string html)
        {
            bool loads = url.StartsWith("about:") || url.StartsWith("file:") || url.StartsWith("http:") || url.StartsWith("https:");
            if (loads)
                _Document.Open(url, html);
            _Control.BeginInvoke(new MethodInvoker(delegate
            {
                // An engine takes a while to load a document: by then a caller on another thread has returned.
                Timer loading = new Timer { Interval = 100 };
                loading.Tick += delegate
                {
                    loading.Dispose();
                    if (!_Initialized) return;
                    if (_LoadStarted != null) _LoadStarted(this, new LoadStartedEventArgs(url, ""));
                    if (!loads) return;
                    if (_LoadCommited != null) _LoadCommited(this, new LoadCommitedEventArgs(url));
                    if (_LoadFinished != null) _LoadFinished(this, new LoadFinishedEventArgs(url));
                };
                loading.Start();
            }));
        }

        bool IWebBrowser.Load(IntPtr handle, int width, int height)
        {
            _Control = Control.FromHandle(handle);
            _Initialized = true;
            return true;
        }

        bool IWebBrowser.Initialized { get { return _Initialized; } }
        IDocument IWebBrowser.Document { get { return _Document; } }
        INavigation IWebBrowser.Navigation { get { return this; } }
        bool IWebBrowser.Offline { get { return true; } set { } }
        void IWebBrowser.Shutdown() { _Initialized = false; }
        /// <summary>
        /// Resize, Activate, Deactivate and the focus calls do nothing in this stub, whereas an
        /// engine resizes and focuses its own view on them.
        /// </summary>
        void IWebBrowser.Resize(int width, int height) { }
        void IWebBrowser.Activate() { }
        void IWebBrowser.Deactivate() { }
        void IWebBrowser.FocusIn(FocusOption focus) { }
        void IWebBrowser.FocusOut() { }

        event LoadStartedEventHandler IWebBrowser.LoadStarted { add { _LoadStarted += value; } remove { _LoadStarted -= value; } }
        event LoadCommitedEventHandler IWebBrowser.LoadCommited { add { _LoadCommited += value; } remove { _LoadCommited -= value; } }
        event LoadFinishedEventHandler IWebBrowser.LoadFinished { add { _LoadFinished += value; } remove { _LoadFinished -= value; } }
        /// <summary>
        /// Handlers added to the key, mouse and focus events are dropped here, so these events are
        /// never raised, unlike an engine, which raises them as the user types and clicks in the
        /// page.
        /// </summary>
        event Mono.WebBrowser.DOM.NodeEventHandler IWebBrowser.KeyDown { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler IWebBrowser.KeyPress { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler IWebBrowser.KeyUp { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler IWebBrowser.MouseClick { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler IWebBrowser.MouseDoubleClick { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler IWebBrowser.MouseDown { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler IWebBrowser.MouseEnter { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler IWebBrowser.MouseLeave { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler IWebBrowser.MouseMove { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler IWebBrowser.MouseUp { add { } remove { } }
        event EventHandler IWebBrowser.Focus { add { } remove { } }
        event CreateNewWindowEventHandler IWebBrowser.CreateNewWindow { add { } remove { } }
        event AlertEventHandler IWebBrowser.Alert { add { } remove { } }
        event Mono.WebBrowser.ProgressChangedEventHandler IWebBrowser.ProgressChanged { add { } remove { } }
        event StatusChangedEventHandler IWebBrowser.StatusChanged { add { } remove { } }
        event SecurityChangedEventHandler IWebBrowser.SecurityChanged { add { } remove { } }
        event ContextMenuEventHandler IWebBrowser.ContextMenuShown { add { } remove { } }
        event NavigationRequestedEventHandler IWebBrowser.NavigationRequested { add { } remove { } }
        IWindow IWebBrowser.Window { get { throw new NotSupportedException(); } }
        void IWebBrowser.Render(byte[] data) { throw new NotSupportedException(); }
        void IWebBrowser.Render(string html) { throw new NotSupportedException(); }
        void IWebBrowser.Render(string html, string uri, string contentType) { throw new NotSupportedException(); }
        void IWebBrowser.ExecuteScript(string script) { throw new NotSupportedException(); }

        /// <summary>
        /// A file: URL's content becomes the document; any other URL gives an empty one.
        /// </summary>
        void INavigation.Go(string url)
        {
            Uri uri;
            string html = "";
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile && File.Exists(uri.LocalPath))
                html = File.ReadAllText(uri.LocalPath);
            Open(url, html);
        }

        void INavigation.Go(string url, LoadFlags flags) { ((INavigation)this).Go(url); }

        /// <summary>
        /// A reload shows a file: document's content again and, as a WebBrowser's Refresh does,
        /// raises no load events. (Mono's WebBrowser reloads whenever its form is disabled, as
        /// when a modal dialog opens.)
        /// </summary>
        void INavigation.Reload(ReloadOption option)
        {
            Uri uri;
            if (Uri.TryCreate(_Document.Url, UriKind.Absolute, out uri) && uri.IsFile && File.Exists(uri.LocalPath))
                _Document.Open(_Document.Url, File.ReadAllText(uri.LocalPath));
        }

        void INavigation.Reload() { ((INavigation)this).Reload(ReloadOption.None); }
        void INavigation.Stop() { }
        bool Mono.WebBrowser.DOM.INavigation.CanGoBack { get { throw new NotSupportedException(); } }
        bool Mono.WebBrowser.DOM.INavigation.CanGoForward { get { throw new NotSupportedException(); } }
        int Mono.WebBrowser.DOM.INavigation.HistoryCount { get { throw new NotSupportedException(); } }
        bool Mono.WebBrowser.DOM.INavigation.Back() { throw new NotSupportedException(); }
        bool Mono.WebBrowser.DOM.INavigation.Forward() { throw new NotSupportedException(); }
        void Mono.WebBrowser.DOM.INavigation.Home() { throw new NotSupportedException(); }
        void Mono.WebBrowser.DOM.INavigation.Go(int index) { throw new NotSupportedException(); }
        void Mono.WebBrowser.DOM.INavigation.Go(int index, bool relative) { throw new NotSupportedException(); }
    }

    internal class Document : Node, IDocument
    {
        private readonly WebBrowser _Browser;
        private readonly Element _Element;
        private string _Url = "about:blank";

        public Document(WebBrowser browser)
        {
            _Browser = browser;
            _Element = new Element(this);
        }

        public string Url { get { return _Url; } }

        internal void Open(string url, string html)
        {
            _Url = url;
            _Element.Html = html;
        }

        /// <summary>
        /// Setting the document's text is a navigation to about:blank with that text.
        /// </summary>
        internal void Write(string html)
        {
            _Browser.Open("about:blank", html);
        }

        IElement IDocument.DocumentElement { get { return _Element; } }
        string IDocument.Url { get { return _Url; } }
        Mono.WebBrowser.DOM.IElement Mono.WebBrowser.DOM.IDocument.Active { get { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.IDocument.ActiveLinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.IElementCollection Mono.WebBrowser.DOM.IDocument.Anchors { get { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.IElementCollection Mono.WebBrowser.DOM.IDocument.Applets { get { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.IDocument.Background { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.IDocument.BackColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.IElement Mono.WebBrowser.DOM.IDocument.Body { get { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.IDocument.Charset { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.IDocument.Cookie { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.IDocumentType Mono.WebBrowser.DOM.IDocument.DocType { get { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.IDocument.Domain { get { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.IDocument.ForeColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.IElementCollection Mono.WebBrowser.DOM.IDocument.Forms { get { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.IElementCollection Mono.WebBrowser.DOM.IDocument.Images { get { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.IDOMImplementation Mono.WebBrowser.DOM.IDocument.Implementation { get { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.IDocument.LinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.IElementCollection Mono.WebBrowser.DOM.IDocument.Links { get { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.IStylesheetList Mono.WebBrowser.DOM.IDocument.Stylesheets { get { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.IDocument.Title { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.IDocument.VisitedLinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.IWindow Mono.WebBrowser.DOM.IDocument.Window { get { throw new NotSupportedException(); } }
        event EventHandler Mono.WebBrowser.DOM.IDocument.LoadStopped { add { } remove { } }
        Mono.WebBrowser.DOM.IAttribute Mono.WebBrowser.DOM.IDocument.CreateAttribute(string name) { throw new NotSupportedException(); }
        Mono.WebBrowser.DOM.IElement Mono.WebBrowser.DOM.IDocument.CreateElement(string tagName) { throw new NotSupportedException(); }
        Mono.WebBrowser.DOM.IElement Mono.WebBrowser.DOM.IDocument.GetElementById(string id) { throw new NotSupportedException(); }
        Mono.WebBrowser.DOM.IElement Mono.WebBrowser.DOM.IDocument.GetElement(int x, int y) { throw new NotSupportedException(); }
        Mono.WebBrowser.DOM.IElementCollection Mono.WebBrowser.DOM.IDocument.GetElementsByTagName(string id) { throw new NotSupportedException(); }
        void Mono.WebBrowser.DOM.IDocument.Write(string text) { throw new NotSupportedException(); }
        string Mono.WebBrowser.DOM.IDocument.InvokeScript(string script) { throw new NotSupportedException(); }
        int Mono.WebBrowser.DOM.IDocument.GetHashCode() { throw new NotSupportedException(); }
    }

    internal class Element : Node, IElement
    {
        private readonly Document _Document;
        internal string Html = "";

        public Element(Document document)
        {
            _Document = document;
        }

        string IElement.OuterHTML { get { return Html; } set { _Document.Write(value); } }
        Mono.WebBrowser.DOM.IElementCollection Mono.WebBrowser.DOM.IElement.All { get { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.IElementCollection Mono.WebBrowser.DOM.IElement.Children { get { throw new NotSupportedException(); } }
        int Mono.WebBrowser.DOM.IElement.ClientWidth { get { throw new NotSupportedException(); } }
        int Mono.WebBrowser.DOM.IElement.ClientHeight { get { throw new NotSupportedException(); } }
        int Mono.WebBrowser.DOM.IElement.ScrollHeight { get { throw new NotSupportedException(); } }
        int Mono.WebBrowser.DOM.IElement.ScrollWidth { get { throw new NotSupportedException(); } }
        int Mono.WebBrowser.DOM.IElement.ScrollLeft { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int Mono.WebBrowser.DOM.IElement.ScrollTop { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int Mono.WebBrowser.DOM.IElement.OffsetHeight { get { throw new NotSupportedException(); } }
        int Mono.WebBrowser.DOM.IElement.OffsetWidth { get { throw new NotSupportedException(); } }
        int Mono.WebBrowser.DOM.IElement.OffsetLeft { get { throw new NotSupportedException(); } }
        int Mono.WebBrowser.DOM.IElement.OffsetTop { get { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.IElement Mono.WebBrowser.DOM.IElement.OffsetParent { get { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.IElement.InnerText { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.IElement.InnerHTML { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.IElement.OuterText { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.IElement.Style { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int Mono.WebBrowser.DOM.IElement.TabIndex { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.IElement.TagName { get { throw new NotSupportedException(); } }
        bool Mono.WebBrowser.DOM.IElement.Disabled { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        System.IO.Stream Mono.WebBrowser.DOM.IElement.ContentStream { get { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.IElement Mono.WebBrowser.DOM.IElement.AppendChild(Mono.WebBrowser.DOM.IElement child) { throw new NotSupportedException(); }
        void Mono.WebBrowser.DOM.IElement.Blur() { throw new NotSupportedException(); }
        void Mono.WebBrowser.DOM.IElement.Focus() { throw new NotSupportedException(); }
        bool Mono.WebBrowser.DOM.IElement.HasAttribute(string name) { throw new NotSupportedException(); }
        string Mono.WebBrowser.DOM.IElement.GetAttribute(string name) { throw new NotSupportedException(); }
        Mono.WebBrowser.DOM.IElementCollection Mono.WebBrowser.DOM.IElement.GetElementsByTagName(string id) { throw new NotSupportedException(); }
        int Mono.WebBrowser.DOM.IElement.GetHashCode() { throw new NotSupportedException(); }
        void Mono.WebBrowser.DOM.IElement.ScrollIntoView(bool alignWithTop) { throw new NotSupportedException(); }
        void Mono.WebBrowser.DOM.IElement.SetAttribute(string name, string value) { throw new NotSupportedException(); }
    }

    internal abstract class Node : INode
    {
        Mono.WebBrowser.DOM.IAttributeCollection Mono.WebBrowser.DOM.INode.Attributes { get { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.INodeList Mono.WebBrowser.DOM.INode.ChildNodes { get { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.FirstChild { get { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.LastChild { get { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.INode.LocalName { get { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.Next { get { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.IDocument Mono.WebBrowser.DOM.INode.Owner { get { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.Parent { get { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.Previous { get { throw new NotSupportedException(); } }
        Mono.WebBrowser.DOM.NodeType Mono.WebBrowser.DOM.INode.Type { get { throw new NotSupportedException(); } }
        string Mono.WebBrowser.DOM.INode.Value { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IntPtr Mono.WebBrowser.DOM.INode.AccessibleObject { get { throw new NotSupportedException(); } }
        /// <summary>
        /// These node events are likewise never raised by this stub, while an engine's DOM nodes
        /// raise them on user input.
        /// </summary>
        event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.Click { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.DoubleClick { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.KeyDown { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.KeyPress { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.KeyUp { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.MouseDown { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.MouseEnter { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.MouseLeave { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.MouseMove { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.MouseOver { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.MouseUp { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.OnFocus { add { } remove { } }
        event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.OnBlur { add { } remove { } }
        Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.InsertBefore(Mono.WebBrowser.DOM.INode newChild, Mono.WebBrowser.DOM.INode refChild) { throw new NotSupportedException(); }
        Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.ReplaceChild(Mono.WebBrowser.DOM.INode newChild, Mono.WebBrowser.DOM.INode oldChild) { throw new NotSupportedException(); }
        Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.RemoveChild(Mono.WebBrowser.DOM.INode child) { throw new NotSupportedException(); }
        Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.AppendChild(Mono.WebBrowser.DOM.INode child) { throw new NotSupportedException(); }
        void Mono.WebBrowser.DOM.INode.FireEvent(string eventName) { throw new NotSupportedException(); }
        int Mono.WebBrowser.DOM.INode.GetHashCode() { throw new NotSupportedException(); }
        bool Mono.WebBrowser.DOM.INode.Equals(object obj) { throw new NotSupportedException(); }
        void Mono.WebBrowser.DOM.INode.AttachEventHandler(string eventName, EventHandler handler) { throw new NotSupportedException(); }
        void Mono.WebBrowser.DOM.INode.DetachEventHandler(string eventName, EventHandler handler) { throw new NotSupportedException(); }
        void Mono.WebBrowser.DOM.INode.AttachEventHandler(string eventName, System.Delegate handler) { throw new NotSupportedException(); }
        void Mono.WebBrowser.DOM.INode.DetachEventHandler(string eventName, System.Delegate handler) { throw new NotSupportedException(); }
    }
}
