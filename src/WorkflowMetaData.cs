namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Metadata a workflow page hands to the controls it hosts: the workflow's name and the kind of page.
    /// </summary>
    public class WorkflowMetaData
    {
        public string WorkflowName { get; private set; }

        public PageType PageType { get; private set; }

        internal WorkflowMetaData(string workflowName, PageType pageType)
        {
            WorkflowName = workflowName;
            PageType = pageType;
        }
    }
}
