using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;
using System.Globalization;
using Microsoft.SharePoint;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Permissions;



namespace VALNOLIA.SharePoint.Workflow {
    /// <summary>
    /// Provides the badic functionality for a workflow task form page for an entire collection of tasks.
    /// </summary>
    public class BulkTaskPage : LayoutWorkflowPage {
        /// <summary>
        /// Holds the query result after the first read of TaskListItemsInternal, so one request
        /// runs the query only once.
        /// </summary>
        private SPListItemCollection _taskListItems;

        /// <summary>
        /// Gets the task content type.
        /// </summary>
        /// <value>The task content type.</value>
        protected virtual SPContentType TaskContentType {
            get {
                // This is the built-in workflow task content type. BulkTaskFormHost overrides it
                // with a per-task-type lookup.
                return this.Web.AvailableContentTypes[SPBuiltInContentTypeId.WorkflowTask];
            }
        }

        /// <summary>
        /// Gets the task type of the tasks applicable to this task page.
        /// </summary>
        /// <value>The type of the task.</value>
        protected Int32 TaskType {
            get {
                return QueryStringParser.GetParameter<Int32>("TaskType");
            }
        }

        /// <summary>
        /// Gets the task list.
        /// </summary>
        /// <value>The task list.</value>
        protected SPList TaskList {
            get {
                return this.Web.Lists[this.WorkflowAssociationInternal.TaskListId];
            }
        }

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <value>The list.</value>
        protected SPList List {
            get {
                return SPContext.Current.List;
            }
        }

        /// <summary>
        /// Gets the ID of the current workflow association.
        /// </summary>
        /// <value>The ID of the workflow association.</value>
        private Guid WorkflowAssociationID {
            get {
                return QueryStringParser.GetParameter<Guid>("AssocID");
            }
        }

        /// <summary>
        /// Gets the current task list items.
        /// </summary>
        /// <value>The current task list items.</value>
        private SPListItemCollection TaskListItemsInternal {
            get {
                if (this._taskListItems == null) {
                    var query = new SPQuery();

                    // CAML And takes exactly two conditions, so the four filters are nested in
                    // pairs. The filters are: the task content type by name, not completed
                    // (Completed = 0), the TaskType from the query string, and workflows running
                    // on the current list. The filter by association is not in the query;
                    // GetTaskItems applies it.
                    query.Query =   String.Format(CultureInfo.InvariantCulture, @"<Where>
                                <And>
                                    <Eq>
                                        <FieldRef Name='ContentType' />
                                        <Value Type='Choice'>{0}</Value>
                                    </Eq>
                                    <And>
                                        <Eq>
                                            <FieldRef Name='Completed' />
                                            <Value Type='Integer'>0</Value>
                                        </Eq>
                                        <And>
                                            <Eq>
                                                <FieldRef Name='TaskType' />
                                                <Value Type='Integer'>{1}</Value>
                                            </Eq>
                                            <Eq>
                                                <FieldRef Name='WorkflowListId' />
                                                <Value Type='Guid'>{2}</Value>
                                            </Eq>
                                        </And>
                                    </And>
                                </And>
                            </Where>", TaskContentType.Name, TaskType, List.ID);



                    // The items come from the association's task list, not from the current list.
                    this._taskListItems = TaskList.GetItems(query);
                }

                return this._taskListItems;
            }
        }




        // abstract method - must be defined
        internal override SPWorkflowAssociation GetWorkflowAssociation() {
            // The association is looked up only on the current list, by AssocID.
            return List.WorkflowAssociations[WorkflowAssociationID];
        }

        // abstract method - must be defined
        internal override SPWorkflowTemplate GetWorkflowTemplate() {
            return this.WorkflowAssociationInternal.BaseTemplate;
        }

        // abstract method - must be defined
        internal override WorkflowMetaData GetMetaData() {
            return new BulkTaskMetaData(this.WorkflowAssociationInternal.Name);
        }


        /// <summary>
        /// Gets the task items.
        /// </summary>
        /// <returns></returns>
        protected TaskItemCollection GetTaskItems() {
            Guid workflowAssociationID = this.WorkflowAssociationID;
            TaskItemCollection taskItems = new TaskItemCollection(TaskContentType);
            var workflowTask = new SPContentTypeId(ContentTypeID.WorkflowTask);
            // Extended properties are allowed only when the task content type is the workflow task
            // type or derives from it.
            bool allowExtendedProperties = (this.TaskContentType.Id == workflowTask || TaskContentType.Id.IsChildOf(workflowTask));

            // The query cannot match on association. So each task's workflow instance is loaded,
            // and only tasks whose workflow belongs to AssocID are kept.
            foreach (SPListItem item in this.TaskListItemsInternal) {
                // The instance ID field is read as a string and must hold GUID text, or the Guid
                // constructor throws.
                Guid workflowID = new Guid(item[SPBuiltInFieldId.WorkflowInstanceID] as string);
                SPWorkflow workflow = new SPWorkflow(this.Web, workflowID);

                if (workflow.AssociationId == workflowAssociationID) {
                    var taskItem = taskItems.NewTaskItem(item.ID, workflow.ParentItem.DisplayName, item, SPWorkflowTask.GetExtendedPropertiesAsHashtable(item));
                    taskItem.AllowExtendedProperties = allowExtendedProperties;
                }
            }
            return taskItems;
        }

        /// <summary>
        /// Commits the task items.
        /// </summary>
        /// <param name="dataItems">The data items.</param>
        protected void CommitTaskItems(TaskItemCollection dataItems) {
            // The long operation shows a progress page while the tasks are written. End then
            // redirects to the list's default view.
            using (SPLongOperation operation = new SPLongOperation(this)) {
                // This is the 'Progress' bit on the UI.
                operation.LeadingHTML = this.GetProgressHtml();

                operation.Begin();

                foreach (TaskItem item in dataItems) {
                    SPListItem listItem = this.TaskList.GetItemById(item.ListItemId);

                    // Only changed items are written. Field values are saved with Update first,
                    // and extended properties are altered after that.
                    if (item.ContentTypePropertiesChanged) {
                        foreach (KeyValuePair<Guid, Object> kvp in item.ContentTypeFieldValues) {
                            listItem[kvp.Key] = kvp.Value;
                        }
                        listItem.Update();
                    }

                    if (item.ExtendedPropertiesChanged) {
                        // Passing true makes AlterTask wait for the workflow to process the change
                        // before the loop continues.
                        SPWorkflowTask.AlterTask(listItem, item.ExtendedProperties, true);
                    }
                    item.ResetStatus();
                }
                operation.End(List.DefaultViewUrl, SPRedirectFlags.Static, Context, null);
            }
        }


        /// <summary>
        /// Cancels the task items.
        /// </summary>
        protected void CancelTaskItems() {
            SPUtility.Redirect(this.List.DefaultViewUrl, SPRedirectFlags.Static, Context);
        }

        /// <summary>
        /// Gets useful progress information to display in the UI.
        /// </summary>
        /// <returns>A <see cref="String"/> representation of the progress HTML to display.</returns>
        protected virtual string GetProgressHtml() {
            // Null leaves the progress page without leading HTML. The form host overrides this.
            return null;
        }

    }
}
