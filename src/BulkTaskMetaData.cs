namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Meta data intended for bulk task pages.
    /// </summary>
    public class BulkTaskMetaData : WorkflowMetaData
    {
        internal BulkTaskMetaData(string workflowName) : base(workflowName, PageType.BulkTask)
        {
        }
    }
}
