/*
 * Holds the code behind the example workflow forms. The settings and modification forms copy an
 * ApprovalSettings into text boxes on the first request and build a new one from the boxes when
 * saving. The task form and the bulk task form edit the task objects that GetData returns, in
 * place. Both task forms send every edit through ExampleTaskEdit.Apply, so only a value the user
 * actually changed is set on a task.
 */
using System;
using System.Globalization;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;

namespace VALNOLIA.SharePoint.Workflow.Example
{
    // The workflow author's part: the code of the example forms in site/_controltemplates.

    /// <summary>The association and start forms: who approves, and in how many days.</summary>
    public class ApprovalSettingsForm : ConfigurationControl
    {
        protected TextBox Approver;
        protected TextBox Days;

        protected override void LoadData(bool isInitialLoad)
        {
            // Settings are read only on the first request. On a postback, settings stays null, so
            // the boxes keep the text the user posted. A null result from GetDataAs also leaves
            // the boxes untouched.
            ApprovalSettings settings = isInitialLoad ? GetDataAs<ApprovalSettings>() : null;
            if (settings != null)
            {
                Approver.Text = settings.Approver;
                Days.Text = settings.Days.ToString(CultureInfo.InvariantCulture);
            }
        }

        protected override ConfigurationData SaveData(object commandArgument)
        {
            // An empty or non-numeric Days box makes int.Parse throw a FormatException; it uses
            // the same invariant culture that LoadData writes with.
            return SaveDataAs(new ApprovalSettings { Approver = Approver.Text, Days = int.Parse(Days.Text, CultureInfo.InvariantCulture) });
        }
    }

    /// <summary>The modification form: a new number of days for the running approval.</summary>
    public class ModificationForm : ModificationControl
    {
        protected TextBox Days;

        protected override void LoadData(bool isInitialLoad)
        {
            ApprovalSettings settings = isInitialLoad ? GetDataAs<ApprovalSettings>() : null;
            if (settings != null)
                Days.Text = settings.Days.ToString(CultureInfo.InvariantCulture);
        }

        protected override ModificationData SaveData(object commandArgument)
        {
            // Only Days is set, so Approver in the modification data stays null.
            return SaveDataAs(new ApprovalSettings { Days = int.Parse(Days.Text, CultureInfo.InvariantCulture) });
        }
    }

    /// <summary>The task form: the task's status, and a comment kept as an extended property.</summary>
    public class TaskForm : WorkflowDataControl<TaskData, TaskMetaData>
    {
        protected TextBox Status;
        protected TextBox Comment;
        protected Literal DueDate;

        protected override void LoadData(bool isInitialLoad)
        {
            // The due date is filled on every load, postbacks included, unlike the editable boxes.
            DueDate.Text = MetaData.DueDate.ToString("d", CultureInfo.InvariantCulture);
            if (isInitialLoad)
            {
                TaskData task = GetData();
                // A missing value comes through "as string" as null, which the TextBox shows as
                // empty. Apply maps null to empty too, so an untouched box does not count as a
                // change.
                Status.Text = task[SPBuiltInFieldId.TaskStatus] as string;
                Comment.Text = task.ExtendedProperties["Comment"] as string;
            }
        }

        protected override TaskData SaveData(object commandArgument)
        {
            TaskData task = GetData();
            ExampleTaskEdit.Apply(task, Status.Text, Comment.Text);
            return task;
        }
    }

    /// <summary>The bulk task form: status and comment of every open task of one type.</summary>
    public class BulkTaskForm : BulkTaskControl
    {
        protected Repeater TaskItems;

        protected override void LoadData(bool isInitialLoad)
        {
            if (isInitialLoad)
            {
                // The rows are bound only on the first request. On a postback the repeater
                // rebuilds its rows from view state, so SaveData can read the posted boxes.
                TaskItems.DataSource = GetData();
                TaskItems.DataBind();
            }
        }

        protected override TaskItemCollection SaveData(object commandArgument)
        {
            TaskItemCollection tasks = GetData();
            foreach (RepeaterItem row in TaskItems.Items)
            {
                // Each row's hidden ListItemId field ties the row to its task. The row template
                // must hold controls with the IDs ListItemId, Status and Comment, or the casts
                // below fail.
                int id = int.Parse(((HiddenField)row.FindControl("ListItemId")).Value, CultureInfo.InvariantCulture);
                // Each row scans every task. A row whose id matches no task changes nothing.
                foreach (TaskItem task in tasks)
                    if (task.ListItemId == id)
                        ExampleTaskEdit.Apply(task, ((TextBox)row.FindControl("Status")).Text, ((TextBox)row.FindControl("Comment")).Text);
            }
            // The whole collection is returned; each task's changed flags tell which tasks were
            // edited.
            return tasks;
        }
    }

    internal static class ExampleTaskEdit
    {
        /// <summary>Sets what the user changed, so that an unchanged task is not written.</summary>
        internal static void Apply(TaskItem task, string status, string comment)
        {
            // Example: the field is null and the box is empty, so null ?? "" gives "", which
            // equals "". Nothing is set, and ContentTypePropertiesChanged stays false.
            if (status != (task[SPBuiltInFieldId.TaskStatus] as string ?? string.Empty))
                task[SPBuiltInFieldId.TaskStatus] = status;
            // SetExtendedProperty throws a WorkflowException when AllowExtendedProperties is
            // false. It is only reached when the comment differs, so an unchanged comment never
            // throws.
            if (comment != (task.ExtendedProperties["Comment"] as string ?? string.Empty))
                task.SetExtendedProperty("Comment", comment);
        }
    }
}
