namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Meta data intended for modification pages.
    /// </summary>
    public class ModificationMetaData : WorkflowMetaData
    {
        internal ModificationMetaData(string workflowName) : base(workflowName, PageType.Modification)
        {
        }
    }
}
