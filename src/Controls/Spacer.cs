/*
 * Renders a blank image of a set width and height for layout spacing. At run time its source is
 * the SharePoint layouts blank.gif, and in design mode it is the GIF embedded in this assembly,
 * which the attribute registers as a web resource.
 */
[assembly: System.Web.UI.WebResource("VALNOLIA.SharePoint.Workflow.Controls.BLANK.GIF", "image/gif")]

namespace VALNOLIA.SharePoint.Workflow.Controls
{
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Globalization;

    internal class Spacer : Image
    {
        const string _resourceKey = "VALNOLIA.SharePoint.Workflow.Controls.BLANK.GIF";

        #region Properties

        /// <summary>
        /// Assigned values are ignored; the URL is always chosen from DesignMode as shown.
        /// </summary>
        public override string ImageUrl
        {
            get
            {
                RegisterWebResources();
                if (DesignMode)
                    return Page.ClientScript.GetWebResourceUrl(typeof(Spacer), _resourceKey);
                return "/_layouts/images/blank.gif";
            }
            set
            { }
        }

        #endregion

        #region Constructors

        public Spacer()
        { }

        public Spacer(int width, int height)
        {
            Width = width;
            Height = height;
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Writes only width, height, an empty alt and src, with sizes formatted invariantly. For
        /// example, Spacer(1, 10) gives width="1" and height="10".
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Width, Width.Value.ToString(CultureInfo.InvariantCulture));
            writer.AddAttribute(HtmlTextWriterAttribute.Height, Height.Value.ToString(CultureInfo.InvariantCulture));
            writer.AddAttribute(HtmlTextWriterAttribute.Alt, "");
            writer.AddAttribute(HtmlTextWriterAttribute.Src, ImageUrl);
        }

        #endregion

        #region Events

        protected override void OnPreRender(System.EventArgs e)
        {
            RegisterWebResources();
            base.OnPreRender(e);
        }

        #endregion

        /// <summary>
        /// The check keeps the resource from being registered again when several spacers are on one
        /// page.
        /// </summary>
        void RegisterWebResources()
        {
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(typeof(Spacer), _resourceKey))
            {
                Page.ClientScript.RegisterClientScriptResource(typeof(Spacer), _resourceKey);
            }
        }
    }
}
