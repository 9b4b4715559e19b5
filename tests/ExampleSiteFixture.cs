/*
 * Gives the tests one in-process copy of the example site and a small browser-like client for it.
 * The constructor climbs from the test output folder to the built site, creates the host, lets it
 * load assemblies from the test output, and starts it on the loopback address. Get, Post and
 * PostBack all build a request in Send and hand it to Host.Process. PostBack rebuilds a form from
 * an earlier response's HTML, as a browser would submit it. The collection definition shares this
 * one fixture across every class in the "Example site" collection, so site state changed through
 * Call carries over between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using VALNOLIA.SharePoint.Workflow.Example;
using Xunit;

namespace VALNOLIA.SharePoint.Workflow.Tests
{
    /// <summary>The example site, served in-process by the example's own host, as its users reach it.</summary>
    public sealed class ExampleSiteFixture
    {
        public ExampleSiteFixture()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string site = null;
            // Because site starts null, the first pass always climbs one level. Climbing continues
            // until an ancestor holds example/bin/Debug/net48/site.
            while (site == null || !Directory.Exists(site))
            {
                // BaseDirectory ends with a separator, and GetDirectoryName of "a\b\" returns
                // "a\b". Without the TrimEnd the first pass would stay in the same folder.
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                site = Path.Combine(dir, "example", "bin", "Debug", "net48", "site");
            }
            Host = ExampleHost.Create(site);
            // Lets the host find assemblies that sit beside the tests rather than in the site
            // folder.
            Host.ResolveAssembliesFrom(AppDomain.CurrentDomain.BaseDirectory);
            Host.Start("http://127.0.0.1");
        }

        public ExampleHost Host { get; private set; }

        /// <summary>
        /// Tests use this to read or change site objects, such as list IDs or template properties,
        /// from inside the host.
        /// </summary>
        public T Call<T>(Func<T> function)
        {
            return Host.Call(function);
        }

        public ExampleResponse Get(string url)
        {
            return Send("GET", url, null);
        }

        public ExampleResponse Post(string url, IEnumerable<KeyValuePair<string, string>> fields)
        {
            // Each pair is URL-encoded and joined with '&'. For example, ("Days","4") and
            // ("Approver","a b") become "Days=4&Approver=a+b".
            return Send("POST", url, string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
        }

        /// <summary>Posts the page's form back as a browser would: its fields, the changed ones, and the clicked button.</summary>
        public ExampleResponse PostBack(string url, ExampleResponse page, string button, params string[] changes)
        {
            List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
            // Only tags written as "<input " followed by a space are picked up.
            foreach (Match input in Regex.Matches(page.Text, "<input [^>]*>"))
            {
                string type = Attribute(input.Value, "type"), name = Attribute(input.Value, "name");
                // Skips nameless inputs, plain buttons, unchecked checkboxes and every submit
                // except the clicked one. Button names match on the "$" suffix, so "Commit" picks
                // "ctl00$Form$Commit".
                if (name == null || (type == "submit" && !name.EndsWith("$" + button)) || type == "button" || (type == "checkbox" && !input.Value.Contains("checked")))
                    continue;
                // A missing value attribute posts "on" for a checked checkbox and an empty string
                // otherwise.
                string value = WebUtility.HtmlDecode(Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : string.Empty));
                // changes holds flat name/value pairs, and a later pair for the same name wins.
                // Only inputs already in the page can be changed; unknown names are not added.
                for (int i = 0; i < changes.Length; i += 2)
                    if (name.EndsWith("$" + changes[i]))
                        value = changes[i + 1];
                fields.Add(new KeyValuePair<string, string>(name, value));
            }
            return Post(url, fields);
        }

        private ExampleResponse Send(string method, string url, string form)
        {
            int q = url.IndexOf('?');
            // The URL is split at its first '?'. With no '?', the whole URL is the path and the
            // query is empty.
            ExampleRequest request = new ExampleRequest { Method = method, Path = q < 0 ? url : url.Substring(0, q), Query = q < 0 ? string.Empty : url.Substring(q + 1) };
            request.Headers["Host"] = "127.0.0.1";
            // GET passes a null form, so no body or content headers are sent.
            if (form != null)
            {
                request.Body = Encoding.UTF8.GetBytes(form);
                request.Headers["Content-Type"] = "application/x-www-form-urlencoded";
                // The length counts UTF-8 bytes, not characters.
                request.Headers["Content-Length"] = request.Body.Length.ToString();
            }
            return Host.Process(request);
        }

        private static string Attribute(string tag, string name)
        {
            // Finds only double-quoted attributes preceded by whitespace. Single-quoted or
            // unquoted ones return null.
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }
    }

    [CollectionDefinition("Example site")]
    public class ExampleSiteCollection : ICollectionFixture<ExampleSiteFixture>
    {
    }
}
