using System;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;
using System.Security.Permissions;
using System.Web.UI.WebControls;
using System.Globalization;
using Microsoft.SharePoint;

namespace VALNOLIA.SharePoint.Workflow {
    /// <summary>
    /// Code that links to this class must itself run with full trust.
    /// </summary>
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    public class BulkTaskFormHost : BulkTaskPage, IWorkflowDataPage<TaskItemCollection> {
        protected WorkflowControlPlaceHolder TitlePlaceHolder;
        protected WorkflowControlPlaceHolder HeaderPlaceHolder;
        protected WorkflowControlPlaceHolder PageDescriptionPlaceHolder;
        protected WorkflowControlPlaceHolder ProgressPlaceHolder;
        protected BulkTaskControlPlaceHolder FormPlaceHolder;

        /// <summary>
        /// Gets the content type of the task.
        /// </summary>
        /// <value>The content type.</value>
        protected override SPContentType TaskContentType {
            get {
                // The content type comes from a template property keyed by task type. For example,
                // TaskType 2 reads "BulkTask_2ContentTypeId". A missing or empty value falls back
                // to the built-in workflow task type.
                var propertyName = String.Format("BulkTask_{0}ContentTypeId", this.TaskType);
                var contentTypeId = this.WorkflowTemplateInternal[propertyName] as String;
                if (String.IsNullOrEmpty(contentTypeId)) {
                    contentTypeId = ContentTypeID.WorkflowTask;
                }

                return this.Web.AvailableContentTypes[new SPContentTypeId(contentTypeId)];
            }
        }

        /// <summary>
        /// Reading Page.IsValid before any Validate call throws, so this records whether validation
        /// ran in this request.
        /// </summary>
        bool _hasValidated = false;

        /// <summary>
        /// When overridden in a derived class, executes server-side validation of the control.
        /// </summary>
        public override void Validate() {
            base.Validate();
            this._hasValidated = true;
        }

        /// <summary>
        /// When overridden in a derived class, executes server-side validation of the controls assigned to the specified validation group.
        /// </summary>
        /// <param name="validationGroup">A string that indicates which validation group that the validation code runs under.</param>
        public override void Validate(string validationGroup) {
            base.Validate(validationGroup);
            this._hasValidated = true;
        }


        TaskItemCollection IWorkflowDataPage<TaskItemCollection>.GetData() {
            return this.GetTaskItems();
        }

        /// <summary>
        /// Handles the CreatingControl event of the PlaceHolder control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void PlaceHolder_CreatingControl(object sender, EventArgs e) {
            WorkflowControlPlaceHolder placeHolder = sender as WorkflowControlPlaceHolder;
            // The placeholder is keyed by the TaskType digits, formatted invariantly.
            placeHolder.PlaceHolderType = this.TaskType.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Handles the CreatedControl event of the BulkTaskControlPlaceHolder control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void BulkTaskControlPlaceHolder_CreatedControl(object sender, EventArgs e) {
            BulkTaskControlPlaceHolder placeHolder = (BulkTaskControlPlaceHolder)sender;
            BulkTaskControl bulkTaskControl = placeHolder.Control as BulkTaskControl;

            if (bulkTaskControl != null) {
                // Only a BulkTaskControl gets the resolved content type; other controls are left
                // as they are.
                bulkTaskControl.TaskContentType = this.TaskContentType;
            }
        }

        /// <summary>
        /// Handles the Click event of the Button control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        /// <remarks>This is basically a event handler.</remarks>
        protected override bool OnBubbleEvent(object source, EventArgs args) {
            CommandEventArgs commandEventArgs = args as CommandEventArgs;
            if (commandEventArgs != null) {
                // A command runs when no validation happened in this request, or when it happened
                // and passed.
                if (!this._hasValidated || this.Page.IsValid) {
                    if (commandEventArgs.CommandName == "Cancel") {
                        CancelTaskItems();
                    } else if (commandEventArgs.CommandName == "Commit") {
                        WorkflowDataControl<TaskItemCollection, BulkTaskMetaData> workflowControl = this.FormPlaceHolder.GetWorkflowControl();
                        // SaveData builds the edited collection from the command argument.
                        // CommitTaskItems writes it and redirects.
                        CommitTaskItems(workflowControl.SaveData(commandEventArgs.CommandArgument));
                    }
                }
            }
            // Commands still bubble on to the base class after they are handled.
            return base.OnBubbleEvent(source, args);
        }

        /// <summary>
        /// Gets useful progress information to display in the UI.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> representation of the progress HTML to display.
        /// </returns>
        protected override string GetProgressHtml() {
            return this.ProgressPlaceHolder.RenderAsHtml();
        }
    }
}
