/*
 * Xunit tests that drive the association form host page in two steps: a first post of the
 * add-workflow fields gets the form, and a postback of that response presses Commit or Cancel.
 * After each step the saved association is read back through the shared example-site fixture. The
 * tests cover a new list association, editing an existing one, site and list content type
 * associations, and the checks on form parameters, rights and new list names. Site state such as
 * associations and the user's permissions persists across tests, so a test that narrows rights
 * puts them back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOLIA.SharePoint.Workflow.Example;
using Xunit;

namespace VALNOLIA.SharePoint.Workflow.Tests
{
    /// <summary>
    /// Xunit runs the tests of one collection one after another against a single fixture instance.
    /// Associations and permission changes made by one test are therefore seen by the next, which
    /// is why each test names its association differently.
    /// </summary>
    [Collection("Example site")]
    public class AssociationTests
    {
        private readonly ExampleSiteFixture _site;

        public AssociationTests(ExampleSiteFixture site)
        {
            _site = site;
        }

        private static string DocumentsId()
        {
            return ExampleSite.Documents.ID.ToString();
        }

        /// <summary>
        /// These are the fields the add-workflow page posts. The checkboxes send "on" when ticked,
        /// and AutoStartCreate is absent, which is why it is expected to read back as False. A
        /// TaskList value with a leading "z" asks for a new list: the assertions expect "zApproval
        /// Tasks" to save as "Approval Tasks", possibly followed by digits.
        /// </summary>
        private Dictionary<string, string> AddWorkflowFields(string name)
        {
            return new Dictionary<string, string>
            {
                { "WorkflowDefinition", ExampleSite.TemplateId.ToString() }, { "WorkflowName", name }, { "TaskList", "zApproval Tasks" },
                { "HistoryList", _site.Call(() => ExampleSite.History.ID.ToString()) }, { "AllowManual", "on" }, { "AutoStartChange", "on" }
            };
        }

        [Fact]
        public void NewListAssociationIsCommittedWithItsListsAndData()
        {
            string url = "/_layouts/WSS3Workflow/AssociationFormHost.aspx?List=" + _site.Call(DocumentsId);
            ExampleResponse form = _site.Post(url, AddWorkflowFields("Contract approval"));
            Assert.Contains("Add the Approval workflow", form.Text);

            // The postback carries the form's own response along with the button to press and
            // name/value pairs for the approval settings, here Approver=lawyer and Days=9.
            ExampleResponse done = _site.PostBack(url, form, "Commit", "Approver", "lawyer", "Days", "9");

            // The body holds the association's progress text even though the status is a redirect.
            // SPLongOperation.Begin writes its LeadingHTML, and End then sets the 302 and
            // Location.
            Assert.Equal(302, done.Status);
            Assert.StartsWith("/_layouts/WrkSetng.aspx?List=", done.Header("Location"));
            Assert.Contains("Saving the association...", done.Text);
            string saved = _site.Call(() =>
            {
                var association = ExampleSite.Documents.WorkflowAssociations.Single(x => x.Name == "Contract approval");
                var data = ConfigurationData.CreateUsingStringData(association.AssociationData).GetTypedData<ApprovalSettings>();
                // Joining with "|" turns the whole saved state into one string that a single regex
                // can check, for example "Approval Tasks|True|True|True|False|lawyer|9".
                return string.Join("|", association.TaskListTitle, association.HistoryListId == ExampleSite.History.ID, association.AllowManual, association.AutoStartChange, association.AutoStartCreate, data.Approver, data.Days);
            });
            Assert.Matches(@"^Approval Tasks\d*\|True\|True\|True\|False\|lawyer\|9$", saved);
        }

        [Fact]
        public void ExistingAssociationOpensWithItsDataAndIsUpdatedInPlaceOrCancelled()
        {
            string list = _site.Call(DocumentsId);
            string id = _site.Call(() => ExampleSite.Association.Id.ToString());
            string url = "/_layouts/WSS3Workflow/AssociationFormHost.aspx?List=" + list;
            Dictionary<string, string> fields = AddWorkflowFields("Approval");
            // GuidAssoc makes the host open the existing association for editing rather than add
            // one. TaskList is given as a list id here instead of a name.
            fields["GuidAssoc"] = id;
            fields["TaskList"] = _site.Call(() => ExampleSite.Tasks.ID.ToString());

            ExampleResponse form = _site.Post(url, fields);
            Assert.Contains("Change the Approval workflow", form.Text);
            // The form is expected to show the existing association's approver, "manager", before
            // anything is changed.
            Assert.Contains("value=\"manager\"", form.Text);

            ExampleResponse cancelled = _site.PostBack(url, form, "Cancel");
            // Cancel is expected to return to the add-workflow page with the association's id as
            // TemplateID, and to save nothing.
            Assert.Equal("/_layouts/AddWrkfl.aspx?List=" + list + "&TemplateID=" + id, cancelled.Header("Location"));

            // An unchanged association count after Commit shows that the existing association was
            // replaced in place, not added a second time.
            int before = _site.Call(() => ExampleSite.Documents.WorkflowAssociations.Count);
            Assert.Equal(302, _site.PostBack(url, form, "Commit", "Approver", "chief").Status);
            Assert.Equal(before, _site.Call(() => ExampleSite.Documents.WorkflowAssociations.Count));
            Assert.Equal("chief", _site.Call(() => ConfigurationData.CreateUsingStringData(ExampleSite.Association.AssociationData).GetTypedData<ApprovalSettings>().Approver));
        }

        [Fact]
        public void ContentTypeAssociationsKeepListTitlesAndArePushedToListContentTypes()
        {
            Dictionary<string, string> fields = AddWorkflowFields("Document approval");
            // A site content type association has no list of its own, so the task and history
            // lists are posted as titles. UpdateLists asks for the association to be pushed down
            // to list content types.
            fields["TaskList"] = "Tasks";
            fields["HistoryList"] = "Workflow History";
            fields["UpdateLists"] = "true";
            // A ctype on its own, without List, makes this a site content type association.
            string url = "/_layouts/WSS3Workflow/AssociationFormHost.aspx?ctype=0x0101";
            Assert.Equal(302, _site.PostBack(url, _site.Post(url, fields), "Commit", "Approver", "a", "Days", "1").Status);

            Assert.Equal("Tasks|Workflow History|True", _site.Call(() =>
            {
                var association = ExampleSite.Web.AvailableContentTypes[ExampleSite.DocumentTypeId].WorkflowAssociations.Single(x => x.Name == "Document approval");
                // The ending "True" shows that the first content type of the Documents list
                // received the association under the same Id as the site content type.
                return association.TaskListTitle + "|" + association.HistoryListTitle + "|" + ExampleSite.Documents.ContentTypes.First().WorkflowAssociations.Contains(association.Id);
            }));

            // List and ctype together select a list content type association. The check at the end
            // expects its ParentContentType to be set.
            string listUrl = "/_layouts/WSS3Workflow/AssociationFormHost.aspx?List=" + _site.Call(DocumentsId) + "&ctype=" + _site.Call(() => ExampleSite.Documents.ContentTypes.First().Id.ToString());
            fields = AddWorkflowFields("List type approval");
            Assert.Equal(302, _site.PostBack(listUrl, _site.Post(listUrl, fields), "Commit", "Approver", "a", "Days", "1").Status);
            Assert.True(_site.Call(() => ExampleSite.Documents.ContentTypes.First().WorkflowAssociations.Any(x => x.Name == "List type approval" && x.ParentContentType != null)));
        }

        [Fact]
        public void FormParametersRightsAndNewListNamesAreChecked()
        {
            string list = _site.Call(DocumentsId);
            Dictionary<string, string> fields = AddWorkflowFields("Checked");
            // With neither List nor ctype in the query, the page cannot tell which kind of
            // association to build.
            Assert.Contains("Association type could not be determined", _site.Post("/_layouts/WSS3Workflow/AssociationFormHost.aspx", fields).Text);

            fields.Remove("WorkflowName");
            // The apostrophes are turned into &#39; so the check holds whether or not the page
            // encodes them.
            Assert.Contains("Missing or invalid form parameter &#39;WorkflowName&#39;", _site.Post("/_layouts/WSS3Workflow/AssociationFormHost.aspx?List=" + list, fields).Text.Replace("'", "&#39;"));

            fields = AddWorkflowFields("Checked");
            // With only AddAndCustomizePages, the list form is expected to answer 403, which is
            // what LayoutsPageBase.OnPreInit sends when RightsRequired is not met. The content
            // type form is still expected to answer 200.
            _site.Call(() => ExampleSite.Web.CurrentUserPermissions = Microsoft.SharePoint.SPBasePermissions.AddAndCustomizePages);
            try
            {
                Assert.Equal(403, _site.Post("/_layouts/WSS3Workflow/AssociationFormHost.aspx?List=" + list, fields).Status);
                Assert.Equal(200, _site.Post("/_layouts/WSS3Workflow/AssociationFormHost.aspx?ctype=0x0101", fields).Status);
            }
            finally
            {
                // FullMask is restored even when an assertion fails, so later tests on the shared
                // fixture keep full rights.
                _site.Call(() => ExampleSite.Web.CurrentUserPermissions = Microsoft.SharePoint.SPBasePermissions.FullMask);
            }

            // A "Tasks" list already exists, so asking for a new list "zTasks" is expected to give
            // a title such as "Tasks1", with digits added to keep it distinct.
            fields["TaskList"] = "zTasks";
            string url = "/_layouts/WSS3Workflow/AssociationFormHost.aspx?List=" + list;
            Assert.Equal(302, _site.PostBack(url, _site.Post(url, fields), "Commit", "Approver", "a", "Days", "1").Status);
            Assert.Matches(@"^Tasks\d+$", _site.Call(() => ExampleSite.Documents.WorkflowAssociations.Single(x => x.Name == "Checked").TaskListTitle));
        }
    }
}
