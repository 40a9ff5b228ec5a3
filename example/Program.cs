/*
 * Crawls the site named by the first argument one level deep, prints each link it found, indexes
 * the root page and those links, then searches the index in IndexedFiles under the working
 * directory for the second argument. It prints the path, title and highlighted content of each
 * hit, or the parser's message for a malformed query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lucene.Net.QueryParsers;
using PRIRETIX;

// Usage: dotnet run --project example -- <root URL> <query>
class Program
{
    static void Main(string[] args)
    {
        Seeker seeker = new Seeker { RootURL = args[0] };
        List<string> urls = seeker.GetURLs(1);
        foreach (string url in urls)
        {
            Console.WriteLine(url);
        }

        Indexer indexer = new Indexer();
        // The root is added on its own because the loop below adds only the links that GetURLs
        // returned.
        indexer.AddRecord(args[0]);
        foreach (string url in urls)
        {
            indexer.AddRecord(url);
        }
        indexer.Index();

        try
        {
            // This folder must be the one the indexer wrote to, or the search finds nothing.
            DataTable result = new Searcher(Environment.CurrentDirectory + "/IndexedFiles/").GetResult(args[1]);
            foreach (DataRow row in result.Rows)
            {
                Console.WriteLine();
                Console.WriteLine(row["path"] + " " + row["title"]);
                Console.WriteLine(row["content"]);
            }
        }
        catch (ParseException e)
        {
            Console.WriteLine(e.Message);
        }
    }
}
