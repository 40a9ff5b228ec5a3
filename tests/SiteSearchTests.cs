/*
 * Runs the crawler, indexer, searcher and HTML helpers against a local HTTP server whose content
 * each test sets through the pages dictionary. The constructor finds a free loopback port, starts
 * the listener and runs Serve in the background. Serve answers each request path from pages as
 * GB2312 bytes, or with 404 when the path is absent. Dispose closes the listener, which ends the
 * serving loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Lucene.Net.QueryParsers;
using PRIRETIX;
using Xunit;

public class SiteSearchTests : IDisposable
{
    const string Span = "<span style=\"color:red;font-weight:bold\">";
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, string> pages = new Dictionary<string, string>();
    readonly string root;

    public SiteSearchTests()
    {
        // Binding to port 0 lets the system choose a free port, and the probe is stopped so
        // HttpListener can take that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add(root + "/");
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context = await listener.GetContextAsync();
            string page;
            if (pages.TryGetValue(context.Request.Url.AbsolutePath, out page))
            {
                // Pages go out as GB2312 bytes, so the Chinese test pages reach the crawler and
                // indexer in that encoding; calling the provider instance directly needs no
                // Encoding.RegisterProvider call.
                byte[] body = CodePagesEncodingProvider.Instance.GetEncoding("GB2312").GetBytes(page);
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
    }

    [Fact]
    public void CrawlReturnsEachSiteLinkOnce()
    {
        // The root page holds six anchors: a site-absolute path, one with no href, a relative path
        // inside a paragraph, a full URL on this site, a link to another host, and a repeat of
        // /a.html. Only the three distinct site links are expected, in page order.
        pages["/"] = "<html><body><a href=\"/a.html\">A</a><a name=\"n\">N</a><p><a href=\"b.html\">B</a></p><a href=\"" + root + "/c.html\">C</a>"
            + "<a href=\"http://elsewhere.test/x\">X</a><a href=\"/a.html\">A</a></body></html>";
        Seeker seeker = new Seeker { RootURL = root };

        Assert.Equal(new[] { root + "/a.html", root + "/b.html", root + "/c.html" }, seeker.GetURLs(1));
        // A second call yields nothing, so the seeker remembers across calls which URLs it has
        // already returned.
        Assert.Empty(seeker.GetURLs(1));
    }

    [Fact]
    public void IndexedPagesAreFoundAndHighlighted()
    {
        pages["/a.html"] = "<html><head><title>天气预报</title></head><body><p>明天北京天气晴朗。</p></body></html>";
        pages["/b.html"] = "<html><head><title>体育新闻</title></head><body><p>足球比赛今晚开始。</p></body></html>";
        Indexer indexer = new Indexer();
        indexer.AddRecord(root + "/a.html");
        indexer.AddRecord(root + "/b.html");
        indexer.Index();
        // The searcher reads the IndexedFiles folder under the working directory, where the
        // indexer's records must be written for the hits below.
        Searcher searcher = new Searcher(Environment.CurrentDirectory + "/IndexedFiles/");

        DataTable result = searcher.GetResult("北京");
        Assert.Single(result.Rows);
        Assert.Equal(root + "/a.html", result.Rows[0]["path"]);
        Assert.Equal("天气预报", result.Rows[0]["title"]);
        Assert.Contains(Span + "北京</span>", (string)result.Rows[0]["content"]);

        // The field prefix limits the search to titles, and 体育 appears only in the title of
        // b.html.
        result = searcher.GetResult("Title:体育");
        Assert.Single(result.Rows);
        Assert.Equal(root + "/b.html", result.Rows[0]["path"]);

        // The unclosed parenthesis makes the query parser fail, which reaches the caller as
        // ParseException.
        Assert.Throws<ParseException>(() => searcher.GetResult("Content:(北京"));
    }

    [Fact]
    public void PagesAreFetchedAndStripped()
    {
        // The server's 404 for an unknown path reaches the caller as a WebException.
        Assert.Throws<WebException>(() => HTMLHelper.GetURLContent(root + "/missing.html"));
        // The &nbsp; entity turns into a plain space and the tags are removed, giving "a b".
        Assert.Equal("a b", HTMLHelper.ParseHtml("<p>a&nbsp;<b>b</b></p>"));
        Assert.Equal("(unknown)", HTMLHelper.GetTitle("<html><body>a</body></html>"));
    }
}
