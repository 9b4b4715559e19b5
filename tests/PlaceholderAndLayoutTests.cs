/*
 * Checks workflow placeholders and form layout controls in two ways: through pages served by the
 * shared site fixture, and by building controls directly. Site tests change properties on the
 * shared Approval template through Call and restore them in finally blocks, so later tests see the
 * original setup. Direct tests run a placeholder through OnInit on a stub IWorkflowPage and
 * compare the Literal it creates. Layout controls are rendered to strings and compared.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Workflow;
using VALNOLIA.SharePoint.Workflow.Controls;
using VALNOLIA.SharePoint.Workflow.Example;
using Xunit;

namespace VALNOLIA.SharePoint.Workflow.Tests
{
    [Collection("Example site")]
    public class PlaceholderAndLayoutTests
    {
        private readonly ExampleSiteFixture _site;

        public PlaceholderAndLayoutTests(ExampleSiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// Points at task item 1, reading the tasks list ID from inside the host.
        /// </summary>
        private string TaskUrl()
        {
            return "/_layouts/WSS3Workflow/TaskFormHost.aspx?List=" + _site.Call(() => ExampleSite.Tasks.ID.ToString()) + "&ID=1";
        }

        [Fact]
        public void PagePlaceholdersShowTheMetadatasFormAndTextOrRequireContent()
        {
            string page = _site.Get(TaskUrl()).Text;
            Assert.Matches("<h2>\\s*Edit the task\\s*</h2>", page);
            // The task form's Status field must appear inside FormPlaceHolder, which shows that
            // the configured form control was loaded into it.
            Assert.Matches("name=\"[^\"]*FormPlaceHolder[^\"]*\\$Status\"", page);

            // Clearing the form URL leaves FormPlaceHolder with nothing to show, so the page must
            // report that it needs content.
            _site.Call(() => ExampleSite.Approval["Task_FormUrl"] = null);
            try
            {
                // Apostrophes are turned into &#39; so the check passes whether or not the page
                // encoded them.
                Assert.Contains("The control with ID &#39;FormPlaceHolder&#39; requires content.", _site.Get(TaskUrl()).Text.Replace("'", "&#39;"));
            }
            finally
            {
                _site.Call(() => ExampleSite.Approval["Task_FormUrl"] = "~/_controltemplates/TaskForm.ascx");
            }

            // Soap is not a SerializationMode name, so the page must show the lookup error.
            _site.Call(() => ExampleSite.Approval["Task_SerializationMode"] = "Soap");
            try
            {
                Assert.Contains("SerializationMode Soap not defined", _site.Get(TaskUrl()).Text);
            }
            finally
            {
                _site.Call(() => ExampleSite.Approval["Task_SerializationMode"] = null);
            }
        }

        [Fact]
        public void PlaceholderPrefersItsTypesKeyUrlThenTextThenDefaultContent()
        {
            SPWorkflowTemplate template = new SPWorkflowTemplate(Guid.NewGuid(), "Approval");
            template["Task_HeaderText"] = "any task";
            // With only the general key, its text is used.
            Assert.Equal("any task", Content(template, WorkflowControlPlaceHolderType.Control | WorkflowControlPlaceHolderType.Text));
            template["Task_2_HeaderText"] = "task type 2";
            // Content sets PlaceHolderType "2", so the key carrying that type outranks the general
            // one.
            Assert.Equal("task type 2", Content(template, WorkflowControlPlaceHolderType.Control | WorkflowControlPlaceHolderType.Text));
            template["Task_HeaderUrl"] = "~/missing.ascx";
            // Text is the only allowed content here, so the URL key is ignored and the type-2 text
            // still wins.
            Assert.Equal("task type 2", Content(template, WorkflowControlPlaceHolderType.Text));
            // A template with no matching keys falls back to DefaultContent, which writes
            // "default".
            Assert.Equal("default", Content(new SPWorkflowTemplate(Guid.NewGuid(), "Empty"), WorkflowControlPlaceHolderType.Text));

            Probe outside = new Probe { Page = new Page() };
            // A plain Page does not implement IWorkflowPage, so OnInit throws.
            Assert.Equal("This control must be placed on a page implementing IWorkflowPage.", Assert.Throws<WorkflowException>(() => outside.Init()).Message);
        }

        [Fact]
        public void FormLayoutControlsRenderAsSharePointForms()
        {
            string url = "/_layouts/WSS3Workflow/AssociationFormHost.aspx?List=" + _site.Call(() => ExampleSite.Documents.ID.ToString());
            // The definition and a name are posted to reach the association form itself.
            string page = _site.Post(url, new[] { Field("WorkflowDefinition", ExampleSite.TemplateId.ToString()), Field("WorkflowName", "Layout") }).Text;

            // The layout must produce SharePoint's property-sheet table, section headers, example
            // text, spacer images and button spacing.
            Assert.Contains("<table class=\"ms-propertysheet\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\" style=\"width:100%;", page);
            Assert.Matches("<h3 class=\"ms-standardheader\">\\s*Approver\\s*</h3>", page);
            Assert.Contains("For example: manager", page);
            Assert.Contains("<img width=\"11\" height=\"1\" alt=\"\" src=\"/_layouts/images/blank.gif\" />", page);
            Assert.Contains("<img width=\"3\" height=\"1\" alt=\"\" src=\"/_layouts/images/blank.gif\" />", page);
            Assert.Contains("<span id=\"idSpace\" class=\"ms-SpaceBetButtons\"></span>", page);
            // By default, Cancel sends the browser to the site root.
            Assert.Matches("type=\"button\"[^>]*value=\"Cancel\"[^>]*onclick=\"window.location=&#39;http://127.0.0.1/&#39;\"", page.Replace("'", "&#39;"));
            // With CloseOnCancel=1, Cancel closes the window instead.
            Assert.Contains("onclick=\"window.close()\"", _site.Post(url + "&CloseOnCancel=1", new[] { Field("WorkflowDefinition", ExampleSite.TemplateId.ToString()), Field("WorkflowName", "Layout") }).Text);

            // InputForm refuses a Literal as a child control.
            Assert.Throws<ArgumentException>(() => new InputForm().Controls.Add(new Literal()));
            ButtonSection buttons = new ButtonSection();
            Assert.True(buttons.ShowSectionLine);
            buttons.TopButtons = true;
            // Once the buttons are on top, the section line is off.
            Assert.False(buttons.ShowSectionLine);
            Assert.Equal(40, buttons.BottomSpacing);

            ButtonSection recreated = new ButtonSection { Page = new Page(), ShowStandardCancelButton = false, ButtonTemplate = new DefaultTemplate() };
            ((ICompositeControlDesignerAccessor)recreated).RecreateChildControls();
            string rendered = Render(recreated);
            ((ICompositeControlDesignerAccessor)recreated).RecreateChildControls();
            Assert.Contains("default", rendered);
            Assert.Equal(rendered, Render(recreated));
        }

        private static string Render(Control control)
        {
            System.IO.StringWriter text = new System.IO.StringWriter();
            control.RenderControl(new HtmlTextWriter(text));
            return text.ToString();
        }

        private static System.Collections.Generic.KeyValuePair<string, string> Field(string name, string value)
        {
            return new System.Collections.Generic.KeyValuePair<string, string>(name, value);
        }

        /// <summary>
        /// Runs a Header placeholder of type "2" on a stub page for the given template. It returns
        /// the text of the first child, which both the text path and DefaultTemplate are expected
        /// to make a Literal.
        /// </summary>
        private static string Content(SPWorkflowTemplate template, WorkflowControlPlaceHolderType allowed)
        {
            Probe probe = new Probe { Location = "Header", PlaceHolderType = "2", AllowedContent = allowed, DefaultContent = new DefaultTemplate() };
            probe.Page = new WorkflowPage(template);
            probe.Init();
            return ((Literal)probe.Controls[0]).Text;
        }

        /// <summary>
        /// Makes the protected OnInit callable from the tests.
        /// </summary>
        private class Probe : WorkflowControlPlaceHolder
        {
            public void Init()
            {
                OnInit(EventArgs.Empty);
            }
        }

        private class DefaultTemplate : ITemplate
        {
            public void InstantiateIn(Control container)
            {
                container.Controls.Add(new Literal { Text = "default" });
            }
        }

        /// <summary>
        /// Reports task metadata, no association and an initial load, so a placeholder can read the
        /// template under test.
        /// </summary>
        private class WorkflowPage : Page, IWorkflowPage
        {
            public WorkflowPage(SPWorkflowTemplate template)
            {
                WorkflowTemplate = template;
            }

            public WorkflowMetaData WorkflowMetaData
            {
                get { return new TaskMetaData("Approval", DateTime.Today); }
            }

            public SPWorkflowTemplate WorkflowTemplate { get; private set; }

            public SPWorkflowAssociation WorkflowAssociation
            {
                get { return null; }
            }

            public bool IsInitialLoad
            {
                get { return true; }
            }

            public MasterPageMode MasterPageMode { get; set; }
        }
    }
}
