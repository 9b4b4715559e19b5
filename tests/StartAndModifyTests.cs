/*
 * Drives the start and modification forms of the shared example site. Each test reads a form,
 * posts it back with fields changed or with Cancel clicked, and checks the redirect Location. It
 * then checks workflow state through Call. Starts use different document items, so each can count
 * that item's workflows on its own. Association data changed for a test is put back in a finally
 * block.
 */
using System;
using System.Linq;
using Microsoft.SharePoint.Workflow;
using VALNOLIA.SharePoint.Workflow.Example;
using Xunit;

namespace VALNOLIA.SharePoint.Workflow.Tests
{
    [Collection("Example site")]
    public class StartAndModifyTests
    {
        private readonly ExampleSiteFixture _site;

        public StartAndModifyTests(ExampleSiteFixture site)
        {
            _site = site;
        }

        private string StartUrl(int item)
        {
            // TemplateID carries the association ID, not the template ID.
            return "/_layouts/WSS3Workflow/InstantiationFormHost.aspx?List=" + _site.Call(() => ExampleSite.Documents.ID.ToString()) + "&ID=" + item + "&TemplateID=" + _site.Call(() => ExampleSite.Association.Id.ToString());
        }

        [Fact]
        public void StartFormStartsOneWorkflowWithTheTypedStartData()
        {
            // Source is escaped so its own query string survives as one parameter; the form
            // redirects there after commit.
            string url = StartUrl(2) + "&Source=" + Uri.EscapeDataString("/Lists/Documents/AllItems.aspx?started=1");
            ExampleResponse form = _site.Get(url);
            Assert.Contains("Start the Approval workflow", form.Text);

            // Clicks Commit with Approver and Days changed.
            ExampleResponse done = _site.PostBack(url, form, "Commit", "Approver", "reviewer", "Days", "4");

            Assert.Equal("/Lists/Documents/AllItems.aspx?started=1", done.Header("Location"));
            // Expects exactly one workflow on item 2, started from the example association, with
            // the posted values. For example, "1|reviewer|4|True".
            Assert.Equal("1|reviewer|4|True", _site.Call(() =>
            {
                var started = ExampleSite.Site.WorkflowManager.GetItemWorkflows(ExampleSite.Documents.GetItemById(2));
                var data = ConfigurationData.CreateUsingStringData(started.Single().InitiationData).GetTypedData<ApprovalSettings>();
                return started.Count + "|" + data.Approver + "|" + data.Days + "|" + (started.Single().AssociationId == ExampleSite.Association.Id);
            }));
        }

        [Fact]
        public void StartFormReadsAssociationDataInTheAssociationPagesModeAndCancelStartsNothing()
        {
            // Call needs a result, so the lambda returns 0.
            _site.Call(() =>
            {
                ExampleSite.Approval["Association_SerializationMode"] = "Binary";
                // The association data is stored in binary form. value="binary" in the form shows
                // it was decoded in the association pages' mode.
                ExampleSite.Association.AssociationData = ConfigurationData.CreateUsingTypedData(new ApprovalSettings { Approver = "binary", Days = 8 }, SerializationMode.Binary).NativeData;
                return 0;
            });
            try
            {
                ExampleResponse form = _site.Get(StartUrl(3));
                Assert.Contains("value=\"binary\"", form.Text);

                ExampleResponse cancelled = _site.PostBack(StartUrl(3), form, "Cancel");
                // Without a Source parameter, Cancel returns to the list's default view.
                Assert.Equal("/Lists/Documents/AllItems.aspx", cancelled.Header("Location"));
                Assert.Equal(0, _site.Call(() => ExampleSite.Site.WorkflowManager.GetItemWorkflows(ExampleSite.Documents.GetItemById(3)).Count));
            }
            finally
            {
                _site.Call(() =>
                {
                    ExampleSite.Approval["Association_SerializationMode"] = null;
                    // Restores the association data in the default mode with its usual approver
                    // and days.
                    ExampleSite.Association.AssociationData = ConfigurationData.CreateUsingTypedData(new ApprovalSettings { Approver = "manager", Days = 5 }).NativeData;
                    return 0;
                });
            }
        }

        [Fact]
        public void ModificationFormHandsTheTypedDataToTheRunningWorkflow()
        {
            // Addresses the running example workflow and its modification through the query
            // string.
            string url = "/_layouts/WSS3Workflow/ModificationFormHost.aspx?List=" + _site.Call(() => ExampleSite.Documents.ID.ToString()) + "&ID=1&WorkflowInstanceID="
                + _site.Call(() => ExampleSite.Workflow.InstanceId.ToString()) + "&ModificationID=" + ExampleSite.ModificationId;
            ExampleResponse form = _site.Get(url);
            Assert.Contains("Extend the approval", form.Text);
            // The Days field is prefilled with 5 before any change.
            Assert.Contains("value=\"5\"", form.Text);

            Assert.Equal("/Lists/Documents/AllItems.aspx", _site.PostBack(url, form, "Cancel").Header("Location"));
            // Cancel must leave the workflow's modification data unset.
            Assert.Null(_site.Call(() => new SPWorkflow(ExampleSite.Web, ExampleSite.Workflow.InstanceId).ModificationData));

            // The same GET response is posted again, this time with Commit clicked.
            ExampleResponse done = _site.PostBack(url, form, "Commit", "Days", "12");

            Assert.Equal("/Lists/Documents/AllItems.aspx", done.Header("Location"));
            // The stored modification string must read back with Days 12.
            Assert.Equal(12, _site.Call(() => ModificationData.CreateUsingStringData(new SPWorkflow(ExampleSite.Web, ExampleSite.Workflow.InstanceId).ModificationData).GetTypedData<ApprovalSettings>().Days));
        }

        [Fact]
        public void StartAndModificationRefuseNullData()
        {
            // The subclasses expose the protected commit methods so a null argument can be passed
            // straight in.
            Assert.Throws<ArgumentNullException>(() => new StartPage().Commit());
            Assert.Throws<ArgumentNullException>(() => new ModifyPage().Commit());
        }

        private class StartPage : InstantiationFormHost
        {
            public void Commit()
            {
                CommitInstantiation(null);
            }
        }

        private class ModifyPage : ModificationFormHost
        {
            public void Commit()
            {
                CommitModification(null);
            }
        }
    }
}
