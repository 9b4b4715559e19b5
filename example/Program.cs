/*
 * Hosts the example. It creates the ExampleHost in its own domain, seeds it, prints the page
 * addresses and then serves listener requests one at a time. Each request is copied into an
 * ExampleRequest and run through ExampleHost.Process, and the returned ExampleResponse is written
 * back to the client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace VALNOLIA.SharePoint.Workflow.Example
{
    /// <summary>
    /// Serves the example site on 127.0.0.1 (port from the first argument, 8080 by default) with ASP.NET's own runtime.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // int.Parse throws when the first argument is not a number.
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            string baseUrl = "http://127.0.0.1:" + port;
            ExampleHost host = ExampleHost.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site"));
            host.Start(baseUrl);

            HttpListener listener = new HttpListener();
            // HttpListener prefixes must end in a slash.
            listener.Prefixes.Add(baseUrl + "/");
            listener.Start();
            Console.WriteLine("Serving the example site on " + baseUrl + "/");
            // Addresses must run through Call, because ExampleSite was never seeded in this
            // domain.
            foreach (string address in host.Call(ExampleSite.Addresses))
                Console.WriteLine(address);

            // Requests are served one after another, so a slow page holds up the next one.
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Serve(host, context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
                finally
                {
                    // Closing in finally ends the response even after an exception, so the client
                    // is not left waiting.
                    context.Response.Close();
                }
            }
        }

        private static void Serve(ExampleHost host, HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            // The query loses its leading '?': "?List=x" becomes "List=x", the form WorkerRequest
            // expects.
            ExampleRequest exampleRequest = new ExampleRequest
            {
                Method = request.HttpMethod,
                Path = request.Url.AbsolutePath,
                Query = request.Url.Query.TrimStart('?')
            };
            foreach (string name in request.Headers.AllKeys)
                exampleRequest.Headers[name] = request.Headers[name];
            using (MemoryStream body = new MemoryStream())
            {
                // Reads the whole body into memory, since WorkerRequest hands it to ASP.NET as
                // already loaded.
                request.InputStream.CopyTo(body);
                exampleRequest.Body = body.ToArray();
            }

            ExampleResponse response = host.Process(exampleRequest);
            context.Response.StatusCode = response.Status;
            foreach (KeyValuePair<string, string> header in response.Headers)
            {
                // Content-Type is set through its property. Content-Length, Transfer-Encoding and
                // Connection are dropped and left to HttpListener, which frames the body from
                // ContentLength64.
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    context.Response.ContentType = header.Value;
                else if (!string.Equals(header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(header.Key, "Transfer-Encoding", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(header.Key, "Connection", StringComparison.OrdinalIgnoreCase))
                    context.Response.Headers.Add(header.Key, header.Value);
            }
            context.Response.ContentLength64 = response.Body.Length;
            context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
        }
    }
}
