/*
 * Task page that fills placeholders with workflow controls chosen by the task's type and exposes
 * the task data to them through IWorkflowDataPage. Cancel and Commit commands bubbled up from
 * child controls cancel or commit the task. It records whether validation has run, so commands are
 * refused only when a validation pass found the page invalid.
 */
using System;
using System.Globalization;
using System.Web.Security;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WebControls;
using System.Web.UI.HtmlControls;

namespace VALNOLIA.SharePoint.Workflow
{
    public class TaskFormHost : TaskPage, IWorkflowDataPage<TaskData>
    {
        protected WorkflowControlPlaceHolder TitlePlaceHolder;
        protected WorkflowControlPlaceHolder HeaderPlaceHolder;
        protected WorkflowControlPlaceHolder PageDescriptionPlaceHolder;

        protected WorkflowControlPlaceHolder ProgressPlaceHolder;

        protected TaskControlPlaceHolder FormPlaceHolder;

        /// <summary>
        /// Set by either Validate overload. Until then IsValid is not consulted, since it can only
        /// be read after validation.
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

        TaskData IWorkflowDataPage<TaskData>.GetData()
        {
            return GetWorkflowTaskData();
        }

        protected void PlaceHolder_CreatingControl(object sender, EventArgs e)
        {
            WorkflowControlPlaceHolder placeHolder = sender as WorkflowControlPlaceHolder;
            // The task type field holds an int. It is written as an invariant-culture string, so a
            // type of 2 becomes "2" whatever the page culture.
            int type = (int)ListItem[SPBuiltInFieldId.TaskType];
            placeHolder.PlaceHolderType = type.ToString(CultureInfo.InvariantCulture);
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            CommandEventArgs commandArgs = args as CommandEventArgs;
            if (commandArgs != null && (!_hasValidated || IsValid))
            {
                if (commandArgs.CommandName == "Cancel")
                    CancelTask();
                else if (commandArgs.CommandName == "Commit")
                {
                    WorkflowDataControl<TaskData, TaskMetaData> workflowControl = FormPlaceHolder.GetWorkflowControl();
                    // The form's workflow control saves its data using the command argument, and
                    // the result is what gets committed.
                    CommitTask(workflowControl.SaveData(commandArgs.CommandArgument));
                }
            }

            // The event is passed on to the base page in every case, whether or not a command was
            // handled.
            return base.OnBubbleEvent(source, args);
        }

        protected override string GetProgressHtml()
        {
            return ProgressPlaceHolder.RenderAsHtml();
        }
    }
}
