/*
 * Xunit tests of bulk task editing through the shared example site, following the same path a user
 * takes. First comes the Edit Tasks menu item on the Documents view, then the page listing each
 * association's task types, then the form that lists the open tasks of one type and writes the
 * changes back. The last test sets a task content type in the template's metadata for the length
 * of the test, to filter the listed tasks and refuse extended properties.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using VALNOLIA.SharePoint.Workflow.Example;
using Xunit;

namespace VALNOLIA.SharePoint.Workflow.Tests
{
    [Collection("Example site")]
    public class BulkTaskTests
    {
        private readonly ExampleSiteFixture _site;

        public BulkTaskTests(ExampleSiteFixture site)
        {
            _site = site;
        }

        private string Documents()
        {
            return _site.Call(() => ExampleSite.Documents.ID.ToString());
        }

        [Fact]
        public void EditTasksMenuItemIsOnTheDocumentsViewOnly()
        {
            // The menu group id and the link come from MenuItemTemplate.Render. Its href is the
            // item's ClientOnClickNavigateUrl, attribute-encoded, so an apostrophe may appear as
            // &#39;.
            string documents = _site.Get("/Lists/Documents/AllItems.aspx").Text;
            Assert.Contains("data-menugroupid=\"500\"", documents);
            Assert.Contains(">Edit Tasks</a>", documents);
            // The list id is expected upper-cased in braces with lower-case escapes:
            // EscapeDataString("{AB}") gives "%7BAB%7D", which the Replace calls turn into
            // "%7bAB%7d".
            Assert.Contains("javascript:GoToPage(&#39;/_layouts/WSS3Workflow/BulkTaskList.aspx?List=" + Uri.EscapeDataString("{" + Documents().ToUpperInvariant() + "}").Replace("%7B", "%7b").Replace("%7D", "%7d"), documents.Replace("'", "&#39;"));
            Assert.DoesNotContain("Edit Tasks", _site.Get("/Lists/Tasks/AllItems.aspx").Text);
        }

        [Fact]
        public void BulkTaskListLinksEachAssociationsTaskTypes()
        {
            string page = _site.Get("/_layouts/WSS3Workflow/BulkTaskList.aspx?List=" + Documents()).Text;

            // Exactly one Approval entry must be listed, so the association appears once even if
            // it is reachable more than one way.
            Assert.Equal(1, Regex.Matches(page, "<li>Approval\\s").Count);
            string assoc = _site.Call(() => ExampleSite.Association.Id.ToString());
            // Ampersands appear as &amp; because the link sits in an HTML attribute. TaskType 1 is
            // labelled Review and 2 Sign-off.
            Assert.Contains("<a href=\"/_layouts/WSS3Workflow/BulkTaskFormHost.aspx?List=" + Documents() + "&amp;AssocID=" + assoc + "&amp;TaskType=1\">Review</a>", page);
            Assert.Contains("&amp;TaskType=2\">Sign-off</a>", page);
        }

        [Fact]
        public void BulkTaskFormListsTheOpenTasksOfOneTypeAndWritesTheChangedOnes()
        {
            string url = "/_layouts/WSS3Workflow/BulkTaskFormHost.aspx?List=" + Documents() + "&AssocID=" + _site.Call(() => ExampleSite.Association.Id.ToString()) + "&TaskType=1";
            ExampleResponse form = _site.Get(url);
            Assert.Equal(new[] { "1", "2" }, ListedTasks(form));
            Assert.Contains("Budget.xlsx", form.Text);

            // Task 2 is renamed between loading the form and committing it. The final assertion
            // expects the new title to survive, so the commit must not write back fields the user
            // did not change.
            _site.Call(() => { SPListItem t = ExampleSite.Tasks.GetItemById(2); t["Title"] = "Renamed meanwhile"; t.Update(); return 0; });
            ExampleResponse done = _site.PostBack(url, form, "Commit", "ctl00$Status", "Done", "ctl00$Comment", "ok");

            Assert.Equal("/Lists/Documents/AllItems.aspx", done.Header("Location"));
            Assert.Equal("Done|ok|Renamed meanwhile", _site.Call(() =>
            {
                SPListItem first = ExampleSite.Tasks.GetItemById(1);
                // Status is expected in the task's TaskStatus field, while Comment is expected
                // among the task's extended properties.
                return first[SPBuiltInFieldId.TaskStatus] + "|" + SPWorkflowTask.GetExtendedPropertiesAsHashtable(first)["Comment"] + "|" + ExampleSite.Tasks.GetItemById(2).Title;
            }));
        }

        [Fact]
        public void TaskContentTypeFromTheTemplateFiltersTasksAndRulesExtendedProperties()
        {
            string url = "/_layouts/WSS3Workflow/BulkTaskFormHost.aspx?List=" + Documents() + "&AssocID=" + _site.Call(() => ExampleSite.Association.Id.ToString()) + "&TaskType=1";
            // The metadata key carries the TaskType, 1 here. Restricting type 1 to content type
            // 0x0108 is expected to leave only task 5 listed.
            _site.Call(() => ExampleSite.Approval["BulkTask_1ContentTypeId"] = "0x0108");
            try
            {
                ExampleResponse form = _site.Get(url);
                Assert.Equal(new[] { "5" }, ListedTasks(form));
                Assert.Contains("does not allow extended properties", _site.PostBack(url, form, "Commit", "ctl00$Comment", "refused").Text);
            }
            finally
            {
                // Setting the key back to null clears it again, since the template's metadata
                // indexer stores null like any other value. This keeps the restriction from
                // reaching other tests on the shared fixture.
                _site.Call(() => ExampleSite.Approval["BulkTask_1ContentTypeId"] = null);
            }
        }

        /// <summary>
        /// Each listed task is found through the ListItemId value the form renders for it, and the
        /// ids are collected in page order.
        /// </summary>
        private static string[] ListedTasks(ExampleResponse form)
        {
            MatchCollection ids = Regex.Matches(form.Text, "ListItemId\" value=\"(\\d+)\"");
            string[] result = new string[ids.Count];
            for (int i = 0; i < ids.Count; i++)
                result[i] = ids[i].Groups[1].Value;
            return result;
        }
    }
}
