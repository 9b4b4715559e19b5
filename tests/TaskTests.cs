/*
 * Checks the task form of the shared site and the TaskItem change tracking behind it. Posting a
 * changed form writes the status field and an extended property. A form posted unchanged writes
 * nothing, so an edit made in between survives. A task that does not allow extended properties
 * makes the page show an error.
 */
using System;
using System.Collections;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using VALNOLIA.SharePoint.Workflow.Example;
using Xunit;

namespace VALNOLIA.SharePoint.Workflow.Tests
{
    [Collection("Example site")]
    public class TaskTests
    {
        private readonly ExampleSiteFixture _site;

        public TaskTests(ExampleSiteFixture site)
        {
            _site = site;
        }

        private string TaskUrl(int id)
        {
            return "/_layouts/WSS3Workflow/TaskFormHost.aspx?List=" + _site.Call(() => ExampleSite.Tasks.ID.ToString()) + "&ID=" + id;
        }

        [Fact]
        public void TaskFormWritesTheChangedFieldAndExtendedProperty()
        {
            // After commit the form redirects to Source.
            string url = TaskUrl(2) + "&Source=" + Uri.EscapeDataString("/default.aspx");
            ExampleResponse form = _site.Get(url);
            Assert.Contains("Review", form.Text);
            Assert.Contains("Due on 01/15/2027", form.Text);

            // Status goes to the task's status field and Comment to its extended properties, as
            // the read-back shows.
            ExampleResponse done = _site.PostBack(url, form, "Commit", "Status", "Approved", "Comment", "fine");

            Assert.Equal("/default.aspx", done.Header("Location"));
            Assert.Equal("Approved|fine", _site.Call(() =>
            {
                SPListItem task = ExampleSite.Tasks.GetItemById(2);
                return task[SPBuiltInFieldId.TaskStatus] + "|" + SPWorkflowTask.GetExtendedPropertiesAsHashtable(task)["Comment"];
            }));
        }

        [Fact]
        public void TaskTypeChoosesTheFormAndAnUnchangedTaskIsNotWritten()
        {
            ExampleResponse form = _site.Get(TaskUrl(3));
            Assert.Contains("Sign-off", form.Text);

            // The title is changed between the GET and the POST. Committing an unchanged form must
            // not overwrite it.
            _site.Call(() => { SPListItem t = ExampleSite.Tasks.GetItemById(3); t["Title"] = "Renamed meanwhile"; t.Update(); return 0; });
            ExampleResponse done = _site.PostBack(TaskUrl(3), form, "Commit");

            // Without Source, commit returns to the tasks list view.
            Assert.Equal("/Lists/Tasks/AllItems.aspx", done.Header("Location"));
            Assert.Equal("Renamed meanwhile", _site.Call(() => ExampleSite.Tasks.GetItemById(3).Title));
        }

        [Fact]
        public void TaskItemKeepsChangesApartAndRefusesExtendedPropertiesWhereNotAllowed()
        {
            // An item built with no list, to test change tracking alone.
            TaskItem task = new TaskItemCollection(null).NewTaskItem(7);
            Guid field = Guid.NewGuid();
            Assert.False(task.ContentTypePropertiesChanged);
            task[field] = "new";
            Assert.Equal("new", task[field]);
            Assert.True(task.ContentTypePropertiesChanged);
            // Extended properties are refused until allowed, and the refused call marks nothing as
            // changed.
            Assert.Throws<WorkflowException>(() => task.SetExtendedProperty("Comment", "x"));
            Assert.False(task.ExtendedPropertiesChanged);

            task.AllowExtendedProperties = true;
            task.SetExtendedProperty("Comment", "x");
            Assert.True(task.ExtendedPropertiesChanged);
            // ResetStatus clears both change flags.
            task.ResetStatus();
            Assert.False(task.ContentTypePropertiesChanged || task.ExtendedPropertiesChanged);

            // Item 5 does not allow extended properties, so posting a Comment shows the refusal in
            // the page.
            ExampleResponse plain = _site.PostBack(TaskUrl(5), _site.Get(TaskUrl(5)), "Commit", "Comment", "refused");
            Assert.Contains("does not allow extended properties", plain.Text);
        }
    }
}
