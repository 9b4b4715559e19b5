// Stand-in for SharePoint's web controls (namespace Microsoft.SharePoint.WebControls), which no registry serves:
// only the members this project calls, written from its callers, on top of ASP.NET's own controls.
using System;
using System.Globalization;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint.WebControls
{
    /// <summary>A page of the layouts folder: the current user needs the page's rights before it loads.</summary>
    public class LayoutsPageBase : Page
    {
        protected SPWeb Web
        {
            get { return SPContext.Current.Web; }
        }

        protected virtual SPBasePermissions RightsRequired
        {
            get { return SPBasePermissions.EmptyMask; }
        }

        protected override void OnPreInit(EventArgs e)
        {
            if (!Web.DoesUserHavePermissions(RightsRequired))
            {
                // This stub answers with a bare 403, whereas SharePoint's LayoutsPageBase sends
                // the user to its access-denied page.
                Response.Clear();
                Response.StatusCode = 403;
                Response.Write("Access denied.");
                Response.End();
            }
            base.OnPreInit(e);
        }
    }

    /// <summary>Shows its leading HTML while a long operation runs, then redirects.</summary>
    public sealed class SPLongOperation : IDisposable
    {
        private readonly Page _page;

        public SPLongOperation(Page parentPage)
        {
            _page = parentPage;
        }

        public string LeadingHTML { get; set; }

        public void Begin()
        {
            _page.Response.Clear();
            _page.Response.Write(LeadingHTML);
        }

        /// <summary>
        /// End answers with a 302 in this stub. In SharePoint, Begin has already streamed a
        /// progress page, so End redirects through script in that page.
        /// </summary>
        public void End(string strRedirectPage, SPRedirectFlags rgfRedirect, HttpContext context, string queryString)
        {
            string url;
            SPUtility.DetermineRedirectUrl(strRedirectPage, rgfRedirect, context, queryString, out url);
            context.Response.StatusCode = 302;
            context.Response.RedirectLocation = url;
            context.Response.End();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>One entry of a menu.</summary>
    public class MenuItemTemplate : Control
    {
        public string Text { get; set; }

        public string Description { get; set; }

        public string ImageUrl { get; set; }

        public string ClientOnClickNavigateUrl { get; set; }

        public int MenuGroupId { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ms-menuitem");
            writer.AddAttribute("data-menugroupid", MenuGroupId.ToString(CultureInfo.InvariantCulture));
            writer.AddAttribute(HtmlTextWriterAttribute.Href, ClientOnClickNavigateUrl);
            writer.AddAttribute(HtmlTextWriterAttribute.Title, Description);
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            if (!string.IsNullOrEmpty(ImageUrl))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ImageUrl);
                writer.AddAttribute(HtmlTextWriterAttribute.Alt, string.Empty);
                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();
            }
            writer.WriteEncodedText(Text);
            writer.RenderEndTag();
        }
    }
}
