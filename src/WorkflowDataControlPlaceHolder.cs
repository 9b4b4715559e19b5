using System;
using System.Globalization;
using Microsoft.SharePoint.WebControls;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Used as a placeholder for a <see cref="WorkflowDataControl{TData}"/> so that
    /// a workflow control can be added to a page without the page being explicitly
    /// derived from the data control's type.
    /// </summary>
    public class WorkflowDataControlPlaceHolder<TData> : WorkflowControlPlaceHolder where TData : class
    {
        /// <summary>
        /// Overrides <see cref="WorkflowControlPlaceHolder.OnInit"/>.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Do base class initialization
            base.OnInit(e);

            IWorkflowDataPage<TData> dataPage = this.Page as IWorkflowDataPage<TData>;

            // Make sure that the parent page implements the specified 
            // interface
            if (dataPage == null)
            {
                throw new WorkflowException(string.Format(CultureInfo.CurrentCulture, "This placeholder control must be placed on a page implementing IWorkflowDataPage<{0}>.", typeof(TData).AssemblyQualifiedName));
            }

            // Make sure the control implements the correct base class
            // before continuing
            WorkflowDataControl<TData> workflowControl = this.Control as WorkflowDataControl<TData>;
            if (workflowControl == null)
            {
                throw new WorkflowException(string.Format(CultureInfo.CurrentCulture, "The placeholder control can only host controls deriving from WorkflowDataControl<{0}>.", typeof(TData).AssemblyQualifiedName));
            }

            // Get the serialization mode for the workflow page, if any
            string serializationMode = WorkflowConfiguration.LookupMetadata(dataPage.WorkflowTemplate, dataPage.WorkflowMetaData.PageType, this.PlaceHolderType, this.Location, WorkflowConfiguration.DataTypeSerializationMode, false);

            // Without an entry for this placeholder type, the entry without a placeholder type
            // is used
            if (String.IsNullOrEmpty(serializationMode))
            {
                // The first lookup passes the placeholder type and the second none; the second is
                // consulted only when the first returns null or empty.
                serializationMode = WorkflowConfiguration.LookupMetadata(dataPage.WorkflowTemplate, dataPage.WorkflowMetaData.PageType, null, this.Location, WorkflowConfiguration.DataTypeSerializationMode, false);
            }

            // Did we find anything?
            if (!string.IsNullOrEmpty(serializationMode))
            {
                // Verify the serialization mode
                if (!Enum.IsDefined(typeof(SerializationMode), serializationMode)) {
                    // A name not in the enum stops initialization here, and Location is included
                    // so the misconfigured control can be found.
                    throw new WorkflowException(string.Format("SerializationMode {0} for control location {1} not defined", serializationMode, this.Location));
                }

                // Safe to parse without guarding because IsDefined above has accepted the exact
                // string; IsDefined is case-sensitive, so differently cased names are rejected
                // rather than parsed.
                // Runs after base initialization, which is expected to have created the hosted
                // control, so the mode is set before the control's own OnLoad reads it.
                workflowControl.SerializationMode = (SerializationMode) Enum.Parse(typeof(SerializationMode), serializationMode);
            }
        }

        /// <summary>
        /// Returns the data control hosted by this placeholder.
        /// </summary>
        public WorkflowDataControl<TData> GetWorkflowControl()
        {
            // Direct cast; OnInit has already confirmed the type, so this throws only if called
            // before OnInit or after the hosted control changes.
            return (WorkflowDataControl<TData>)this.Control;
        }
    }
}
