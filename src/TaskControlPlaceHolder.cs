namespace VALNOLIA.SharePoint.Workflow {
    using System.ComponentModel;

    /// <summary>
    /// Component that represents a placeholder control within a task form.
    /// This control is a <see cref="WorkflowDataControlPlaceHolder`2"/> specialization
    /// with TData = <see cref="TaskData"/> and TMetaData = <see cref="TaskMetaData"/>.
    /// </summary>
    [ToolboxItem(false)]
    public class TaskControlPlaceHolder : WorkflowDataControlPlaceHolder<TaskData, TaskMetaData> {
        
    }
}
