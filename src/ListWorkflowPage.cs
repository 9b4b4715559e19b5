using Microsoft.SharePoint;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Base class of the workflow pages opened on an item of a list.
    /// </summary>
    public abstract class ListWorkflowPage : LayoutWorkflowPage
    {
        /// <summary>
        /// Gets the list the page was opened on.
        /// </summary>
        protected SPList List
        {
            get { return SPContext.Current.List; }
        }
    }
}
