// Stand-in for the Winista HTML parser: only the members the library calls, under the old names,
// parsing with HtmlAgilityPack.
using System;
using System.Linq;
using HtmlAgilityPack;
using Winista.Text.HtmlParser.Tags;
using Winista.Text.HtmlParser.Util;
using Winista.Text.HtmlParser.Visitors;

namespace Winista.Text.HtmlParser
{
    public class Parser
    {
        string html;

        public static Parser CreateParser(string html, string charset)
        {
            // The charset argument is dropped in this stub, while Winista's parser takes it as the
            // page encoding.
            return new Parser { html = html };
        }

        public void VisitAllNodesWith(HtmlPage visitor)
        {
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(html);
            HtmlNode body = document.DocumentNode.Descendants("body").FirstOrDefault();
            visitor.Body = new NodeList(body == null ? new HtmlNode[0] : body.ChildNodes.ToArray());
        }
    }

    public abstract class NodeFilter
    {
        internal abstract bool Accept(HtmlNode node);
    }
}

namespace Winista.Text.HtmlParser.Filters
{
    public class TagNameFilter : NodeFilter
    {
        string name;

        public TagNameFilter(string name)
        {
            this.name = name;
        }

        internal override bool Accept(HtmlNode node)
        {
            return node.NodeType == HtmlNodeType.Element && string.Equals(node.Name, name, StringComparison.OrdinalIgnoreCase);
        }
    }
}

namespace Winista.Text.HtmlParser.Tags
{
    public class ATag
    {
        internal HtmlNode Node;

        public string GetAttribute(string name)
        {
            return Node.Attributes[name]?.Value;
        }
    }
}

namespace Winista.Text.HtmlParser.Util
{
    public class NodeList
    {
        HtmlNode[] nodes;

        internal NodeList(HtmlNode[] nodes)
        {
            this.nodes = nodes;
        }

        public NodeList ExtractAllNodesThatMatch(NodeFilter filter, bool recursive)
        {
            return new NodeList(nodes.SelectMany(n => recursive ? n.DescendantsAndSelf() : new[] { n }).Where(filter.Accept).ToArray());
        }

        public int Size()
        {
            return nodes.Length;
        }

        public object ElementAt(int i)
        {
            return nodes[i].Name == "a" ? new ATag { Node = nodes[i] } : nodes[i];
        }
    }

    public class ParserException : Exception
    {
    }
}

namespace Winista.Text.HtmlParser.Visitors
{
    public class HtmlPage
    {
        public HtmlPage(Parser parser)
        {
        }

        public NodeList Body { get; internal set; }
    }
}
