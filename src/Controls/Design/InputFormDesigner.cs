/*
 * Provides design-time support for InputForm: it shows the preview control as one editable region,
 * optionally wrapped in a captioned table, and moves the region's markup to and from the form's
 * FormSection children. GetDesignTimeHtml(regions) registers the region and then builds the HTML.
 * The designer host asks GetEditableDesignerRegionContent for the current children as markup and
 * passes edited markup back to SetEditableDesignerRegionContent, which rebuilds the children and
 * marks the preview control for recreation. A smart-tag action list exposes the ShowContainerTable
 * toggle and an HTML preview command.
 */
using System.ComponentModel.Design;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.Design;
using VALNOLIA.SharePoint.Workflow.Controls;

namespace VALNOLIA.SharePoint.Workflow.Controls.Design
{
    [System.Web.UI.Design.SupportsPreviewControl(true)]
    public class InputFormDesigner : ControlDesigner
    {
        /// <summary>
        /// Defaults to true, so the captioned container table is shown until the user turns it off
        /// through the action list.
        /// </summary>
        private bool _showContainerTable = true;

        public bool ShowContainerTable
        {
            get { return _showContainerTable; }
            set
            {
                _showContainerTable = value;
                // Redraws at once so that toggling the option from the smart tag updates the
                // design surface.
                UpdateDesignTimeHtml();
            }
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // Appends this designer's own list to whatever the base designer supplies instead
                // of replacing it.
                DesignerActionListCollection actionLists = base.ActionLists;
                actionLists.Add(new InputFormDesignerActionList(this));
                return actionLists;
            }
        }

        protected InputForm Form
        {
            get { return (InputForm) Component; }
        }

        protected override bool UsePreviewControl
        {
            get { return true; }
        }

        public override string GetDesignTimeHtml(DesignerRegionCollection regions)
        {
            // The region is added as the first entry of the collection, which is what the
            // designer-region attribute value "0" set in GetDesignTimeHtml() refers to.
            EditableDesignerRegion region = new EditableDesignerRegion(this, "ContentRegion");
            region.EnsureSize = true;
            regions.Add(region);
            return GetDesignTimeHtml();
        }

        public override string GetDesignTimeHtml()
        {
            // Works on the preview control rather than on Component, because UsePreviewControl
            // returns true.
            var form = (InputForm) ViewControl;

            //Remove inner controls, any controls added will be shown when the designer is entering "render mode" (on the second call to GetDesignTimeHtml())
            form.Controls.Clear();

            //Apply base style on ViewControl
            SPDesignTimeStyleManager.ApplySharePointStyle(form);

            //Add attribute so designer view control know how to render this control.
            //For more details about the attribute see the docs for DesignerRegion;
            form.Attributes.Add(DesignerRegion.DesignerRegionAttributeName, "0");
            if (ShowContainerTable)
            {
                // Placeholder {0} receives the system control colour as an HTML colour string and
                // {1} receives the markup rendered by the base designer.
                string template = @"
                <table cellspacing=""0"" cellpadding=""0"">
                    <tr>
                        <td nowrap valign=""top"" align=""middle"" style=""font-family:tahoma;color:button-text;background-color:{0}"">
                            InputForm
                        </td>
                    </tr>
                    <tr>
                        <td nowrap style=""vertical-align:top;"">
                            {1}
                        </td>
                    </tr>
                </table>";

                return string.Format(template, ColorTranslator.ToHtml(SystemColors.Control), base.GetDesignTimeHtml());
            }
            return base.GetDesignTimeHtml();
        }

        public override string GetEditableDesignerRegionContent(EditableDesignerRegion region)
        {
            IDesignerHost designerHost = (IDesignerHost) GetService(typeof (IDesignerHost));
            InputForm form = Form;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (Control c in form.Controls)
            {
                // Each child is persisted back to markup through the designer host, so its
                // declarative attributes and inner content are written out.
                sb.Append(ControlPersister.PersistControl(c, designerHost));
            }
            return sb.ToString();
        }

        public override void SetEditableDesignerRegionContent(EditableDesignerRegion region, string content)
        {
            IDesignerHost designerHost = (IDesignerHost) GetService(typeof (IDesignerHost));
            InputForm form = Form;
            // Clears the existing children first so the region content replaces them completely;
            // null or empty content leaves the form with no sections.
            form.Controls.Clear();
            if (!string.IsNullOrEmpty(content))
            {
                foreach (Control c in ControlParser.ParseControls(designerHost, content))
                {
                    // Parsed controls that are not FormSection are dropped here, because
                    // InputForm's control collection throws ArgumentException for any other type.
                    FormSection section = c as FormSection;
                    if (section != null)
                    {
                        form.Controls.Add(section);
                    }
                }
            }

            // Resetting this flag makes the designer rebuild the preview control so that it
            // reflects the new children.
            ViewControlCreated = false;
        }

        private class InputFormDesignerActionList : DesignerActionList
        {
            private InputFormDesigner _designer;

            /// <summary>
            /// The property name must match the "ShowContainerTable" string in
            /// GetSortedActionItems, because the action item finds the property by that name.
            /// </summary>
            public bool ShowContainerTable
            {
                get { return _designer.ShowContainerTable; }
                set { _designer.ShowContainerTable = value; }
            }

            public InputFormDesignerActionList(InputFormDesigner designer) : base(designer.Component)
            {
                _designer = designer;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                return new DesignerActionItemCollection
                    {
                        new DesignerActionPropertyItem("ShowContainerTable", "Show Design-Time Container"),
                        new DesignerActionMethodItem(this, "GetHtml", "Get Html")
                    };
            }

            /// <summary>
            /// Called by name through the "GetHtml" method item; passes the whole designer to the
            /// previewer.
            /// </summary>
            public void GetHtml()
            {
                HtmlPreviewer.ShowForDesigner(_designer);
            }
        }
    }
}
