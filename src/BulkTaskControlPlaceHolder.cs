namespace VALNOLIA.SharePoint.Workflow {
    using System.ComponentModel;

    /// <summary>
    /// Component that represents a placeholder control within a bulk task  form.
    /// This control is a <see cref="WorkflowDataControlPlaceHolder`2"/> specialization
    /// with TData = <see cref="TaskItemCollection"/> and TMetaData = <see cref="BulkTaskMetaData"/>.
    /// </summary>
    [ToolboxItem(false)]
    public class BulkTaskControlPlaceHolder : WorkflowDataControlPlaceHolder<TaskItemCollection, BulkTaskMetaData> {

    }
}
