namespace VALNOLIA.SharePoint.Workflow {
    using System;
    using System.Web.UI;
    using System.Globalization;
    using System.ComponentModel;
    using System.ComponentModel.Design;

    /// <summary>
    /// Represents a placeholder control that instantiates typed data controls from user controls that represent
    /// the task forms.
    /// </summary>
    [ToolboxItem(false)]
    public class WorkflowDataControlPlaceHolder<TData, TMetaData> : WorkflowControlPlaceHolder
        where TData : class
        where TMetaData : WorkflowMetaData {

        /// <summary>
        /// Gets the typed data control reference. This must be called after the placeholder has been added to the
        /// Controls collection. Otherwise the return value is a null reference.
        /// </summary>
        public WorkflowDataControl<TData, TMetaData> GetWorkflowControl() {
            return (WorkflowDataControl<TData, TMetaData>)Control;
        }

        /// <summary>
        /// Overriden to configure the data control hosted by the placeholder. Classes overriding OnInit
        /// should invoke this base implementation.
        /// </summary>
        protected override void OnInit(EventArgs e) {

            // The base runs first because it creates Control; the checks below read it and would
            // see null otherwise.
            base.OnInit(e);

            IWorkflowDataPage<TData> page = Page as IWorkflowDataPage<TData>;

            if (page == null) {
                throw new WorkflowException(string.Format(CultureInfo.CurrentCulture, "This placeholder control must be placed on a page implementing IWorkflowDataPage<{0}>.", typeof(TData).AssemblyQualifiedName));
            }

            // DefaultContent or Text content also fails this cast, so a data placeholder must
            // always be configured with a Url form deriving from WorkflowDataControl.
            WorkflowDataControl<TData, TMetaData> workflowControl = Control as WorkflowDataControl<TData, TMetaData>;

            if (workflowControl == null) {
                throw new WorkflowException(string.Format(CultureInfo.CurrentCulture,
                   "The placeholder control can only host controls deriving from WorkflowDataControl<{0}>.",
                   typeof(TData).AssemblyQualifiedName));
            }

            // A serialization mode is applied only when configuration names one; otherwise the
            // control keeps its own SerializationMode.
            SerializationMode? serMode = WorkflowConfiguration.GetSerializationMode(WorkflowPage.WorkflowTemplate, WorkflowPage.WorkflowMetaData.PageType);

            if (serMode.HasValue) {
                workflowControl.SerializationMode = serMode.Value;
            }
        }
    }
}
