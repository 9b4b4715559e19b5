namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// A <see cref="WorkflowDataControl{TData}"/> that also reads the page's metadata as <typeparamref name="TMetaData"/>.
    /// </summary>
    public abstract class WorkflowDataControl<TData, TMetaData> : WorkflowDataControl<TData>
        where TData : class
        where TMetaData : WorkflowMetaData
    {
        /// <summary>
        /// Gets the metadata of the hosting page.
        /// </summary>
        protected TMetaData MetaData
        {
            get { return (TMetaData)WorkflowPage.WorkflowMetaData; }
        }
    }
}
