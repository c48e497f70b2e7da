/*
 * Covers the HTML-based panels: the news feed, the company card, the web page and the shell header
 * links. FeedServer runs an HttpListener on a loopback port chosen by FreePort, answers every
 * request with the fixed RSS document and counts the requests. This lets the news test assert one
 * fetch, then run again with the server gone and read the items from the cache. PointFeedAt
 * rewrites the feed address in the news template before Run, and Browser reaches a panel's
 * WebBrowser by private field name.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Sage.UI.WorkingArea;
using Xunit;

namespace SageUIWorkingArea.Tests
{
    public class HtmlViewsTests
    {
        /// <summary>
        /// Two items whose titles the news tests look for in the rendered page.
        /// </summary>
        private const string Feed = "<?xml version=\"1.0\" encoding=\"utf-8\"?><rss version=\"2.0\"><channel><title>Testes</title>"
            + "<item><title>Primeira notícia</title><link>http://127.0.0.1/1</link></item>"
            + "<item><title>Segunda notícia</title><link>http://127.0.0.1/2</link></item></channel></rss>";

        /// <summary>
        /// Serves the feed on a free port of 127.0.0.1 and counts the requests.
        /// </summary>
        private class FeedServer : IDisposable
        {
            /// <summary>
            /// Field initializers run before the constructor body, so Port is already set when the
            /// prefix is built.
            /// </summary>
            public readonly int Port = FreePort();
            /// <summary>
            /// Incremented with Interlocked on the listener thread and read from the test thread.
            /// </summary>
            public int Requests;
            private readonly HttpListener _Listener = new HttpListener();

            public FeedServer()
            {
                _Listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
                _Listener.Start();
                // Serves requests until the listener is closed. GetContext then throws, and the
                // empty catch lets the thread end.
                new Thread(delegate ()
                {
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext context = _Listener.GetContext();
                            Interlocked.Increment(ref Requests);
                            // Every request gets the same feed, whatever path was asked for.
                            byte[] body = Encoding.UTF8.GetBytes(Feed);
                            context.Response.OutputStream.Write(body, 0, body.Length);
                            context.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                _Listener.Close();
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the OS choose a free port, which is read back from the endpoint before
            // the socket is released.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static WebBrowser Browser(TestArea area, string panel, string field)
        {
            return (WebBrowser)TestArea.Field(area.Shell._Page.Workspace.GetPanel(panel).Container, field);
        }

        private static void PointFeedAt(TestArea area, int port)
        {
            // Replaces the template's default feed address with the test server's port.
            area.Edit(Path.Combine("NewsGadget", "ERP.NewsGadget.xml"), "http://127.0.0.1:8765/rss.xml", "http://127.0.0.1:" + port + "/rss.xml");
        }

        [Fact]
        public void NewsPanelShowsTheFeedAndReadsItBackFromTheHostCache()
        {
            using (TestArea area = new TestArea())
            {
                using (FeedServer server = new FeedServer())
                {
                    PointFeedAt(area, server.Port);
                    area.Run("Default");

                    Assert.True(TestArea.WaitFor(() => Browser(area, "Notícias", "NewsBrowser").DocumentText.Contains("Segunda notícia")));
                    Assert.Contains("Primeira notícia", Browser(area, "Notícias", "NewsBrowser").DocumentText);
                    // Exactly one request reached the server during this run.
                    Assert.Equal(1, server.Requests);
                }
                // Checked after the server is disposed: the feed text must be in a cache file.
                Assert.Contains(Directory.GetFiles(Path.Combine(area.Folder, "cache")), file => File.ReadAllText(file).Contains("Primeira notícia"));

                // No server is running now, so the items can only come from the cache, and no
                // panel error is expected.
                area.Run("Default");

                Assert.True(TestArea.WaitFor(() => Browser(area, "Notícias", "NewsBrowser").DocumentText.Contains("Primeira notícia")));
                Assert.Equal("", area.PanelError("Notícias"));
            }
        }

        [Fact]
        public void UnreachableFeedShowsTheErrorMarkAndTheDefaultSite()
        {
            using (TestArea area = new TestArea())
            {
                // A port released right after being found, so nothing is listening there.
                PointFeedAt(area, FreePort());
                area.Run("Default");

                Assert.True(TestArea.WaitFor(() => area.PanelError("Notícias") != ""));
                // On failure the browser shows the application's default site.
                Assert.Equal(area.Shell.Context.ApplicationInfo.DefaultSite, Browser(area, "Notícias", "NewsBrowser").Url.ToString());
                // The frame's loading flag has to be cleared after the failure.
                Assert.False((bool)TestArea.Field(area.Shell._Page.Workspace.GetPanel("Notícias").Frame, "_Loading"));
            }
        }

        [Fact]
        public void CompanyCardShowsTheCompanyAndItsLinkReachesTheHost()
        {
            using (TestArea area = new TestArea())
            {
                area.Run("Default");
                WebBrowser card = Browser(area, "Empresa", "Browser");
                Assert.True(TestArea.WaitFor(() => card.DocumentText.Contains("Empresa Demonstração, Lda.")));
                Assert.Contains("500000000", card.DocumentText);
                // The address lines are joined with <br> inside one paragraph.
                Assert.Contains("<p>Rua Principal, 1<br>1000-001 Lisboa</p>", card.DocumentText);

                // The host receives CompanyData as the command and the text after the slash as the
                // caption.
                card.Navigate("sage:CompanyData/Dados da empresa");

                Assert.True(TestArea.WaitFor(() => area.HostOutput.Contains(TestArea.Executed("Dados da empresa", "", "CompanyData"))));
            }
        }

        [Fact]
        public void WebPanelNavigatesToItsConfiguredAddress()
        {
            using (TestArea area = new TestArea())
            {
                area.Run("Default");

                Assert.True(TestArea.WaitFor(() => Browser(area, "Página web", "WebBrowser").Url != null));
                Assert.Equal("http://127.0.0.1:8765/site.htm", Browser(area, "Página web", "WebBrowser").Url.ToString());

                WebGadget gadget = (WebGadget)area.Shell._Page.Workspace.GetPanel("Página web").Gadget;
                // Calls the private refresh, then reports navigation error 404, which must reach
                // the panel error as "Status Code: 404".
                typeof(WebGadget).GetMethod("RefreshContent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gadget, null);
                gadget.NavigateError("404");

                Assert.True(TestArea.WaitFor(() => area.PanelError("Página web").Contains("Status Code: 404")));
            }
        }

        [Fact]
        public void HeaderLinkReachesTheHostUntilItIsDisabled()
        {
            using (TestArea area = new TestArea())
            {
                area.Run("Default");
                string second = null;
                // A second Execute subscriber, to check that the event fires as well as the host
                // output being written.
                area.Container.Execute += (caption, commandId, commandData) => second = commandData;
                WebBrowser header = (WebBrowser)TestArea.Field(area.Container, "NonClientContent");
                Assert.True(TestArea.WaitFor(() => header.DocumentText.Contains("class=\"link\" href=\"sage://WorkingArea.Refresh/\"")));

                header.Navigate("sage://WorkingArea.Refresh/");
                Assert.True(TestArea.WaitFor(() => area.HostOutput.Contains(TestArea.Executed("", "", "WorkingArea.Refresh"))));
                Assert.True(TestArea.WaitFor(() => second == "WorkingArea.Refresh"));

                // Disabling the link adds the disabled class in the header HTML. Navigating to the
                // link after that must send nothing to the host.
                area.Container.Shell.EnableLink("WorkingArea.Refresh", false);
                Assert.True(TestArea.WaitFor(() => header.DocumentText.Contains("class=\"link disabled\" href=\"sage://WorkingArea.Refresh/\"")));
                string before = area.HostOutput;
                header.Navigate("sage://WorkingArea.Refresh/");
                // Leaves time for any command to reach the host before the output is compared.
                TestArea.Pump(300);
                Assert.Equal(before, area.HostOutput);
            }
        }
    }
}
