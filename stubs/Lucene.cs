// Stand-in for Lucene.Net 2.x with its Chinese analyzer and highlighter: only the members the library
// calls, under the old names, each handing the work on to Lucene.Net 4.8.
extern alias Lucene;
extern alias Common;
extern alias SmartCn;
extern alias Classic;
extern alias Highlight;
using System;
using System.IO;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using Lucene.Net.Search;
using Lucene.Net.Store;
using L = Lucene::Lucene.Net;
using H = Highlight::Lucene.Net.Search.Highlight;

namespace Lucene.Net.Store
{
    public class FSDirectory
    {
        internal L.Store.FSDirectory Inner;

        public static FSDirectory GetDirectory(string path, bool create)
        {
            // The create flag is ignored in this stub, so existing files are kept; in Lucene.Net
            // 2.x, true erased the directory's index first. Here only IndexWriter's create flag
            // decides whether an index is replaced.
            return new FSDirectory { Inner = L.Store.FSDirectory.Open(path) };
        }
    }
}

namespace Lucene.Net.Analysis
{
    public abstract class Analyzer
    {
        internal L.Analysis.Analyzer Inner;

        public TokenStream TokenStream(string fieldName, TextReader reader)
        {
            return new TokenStream { Inner = Inner.GetTokenStream(fieldName, reader) };
        }
    }

    public sealed class TokenStream
    {
        internal L.Analysis.TokenStream Inner;
    }
}

namespace Lucene.Net.Analysis.Standard
{
    public class StandardAnalyzer : Analyzer
    {
        public StandardAnalyzer()
        {
            Inner = new Common::Lucene.Net.Analysis.Standard.StandardAnalyzer(L.Util.LuceneVersion.LUCENE_48);
        }
    }
}

namespace Lucene.Net.Analysis.China
{
    public class ChineseAnalyzer : Analyzer
    {
        public ChineseAnalyzer()
        {
            // This stub segments Chinese text into words with the Smart Chinese analyzer, unlike
            // the 2.x ChineseAnalyzer, which makes each Chinese character its own token.
            Inner = new SmartCn::Lucene.Net.Analysis.Cn.Smart.SmartChineseAnalyzer(L.Util.LuceneVersion.LUCENE_48);
        }
    }
}

namespace Lucene.Net.Documents
{
    public class Document
    {
        internal L.Documents.Document Inner = new L.Documents.Document();

        public void Add(Field field)
        {
            Inner.Add(field.Inner);
        }

        public string Get(string name)
        {
            return Inner.Get(name);
        }
    }

    public class Field
    {
        public enum Store { YES }
        public enum Index { TOKENIZED }

        internal L.Documents.Field Inner;

        public Field(string name, string value, Store store, Index index)
        {
            // Store and index are ignored, so every field becomes a stored, tokenized TextField;
            // 2.x honoured both flags.
            Inner = new L.Documents.TextField(name, value, L.Documents.Field.Store.YES);
        }
    }
}

namespace Lucene.Net.Index
{
    public class IndexWriter
    {
        L.Index.IndexWriter inner;

        public IndexWriter(FSDirectory directory, Analyzer analyzer, bool create)
        {
            var config = new L.Index.IndexWriterConfig(L.Util.LuceneVersion.LUCENE_48, analyzer.Inner);
            config.OpenMode = create ? L.Index.OpenMode.CREATE : L.Index.OpenMode.APPEND;
            inner = new L.Index.IndexWriter(directory.Inner, config);
        }

        public void AddDocument(Document doc)
        {
            inner.AddDocument(doc.Inner);
        }

        public void Optimize()
        {
            inner.ForceMerge(1);
        }

        public void Close()
        {
            inner.Dispose();
        }
    }
}

namespace Lucene.Net.Search
{
    public class Query
    {
        internal L.Search.Query Inner;
    }

    public class IndexSearcher
    {
        L.Search.IndexSearcher inner;

        public IndexSearcher(FSDirectory directory)
        {
            inner = new L.Search.IndexSearcher(L.Index.DirectoryReader.Open(directory.Inner));
        }

        public Hits Search(Query query)
        {
            // Lucene.Net 2.x Hits fetched results lazily, but this stub gathers them at once,
            // asking for MaxDoc hits so no match is cut off. The lower bound of 1 covers an empty
            // index, because Lucene 4.8 rejects a hit count of 0.
            return new Hits { Searcher = inner, TopDocs = inner.Search(query.Inner, Math.Max(1, inner.IndexReader.MaxDoc)) };
        }
    }

    public class Hits
    {
        internal L.Search.IndexSearcher Searcher;
        internal L.Search.TopDocs TopDocs;

        public int Length()
        {
            return TopDocs.ScoreDocs.Length;
        }

        public Document Doc(int n)
        {
            return new Document { Inner = Searcher.Doc(TopDocs.ScoreDocs[n].Doc) };
        }
    }
}

namespace Lucene.Net.QueryParsers
{
    public class QueryParser
    {
        Classic::Lucene.Net.QueryParsers.Classic.QueryParser inner;

        public QueryParser(string field, Analyzer analyzer)
        {
            inner = new Classic::Lucene.Net.QueryParsers.Classic.QueryParser(L.Util.LuceneVersion.LUCENE_48, field, analyzer.Inner);
        }

        public Query Parse(string query)
        {
            try
            {
                return new Query { Inner = inner.Parse(query) };
            }
            catch (Classic::Lucene.Net.QueryParsers.Classic.ParseException e)
            {
                throw new ParseException(e.Message, e);
            }
        }
    }

    public class ParseException : Exception
    {
        public ParseException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}

namespace Lucene.Net.Highlight
{
    public abstract class Formatter
    {
        internal H.IFormatter Inner;
    }

    public class SimpleHTMLFormatter : Formatter
    {
        public SimpleHTMLFormatter(string preTag, string postTag)
        {
            Inner = new H.SimpleHTMLFormatter(preTag, postTag);
        }
    }

    public class QueryScorer
    {
        internal H.QueryScorer Inner;

        public QueryScorer(Query query)
        {
            Inner = new H.QueryScorer(query.Inner);
        }
    }

    public class SimpleFragmenter
    {
        internal H.SimpleFragmenter Inner;

        public SimpleFragmenter(int fragmentSize)
        {
            Inner = new H.SimpleFragmenter(fragmentSize);
        }
    }

    public class Highlighter
    {
        H.Highlighter inner;

        public Highlighter(Formatter formatter, QueryScorer scorer)
        {
            inner = new H.Highlighter(formatter.Inner, scorer.Inner);
        }

        public void SetTextFragmenter(SimpleFragmenter fragmenter)
        {
            inner.TextFragmenter = fragmenter.Inner;
        }

        public string GetBestFragments(TokenStream tokenStream, string text, int maxNumFragments, string separator)
        {
            return inner.GetBestFragments(tokenStream.Inner, text, maxNumFragments, separator);
        }
    }
}
