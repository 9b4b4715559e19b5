using System;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;
using System.Security.Permissions;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;

namespace VALNOLIA.SharePoint.Workflow {
    /// <summary>
    /// Provides a displaying convenient way of displaying an association form
    /// </summary>
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    public class AssociationFormHost : AssociationPage, IWorkflowDataPage<ConfigurationData> {
        protected WorkflowControlPlaceHolder TitlePlaceHolder;
        protected WorkflowControlPlaceHolder HeaderPlaceHolder;
        protected WorkflowControlPlaceHolder PageDescriptionPlaceHolder;
        protected WorkflowControlPlaceHolder ProgressPlaceHolder;
        protected ConfigurationControlPlaceHolder FormPlaceHolder;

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

        ConfigurationData IWorkflowDataPage<ConfigurationData>.GetData() {
            return this.GetAssociationData();
        }

        /// <summary>
        /// Handles the CreatingControl event of the PlaceHolder control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void PlaceHolder_CreatingControl(object sender, EventArgs e) {
            WorkflowControlPlaceHolder placeHolder = sender as WorkflowControlPlaceHolder;
            // The placeholder variant is "New" or "Existing", chosen by whether GuidAssoc is
            // present.
            placeHolder.PlaceHolderType = this.IsNewAssociation ? "New" : "Existing";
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
                        CancelAssociation();
                    } else if (commandEventArgs.CommandName == "Commit") {
                        WorkflowDataControl<ConfigurationData, ConfigurationMetaData> workflowControl = this.FormPlaceHolder.GetWorkflowControl();
                        // SaveData builds the configuration from the command argument.
                        // CommitAssociation writes it and redirects.
                        CommitAssociation(workflowControl.SaveData(commandEventArgs.CommandArgument));
                    }
                    // A handled command returns true, so it stops bubbling. If validation failed,
                    // control falls through to the base class.
                    return true;
                }
            }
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
