/*
 * Runs ASP.NET requests inside a separate application domain created for the site folder. Program
 * builds an ExampleRequest from each listener request and passes it across the domain boundary to
 * Process, which wraps it in a WorkerRequest and hands it to HttpRuntime. HttpRuntime calls back
 * into the worker's overrides to read the request and to write the status, headers and body.
 * EndOfRequest copies the collected body into the ExampleResponse and signals Done, which Process
 * waits on before returning. Start must run before the first request so the seeded site exists in
 * that domain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace VALNOLIA.SharePoint.Workflow.Example
{
    /// <summary>A request as the listener received it.</summary>
    [Serializable]
    public class ExampleRequest
    {
        /// <summary>
        /// Marked serializable so a copy of the request crosses into the site's domain. As Program
        /// fills it, Path is the absolute path with its leading slash and Query is the query string
        /// without its '?'.
        /// </summary>
        public string Method = "GET";
        public string Path = "/";
        public string Query = string.Empty;
        /// <summary>
        /// Case-insensitive, so GetUnknownRequestHeader finds a header whatever casing ASP.NET or
        /// the client used.
        /// </summary>
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];
    }

    /// <summary>The response ASP.NET gave.</summary>
    [Serializable]
    public class ExampleResponse
    {
        /// <summary>
        /// Stays 200 unless ASP.NET calls SendStatus.
        /// </summary>
        public int Status = 200;
        /// <summary>
        /// A list rather than a dictionary, so repeated headers with the same name are all kept in
        /// the order they were sent.
        /// </summary>
        public List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
        public byte[] Body = new byte[0];

        public string Text
        {
            // Decodes the body as UTF-8, whatever charset the Content-Type names.
            get { return Encoding.UTF8.GetString(Body); }
        }

        public string Header(string name)
        {
            // Returns the value of the first header with a matching name. When none matches, Find
            // yields a default pair whose Value is null.
            return Headers.Find(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }
    }

    /// <summary>
    /// Lives in the site's application domain and hands requests to ASP.NET's own runtime.
    /// </summary>
    public sealed class ExampleHost : MarshalByRefObject
    {
        public static ExampleHost Create(string siteDirectory)
        {
            // Creates a new application domain with virtual path "/" rooted at the full path of
            // the site folder, and creates an ExampleHost there; the caller gets a proxy to that
            // instance.
            return (ExampleHost)ApplicationHost.CreateApplicationHost(typeof(ExampleHost), "/", Path.GetFullPath(siteDirectory));
        }

        public override object InitializeLifetimeService()
        {
            // A null lease keeps the remote object alive for the life of its domain, so the proxy
            // Program holds does not expire between requests.
            return null;
        }

        /// <summary>Sets up the seeded site served at the given address.</summary>
        public void Start(string baseUrl)
        {
            // Seeds ExampleSite's static state in this domain, where the pages run.
            ExampleSite.Seed(baseUrl);
        }

        public ExampleResponse Process(ExampleRequest request)
        {
            WorkerRequest worker = new WorkerRequest(request);
            // ProcessRequest can return before the request has finished. Process therefore blocks
            // on Done, which EndOfRequest sets, for at most two minutes, then returns Response as
            // it stands.
            HttpRuntime.ProcessRequest(worker);
            worker.Done.WaitOne(TimeSpan.FromMinutes(2));
            return worker.Response;
        }

        /// <summary>Runs a function in the site's domain, for a caller that inspects the site.</summary>
        public T Call<T>(Func<T> function)
        {
            // The delegate runs in this domain, so a static method such as ExampleSite.Addresses
            // reads the state that Seed set here.
            return function();
        }

        /// <summary>Lets the site's domain load a caller's assemblies from the given folder.</summary>
        public void ResolveAssembliesFrom(string directory)
        {
            // Each call adds another handler. On a failed load, the handler looks in the folder
            // for the simple name plus ".dll", so "Foo, Version=..." becomes Foo.dll, and loads
            // that file from its bytes. It returns null when no such file exists.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string file = Path.Combine(directory, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.Load(File.ReadAllBytes(file)) : null;
            };
        }

        /// <summary>
        /// Takes the path, query, verb, headers and body from the ExampleRequest, and sends all
        /// output to Response instead of the writer given to the base class.
        /// </summary>
        private sealed class WorkerRequest : SimpleWorkerRequest
        {
            private readonly ExampleRequest _request;
            private readonly MemoryStream _body = new MemoryStream();
            internal readonly ManualResetEvent Done = new ManualResetEvent(false);
            internal readonly ExampleResponse Response = new ExampleResponse();

            /// <summary>
            /// The base class takes the page path relative to the application, so the leading slash
            /// is trimmed.
            /// </summary>
            internal WorkerRequest(ExampleRequest request)
                : base(request.Path.TrimStart('/'), request.Query, TextWriter.Null)
            {
                _request = request;
            }

            public override string GetUriPath()
            {
                return _request.Path;
            }

            public override string GetFilePath()
            {
                return _request.Path;
            }

            public override string GetPathInfo()
            {
                // No extra path info, so the whole path is treated as the file path.
                return string.Empty;
            }

            public override string GetQueryString()
            {
                return _request.Query;
            }

            public override string GetRawUrl()
            {
                // Rebuilds the URL as sent: Path "/a.aspx" with Query "x=1" gives "/a.aspx?x=1".
                // An empty query adds no '?'.
                return string.IsNullOrEmpty(_request.Query) ? _request.Path : _request.Path + "?" + _request.Query;
            }

            public override string GetFilePathTranslated()
            {
                // Maps the virtual path under the site folder, so "/_layouts/a.aspx" becomes
                // AppDomainAppPath joined with "_layouts\a.aspx". The slash is trimmed first
                // because Path.Combine returns a rooted second part on its own.
                return Path.Combine(HttpRuntime.AppDomainAppPath, _request.Path.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
            }

            public override string GetHttpVerbName()
            {
                return _request.Method;
            }

            public override string GetKnownRequestHeader(int index)
            {
                // ASP.NET asks for common headers by index. The index is turned into its name and
                // looked up in the same dictionary.
                return GetUnknownRequestHeader(GetKnownRequestHeaderName(index));
            }

            public override string GetUnknownRequestHeader(string name)
            {
                string value;
                return _request.Headers.TryGetValue(name, out value) ? value : null;
            }

            public override string[][] GetUnknownRequestHeaders()
            {
                // Headers that have a known index are left out, since ASP.NET already reads them
                // through GetKnownRequestHeader.
                List<string[]> headers = new List<string[]>();
                foreach (KeyValuePair<string, string> header in _request.Headers)
                    if (GetKnownRequestHeaderIndex(header.Key) < 0)
                        headers.Add(new[] { header.Key, header.Value });
                return headers.ToArray();
            }

            public override byte[] GetPreloadedEntityBody()
            {
                // The whole body is handed over up front. For that reason
                // IsEntireEntityBodyIsPreloaded returns true and ReadEntityBody returns 0.
                return _request.Body;
            }

            public override int GetPreloadedEntityBodyLength()
            {
                return _request.Body.Length;
            }

            public override int GetTotalEntityBodyLength()
            {
                return _request.Body.Length;
            }

            public override bool IsEntireEntityBodyIsPreloaded()
            {
                return true;
            }

            public override int ReadEntityBody(byte[] buffer, int size)
            {
                return 0;
            }

            public override string GetLocalAddress()
            {
                return "127.0.0.1";
            }

            public override string GetRemoteAddress()
            {
                return "127.0.0.1";
            }

            public override void SendStatus(int statusCode, string statusDescription)
            {
                // Only the code is kept; the status description is dropped.
                Response.Status = statusCode;
            }

            public override void SendKnownResponseHeader(int index, string value)
            {
                SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
            }

            public override void SendUnknownResponseHeader(string name, string value)
            {
                Response.Headers.Add(new KeyValuePair<string, string>(name, value));
            }

            public override void SendResponseFromMemory(byte[] data, int length)
            {
                _body.Write(data, 0, length);
            }

            public override void SendResponseFromMemory(IntPtr data, int length)
            {
                // Copies the unmanaged buffer into a managed array before writing it.
                byte[] bytes = new byte[length];
                Marshal.Copy(data, bytes, 0, length);
                _body.Write(bytes, 0, length);
            }

            public override void SendResponseFromFile(string filename, long offset, long length)
            {
                using (FileStream file = File.OpenRead(filename))
                {
                    file.Seek(offset, SeekOrigin.Begin);
                    // A negative length means "to the end of the file": a 100-byte file read from
                    // offset 10 gives 90 bytes. Only the bytes that one Read returns are written.
                    byte[] bytes = new byte[length < 0 ? file.Length - offset : length];
                    int read = file.Read(bytes, 0, bytes.Length);
                    _body.Write(bytes, 0, read);
                }
            }

            public override void EndOfRequest()
            {
                // Takes the body snapshot before signalling, so Process sees every byte once its
                // wait ends.
                Response.Body = _body.ToArray();
                Done.Set();
            }
        }
    }
}
