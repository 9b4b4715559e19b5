using System.Diagnostics.CodeAnalysis;
using Microsoft.SharePoint;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Base class for bulk task user interface elements.
    /// </summary>
    ///  <demonstrates>
    /// DefiningYourOwnConfigurationControls
    /// </demonstrates>
    /// <publishes>
    /// BulkTaskControl
    /// </publishes>
    public abstract class BulkTaskControl : WorkflowDataControl<TaskItemCollection, BulkTaskMetaData>
    {
        /// <summary>
        /// Assigned only from inside the assembly. It is null until then.
        /// </summary>
        SPContentType taskCt;

        /// <summary>
        /// Gets the content type of the current task.
        /// </summary>
        /// <value>The content type of the current task.</value>
        public SPContentType TaskContentType
        {
            get { return taskCt; }
            internal set { taskCt = value; }
        }

        /// <summary>
        /// Initializes a new instance of the VALNOLIA.SharePoint.Workflow.BulkTaskControl class.
        /// </summary>
        protected BulkTaskControl()
        {
        }
    }
}
