using System;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;
using System.Security.Permissions;
using System.Web.UI.WebControls;

namespace VALNOLIA.SharePoint.Workflow {
    /// <summary>
    /// Code that links to this class must itself run with full trust.
    /// </summary>
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    public class ModificationFormHost : ModificationPage, IWorkflowDataPage<ModificationData> {
        protected WorkflowControlPlaceHolder TitlePlaceHolder;
        protected WorkflowControlPlaceHolder HeaderPlaceHolder;
        protected WorkflowControlPlaceHolder PageDescriptionPlaceHolder;
        protected WorkflowControlPlaceHolder ProgressPlaceHolder;
        protected ModificationControlPlaceHolder FormPlaceHolder;

        /// <summary>
        /// Reading IsValid before any Validate call throws, so this records whether validation ran
        /// in this request.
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

        ModificationData IWorkflowDataPage<ModificationData>.GetData() {
            return this.GetModificationData();
        }

        /// <summary>
        /// Handles the CreatingControl event of the PlaceHolder control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void PlaceHolder_CreatingControl(object sender, EventArgs e) {
            WorkflowControlPlaceHolder placeHolder = sender as WorkflowControlPlaceHolder;
            // The placeholder is keyed by the modification ID in the default GUID format,
            // lowercased.
            placeHolder.PlaceHolderType = this.WorkflowModification.Id.ToString().ToLower();
        }

        /// <summary>
        /// Handles the Click event of the Button control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override bool OnBubbleEvent(object source, EventArgs args) {
            CommandEventArgs commandEventArgs = args as CommandEventArgs;
            if (commandEventArgs != null) {
                // A command runs when no validation happened in this request, or when it happened
                // and passed.
                if (!this._hasValidated || this.IsValid) {

                    if (commandEventArgs.CommandName == "Cancel") {
                        CancelModification();
                    } else if (commandEventArgs.CommandName == "Commit") {
                        WorkflowDataControl<ModificationData, ModificationMetaData> workflowControl = this.FormPlaceHolder.GetWorkflowControl();
                        // SaveData builds the modification data from the command argument.
                        // CommitModification applies it.
                        CommitModification(workflowControl.SaveData(commandEventArgs.CommandArgument));
                    }
                }
            }

            // The event bubbles on to the base class whether or not a command was handled.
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
