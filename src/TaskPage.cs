using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Base class for a workflow task form page: the task is the list item the page was opened on.
    /// </summary>
    public abstract class TaskPage : ListWorkflowPage
    {
        private SPWorkflow _workflow;

        /// <summary>
        /// Gets the task item.
        /// </summary>
        protected SPListItem ListItem
        {
            get { return SPContext.Current.ListItem; }
        }

        /// <summary>
        /// Gets the workflow instance the task belongs to.
        /// </summary>
        private SPWorkflow Workflow
        {
            get { return _workflow ?? (_workflow = new SPWorkflow(Web, new Guid((string)ListItem[SPBuiltInFieldId.WorkflowInstanceID]))); }
        }

        internal override SPWorkflowAssociation GetWorkflowAssociation()
        {
            return Workflow.ParentAssociation;
        }

        internal override SPWorkflowTemplate GetWorkflowTemplate()
        {
            return WorkflowAssociationInternal.BaseTemplate;
        }

        internal override WorkflowMetaData GetMetaData()
        {
            return new TaskMetaData(WorkflowAssociationInternal.Name, Convert.ToDateTime(ListItem[SPBuiltInFieldId.TaskDueDate], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the task's data, extended properties included where its content type allows them.
        /// </summary>
        protected TaskData GetWorkflowTaskData()
        {
            SPListItem item = ListItem;
            SPContentTypeId workflowTask = new SPContentTypeId(ContentTypeID.WorkflowTask);
            TaskData data = new TaskData(item.ID, Workflow.ParentItem.DisplayName, item, SPWorkflowTask.GetExtendedPropertiesAsHashtable(item));
            data.AllowExtendedProperties = item.ContentType != null && (item.ContentType.Id == workflowTask || item.ContentType.Id.IsChildOf(workflowTask));
            return data;
        }

        /// <summary>
        /// Writes the changed field values and extended properties of the task, then redirects to the task list.
        /// </summary>
        protected void CommitTask(TaskData data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            using (SPLongOperation operation = new SPLongOperation(this))
            {
                operation.LeadingHTML = GetProgressHtml();
                operation.Begin();

                SPListItem item = List.GetItemById(data.ListItemId);
                if (data.ContentTypePropertiesChanged)
                {
                    foreach (KeyValuePair<Guid, object> kvp in data.ContentTypeFieldValues)
                        item[kvp.Key] = kvp.Value;
                    item.Update();
                }

                if (data.ExtendedPropertiesChanged)
                    SPWorkflowTask.AlterTask(item, data.ExtendedProperties, true);
                data.ResetStatus();

                operation.End(List.DefaultViewUrl, SPRedirectFlags.UseSource, Context, null);
            }
        }

        protected void CancelTask()
        {
            SPUtility.Redirect(List.DefaultViewUrl, SPRedirectFlags.UseSource, Context);
        }

        protected virtual string GetProgressHtml()
        {
            return null;
        }
    }
}
