/*
 * Crawls links from a root web page, downloads pages into a Lucene index and searches that index,
 * returning highlighted hits as a DataTable. Seeker fetches the root page, parses it with the
 * Winista HTML parser and collects anchor hrefs, turning relative links into URLs under RootURL.
 * URLList remembers every URL seen, so later calls skip duplicates. Indexer builds a fresh index
 * under the working directory's IndexedFiles folder; AddRecord may be called many times, then
 * Index must be called once to finish it. Searcher opens an existing index folder and queries its
 * Content field with the same Chinese analyzer used for indexing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using System.Data.Common;

using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Analysis.Standard;

using Winista.Text.HtmlParser;
using Winista.Text.HtmlParser.Filters;
using Winista.Text.HtmlParser.Tags;
using Winista.Text.HtmlParser.Util;
using Winista.Text.HtmlParser.Visitors;
using Lucene.Net.Analysis.China;
using Lucene.Net.Highlight;

namespace PRIRETIX
{
    public class Indexer
    {
        IndexWriter writer;
        public Indexer()
        {
            string indexfilespath = Environment.CurrentDirectory + "/IndexedFiles/";
            // The true flags create a new, empty index, so whatever this folder held before is
            // replaced.
            FSDirectory fsd = FSDirectory.GetDirectory(indexfilespath, true);
            writer = new IndexWriter(fsd, new ChineseAnalyzer(), true);
        }

        public void AddRecord(string url)
        {
            Document doc = new Document();
            // The raw HTML is downloaded once and reused for both content and title; a failed
            // download throws here and no document is added.
            string temp = HTMLHelper.GetURLContent(url);
            // All three fields are stored as well as tokenized, because Searcher reads the stored
            // Content and Title back to build its result rows.
            Field fieldPath = new Field("Path", url, Field.Store.YES, Field.Index.TOKENIZED);
            Field fieldContent = new Field("Content", HTMLHelper.ParseHtml(temp), Field.Store.YES, Field.Index.TOKENIZED);
            Field fieldTitle = new Field("Title", HTMLHelper.GetTitle(temp), Field.Store.YES, Field.Index.TOKENIZED);
            doc.Add(fieldPath);
            doc.Add(fieldContent);
            doc.Add(fieldTitle);
            writer.AddDocument(doc);
        }

        public void Index()
        {
            // Optimize merges the segments and Close commits them; nothing reopens the writer, so
            // no records can be added after this.
            writer.Optimize();
            writer.Close();
        }
    }
    public class Searcher
    {
        IndexSearcher searcher;
        public Searcher(string indexfilesloaction)
        {
            // The false flag opens an existing index, so the folder must already hold one written
            // by Indexer.
            FSDirectory fsd = FSDirectory.GetDirectory(indexfilesloaction, false);
            searcher = new IndexSearcher(fsd);

        }

        public System.Data.DataTable GetResult(string searchcontent)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("path");
            dt.Columns.Add("content");
            dt.Columns.Add("title");
            Hits hits;
            QueryParser qparser = new QueryParser("Content", new ChineseAnalyzer());
            // A bare term searches Content by default; malformed query syntax throws here.
            Query query = qparser.Parse(searchcontent);
            hits = searcher.Search(query);

            Highlighter highlighter;
            Formatter formatter = new SimpleHTMLFormatter("<span style=\"color:red;font-weight:bold\">", "</span>");
            highlighter = new Highlighter(formatter, new QueryScorer(query));

            // Fragments are about 100 characters long.
            highlighter.SetTextFragmenter(new SimpleFragmenter(100));

            // Each hits.Doc(i) loads the stored fields of the i-th match, in score order.
            for (int i = 0; i < hits.Length(); i++)
            {
                System.Data.DataRow dr = dt.NewRow();

                dr["path"] = hits.Doc(i).Get("Path");
                string content = hits.Doc(i).Get("Content");

                int maxNumFragmentsRequired = 0;
                string fragmentSeparator = "...";

                // The stored text is tokenized again because the highlighter needs token offsets
                // that match this exact string.
                TokenStream tokenStream = new ChineseAnalyzer().TokenStream("Content", new StringReader(content));
                dr["content"] = highlighter.GetBestFragments(tokenStream, content, maxNumFragmentsRequired, fragmentSeparator);

                dr["title"] = hits.Doc(i).Get("Title");

                dt.Rows.Add(dr);
            }
            return dt;
        }
    }

    public class Seeker
    {
        /// <summary>
        /// Holds every URL found by any call on this instance and is never cleared, so it
        /// deduplicates across calls.
        /// </summary>
        private List<string> URLList;

        private string _rootURL;
        public string RootURL
        {
            get { return _rootURL; }
            set { _rootURL = value; }
        } 

        public Seeker()
        {
            URLList = new List<string>();
        }

        /// <summary>
        /// Returns only URLs not seen before, so a second call with the same RootURL returns an
        /// empty list.
        /// </summary>
        public List<string> GetURLs(int depth)
        {

            List<string> temp = new List<string>();
            string html = HTMLHelper.GetURLContent(RootURL);
            // The HTML string is already decoded; "GBK" is the charset name the parser is given.
            Parser parser = Parser.CreateParser(html, "GBK");
            HtmlPage visitor = new HtmlPage(parser);
            try
            {
                // A parse error is swallowed, and Body keeps whatever was visited before it.
                parser.VisitAllNodesWith(visitor);
            }
            catch (ParserException)
            {
            }
            NodeList nodelist = visitor.Body;
            NodeFilter filter = new TagNameFilter("A");
            nodelist = nodelist.ExtractAllNodesThatMatch(filter, true);
            for (int i = 0; i < nodelist.Size(); i++)
            {
                ATag tag = (ATag)nodelist.ElementAt(i);
                string href = tag.GetAttribute("href");
                if (!String.IsNullOrEmpty(href))
                {
                    if (href.StartsWith("/"))
                    {
                        href = RootURL + href;
                    }
                    else if (!href.Contains(RootURL))
                    {
                        // Absolute links to other sites, fragments, mail and script links are skipped.
                        if (href.StartsWith("http") || href.StartsWith("#") || href.StartsWith("mailto:") || href.StartsWith("javascript:"))
                            continue;
                        href = RootURL + "/" + href;
                    }
                }
                // Anchors without an href, and URLs already recorded, are skipped.
                if (String.IsNullOrEmpty(href) || URLList.Contains(href))
                {
                    continue;
                }

                temp.Add(href);
                URLList.Add(href);
            }
            return temp;
        }

        /// <summary>
        /// Applies the same link rules as GetURLs to any page, but only adds new URLs to URLList
        /// and returns nothing.
        /// </summary>
        private void SeekSubURLs(string url)
        {
            string html = HTMLHelper.GetURLContent(url);
            Parser parser = Parser.CreateParser(html, "GBK");
            HtmlPage visitor = new HtmlPage(parser);
            try
            {
                parser.VisitAllNodesWith(visitor);
            }
            catch (ParserException)
            {
            }
            NodeList nodelist = visitor.Body;
            NodeFilter filter = new TagNameFilter("A");
            nodelist = nodelist.ExtractAllNodesThatMatch(filter, true);
            for (int i = 0; i < nodelist.Size(); i++)
            {
                ATag tag = (ATag)nodelist.ElementAt(i);
                string href = tag.GetAttribute("href");
                if (!String.IsNullOrEmpty(href))
                {
                    if (href.StartsWith("/"))
                    {
                        href = this.RootURL + href;
                    }
                    else if (!href.Contains(RootURL))
                    {
                        if (href.StartsWith("http") || href.StartsWith("#") || href.StartsWith("mailto:") || href.StartsWith("javascript:"))
                            continue;
                        href = RootURL + "/" + href;
                    }
                }


                if (String.IsNullOrEmpty(href) || URLList.Contains(href))
                {
                    continue;
                }
                else
                    URLList.Add(href);
            }
        }

    }


    public class HTMLHelper
    {
        /// <summary>
        /// Registers the code-page encodings so that Encoding.GetEncoding("GB2312") can resolve; a
        /// static constructor runs before any member is first used.
        /// </summary>
        static HTMLHelper()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public static string ParseHtml(string html)
        {
            // Only tags are removed. Text inside script and style elements stays, and &nbsp; is
            // the only entity decoded.
            string result = Regex.Replace(html, @"<[^>]*>", "");
            return result.Replace("&nbsp;", " ");

        }

        public static string GetTitle(string html)
        {
            // The pattern is case-sensitive and "." does not match newlines, so an upper-case tag
            // or a title broken across lines is not captured.
            Match m = Regex.Match(html, @"<title>(.*)</title>");
            if (m.Groups.Count == 2)
                return m.Groups[1].Value;
            else
                return "(unknown)";
        }


        public static string GetURLContent(string url)
        {
            string html = "";
            WebRequest wrq = WebRequest.Create(url);
            WebResponse rep = wrq.GetResponse();
            Stream reps = rep.GetResponseStream();
            // The body is always decoded as GB2312, whatever charset the server declares.
            using (StreamReader sr = new StreamReader(reps, Encoding.GetEncoding("GB2312")))
            {
                html = sr.ReadToEnd();
            }
            return html;
        }


    }



}
