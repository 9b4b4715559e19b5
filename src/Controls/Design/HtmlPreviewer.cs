using System.Web.UI.Design;
using System.Windows.Forms;

namespace VALNOLIA.SharePoint.Workflow.Controls.Design
{
    /// <summary>
    /// The designers' "Get Html" action: shows a designer's design-time HTML in a small dialog.
    /// </summary>
    internal static class HtmlPreviewer
    {
        internal static void ShowForDesigner(ControlDesigner designer)
        {
            using (Form form = new Form())
            {
                form.Text = "Html";
                form.Width = 640;
                form.Height = 480;
                form.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = designer.GetDesignTimeHtml() });
                form.ShowDialog();
            }
        }
    }
}
