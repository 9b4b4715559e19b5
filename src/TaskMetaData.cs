using System;

namespace VALNOLIA.SharePoint.Workflow {
    /// <summary>
    /// Meta data intended for task pages
    /// </summary>
    public class TaskMetaData : WorkflowMetaData {
        /// <summary>
        /// When the task is due
        /// </summary>
        public DateTime DueDate { get; private set; }

        /// <summary>
        /// Create meta data for a task page
        /// </summary>
        /// <param name="workflowName">Name of the workflow this meta data is for</param>
        /// <param name="dueDate">When the task is due</param>
        internal TaskMetaData(string workflowName, DateTime dueDate) : base(workflowName, PageType.Task) {
            // Stored as passed, with no range check or time-zone conversion; the private setter
            // means only this class can change it.
            DueDate = dueDate;
        }
    }
}
