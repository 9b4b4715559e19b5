using System.Web.UI;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Base class of the workflow form user controls (.ascx) that a workflow template's metadata names by URL.
    /// </summary>
    public abstract class WorkflowControl : UserControl
    {
        /// <summary>
        /// Gets the page hosting the control.
        /// </summary>
        protected IWorkflowPage WorkflowPage
        {
            get { return (IWorkflowPage)Page; }
        }

        /// <summary>
        /// Gets the type of the hosting page, taken from its metadata.
        /// </summary>
        protected PageType PageType
        {
            get { return WorkflowPage.WorkflowMetaData.PageType; }
        }

        /// <summary>
        /// Loads the user control at the given URL.
        /// </summary>
        internal static Control CreateFormControl(Page page, string url)
        {
            return page.LoadControl(url);
        }
    }
}
