/*
 * Hosts a workflow instantiation form and sends the Cancel and Commit commands bubbled up from its
 * controls to the base page's cancel and start operations. It records whether validation has run,
 * so a command is blocked only when validation ran and failed. GetData returns the association
 * data as ConfigurationData, and the progress HTML comes from a placeholder.
 */
using System;
using System.Web.UI.WebControls;

namespace VALNOLIA.SharePoint.Workflow
{
    public class InstantiationFormHost :
        InstantiationPage,
        IWorkflowDataPage<ConfigurationData>
    {
        protected WorkflowControlPlaceHolder TitlePlaceHolder;
        protected WorkflowControlPlaceHolder HeaderPlaceHolder;
        protected WorkflowControlPlaceHolder PageDescriptionPlaceHolder;
        protected WorkflowControlPlaceHolder ProgressPlaceHolder;
        protected ConfigurationControlPlaceHolder FormPlaceHolder;

        /// <summary>
        /// Set by either Validate overload; OnBubbleEvent reads IsValid only after one of them has
        /// run.
        /// </summary>
        private bool _hasValidated;

        public override void Validate()
        {
            base.Validate();
            _hasValidated = true;
        }

        public override void Validate(string validationGroup)
        {
            base.Validate(validationGroup);
            _hasValidated = true;
        }

        ConfigurationData IWorkflowDataPage<ConfigurationData>.GetData()
        {
            return GetAssociationData();
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            var commandEventArgs = args as CommandEventArgs;
            if (commandEventArgs != null)
            {
                // When validation never ran, the command proceeds without IsValid being read.
                if (!_hasValidated || IsValid)
                {
                    if (commandEventArgs.CommandName == "Cancel")
                        CancelInstantiation();
                    else if (commandEventArgs.CommandName == "Commit")
                    {
                        var workflowControl = FormPlaceHolder.GetWorkflowControl();
                        // The command argument goes to the hosted control's SaveData, and its
                        // result becomes the workflow's start data.
                        CommitInstantiation(workflowControl.SaveData(commandEventArgs.CommandArgument));
                    }
                }
            }

            // The event keeps bubbling after it is handled.
            return base.OnBubbleEvent(source, args);
        }

        protected override string GetProgressHtml()
        {
            return ProgressPlaceHolder.RenderAsHtml();
        }
    }
}
