// Stand-in for SharePoint's utilities (namespace Microsoft.SharePoint.Utilities), which no registry serves:
// redirects, encoders and resources as this project calls them, handing the work on to System.Web.
using System;
using System.Globalization;
using System.Web;

namespace Microsoft.SharePoint.Utilities
{
    [Flags]
    public enum SPRedirectFlags
    {
        Default = 0,
        Static = 1,
        Trusted = 2,
        RelativeToLayoutsPage = 4,
        UseSource = 8
    }

    public static class SPUtility
    {
        public static bool Redirect(string url, SPRedirectFlags flags, HttpContext context)
        {
            string redirectUrl;
            if (!DetermineRedirectUrl(url, flags, context, null, out redirectUrl))
                return false;
            context.Response.Redirect(redirectUrl);
            return true;
        }

        /// <summary>
        /// With UseSource, a Source parameter of the request wins. A relative URL, and any URL with
        /// RelativeToLayoutsPage, resolves under the web's _layouts folder. False for an empty URL.
        /// </summary>
        public static bool DetermineRedirectUrl(string urlBase, SPRedirectFlags flags, HttpContext context, string queryString, out string redirectUrl)
        {
            redirectUrl = null;
            // The Source parameter is used as given, whereas SharePoint follows it only when it
            // points inside the farm. The Static and Trusted flags change nothing in this stub.
            string source = (flags & SPRedirectFlags.UseSource) != 0 ? context.Request.QueryString["Source"] : null;
            if (!string.IsNullOrEmpty(source))
                urlBase = source;
            else if (string.IsNullOrEmpty(urlBase))
                return false;
            else if ((flags & SPRedirectFlags.RelativeToLayoutsPage) != 0 || !(urlBase.StartsWith("/", StringComparison.Ordinal) || urlBase.Contains("://")))
                urlBase = SPContext.Current.Web.ServerRelativeUrl + "_layouts/" + urlBase.TrimStart('/');

            if (!string.IsNullOrEmpty(queryString))
                urlBase += (urlBase.IndexOf('?') < 0 ? "?" : "&") + queryString;
            redirectUrl = urlBase;
            return true;
        }
    }

    public static class SPHttpUtility
    {
        public static string UrlKeyValueEncode(string keyOrValueToEncode)
        {
            return HttpUtility.UrlEncode(keyOrValueToEncode);
        }

        public static string UrlKeyValueEncode(object keyOrValueToEncode)
        {
            return UrlKeyValueEncode(Convert.ToString(keyOrValueToEncode, CultureInfo.InvariantCulture));
        }

        public static string UrlPathEncode(string urlToEncode, bool allowHashParameter)
        {
            string encoded = HttpUtility.UrlPathEncode(urlToEncode);
            return allowHashParameter ? encoded : encoded.Replace("#", "%23");
        }

        public static string HtmlEncode(string stringToEncode)
        {
            return HttpUtility.HtmlEncode(stringToEncode);
        }

        public static string EcmaScriptStringLiteralEncode(string scriptLiteralToEncode)
        {
            return HttpUtility.JavaScriptStringEncode(scriptLiteralToEncode);
        }

        public static string NoEncode(string stringToPass)
        {
            return stringToPass;
        }
    }

    public static class SPResource
    {
        /// <summary>Reads "file,Key" from the host's global resources.</summary>
        public static string GetString(string resourceId)
        {
            string[] parts = resourceId.Split(',');
            return (string)HttpContext.GetGlobalResourceObject(parts[0], parts[1]);
        }
    }
}
