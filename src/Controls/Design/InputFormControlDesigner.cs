/*
 * Gives InputFormControl a design surface that draws in preview mode and lets the label, example
 * and control templates be edited in place. GetDesignTimeHtml(regions) registers one editable
 * region per present template, then the parameterless overload rebuilds the preview's children and
 * tags each matching container with that region's index. Region content is read and written
 * through the designer host, and writing or converting a template clears ViewControlCreated so the
 * preview is rebuilt. A smart-tag list offers convert or reset for each optional template and an
 * HTML preview.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace VALNOLIA.SharePoint.Workflow.Controls.Design
{
    [SupportsPreviewControl(true)]
    public class InputFormControlDesigner : ControlDesigner
    {
        #region Properties

        /// <summary>
        /// Casts the designed component; Initialize rejects anything that is not an
        /// InputFormControl, so this cast holds afterwards.
        /// </summary>
        protected InputFormControl Control => (InputFormControl)Component;

        protected InputFormControl ViewControl => (InputFormControl)base.ViewControl;

        protected override bool UsePreviewControl => true;

        /// <summary>
        /// Each read appends a new InputFormControlActionList to the collection returned by the
        /// base designer.
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                var lists = base.ActionLists;

                lists.Add(new InputFormControlActionList(this));

                return lists;
            }
        }

        /// <summary>
        /// Groups the two optional heading templates apart from the control template; each
        /// definition binds a template property of the designed control by name.
        /// </summary>
        public override TemplateGroupCollection TemplateGroups
        {
            get
            {
                var groups = base.TemplateGroups;

                var headingsGroup = new TemplateGroup("Headings");
                headingsGroup.AddTemplateDefinition(new TemplateDefinition(this, "LabelTemplate", Control,
                    "LabelTemplate"));
                headingsGroup.AddTemplateDefinition(new TemplateDefinition(this, "ExampleTemplate", Control,
                    "ExampleTemplate"));
                groups.Add(headingsGroup);

                var contentGroup = new TemplateGroup("Content");
                contentGroup.AddTemplateDefinition(new TemplateDefinition(this, "ControlTemplate", Control,
                    "ControlTemplate"));
                groups.Add(contentGroup);
                return groups;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Turns on template editing only after the base designer has taken the component.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            if (!(component is InputFormControl))
                throw new ArgumentException();
            
            base.Initialize(component);

            SetViewFlags(ViewFlags.TemplateEditing, true);
        }

        /// <summary>
        /// Region indexes come from the order of addition: ControlTemplate is always 0, and the
        /// optional ones follow. With no label template but an example template, ControlTemplate is
        /// 0 and ExampleTemplate is 1.
        /// </summary>
        public override string GetDesignTimeHtml(DesignerRegionCollection regions)
        {
            regions.Add(CreateTemplateRegion("ControlTemplate"));

            if (Control.LabelTemplate != null)
                regions.Add(CreateTemplateRegion("LabelTemplate"));

            if (Control.ExampleTemplate != null)
                regions.Add(CreateTemplateRegion("ExampleTemplate"));

            return GetDesignTimeHtml();
        }

        /// <summary>
        /// Must assign region ids in exactly the same order and under the same null checks as the
        /// overload above, or a container would point at the wrong editable region.
        /// </summary>
        public override string GetDesignTimeHtml()
        {
            ((ICompositeControlDesignerAccessor)ViewControl).RecreateChildControls();

            // The keyed containers are cast to WebControl; a missing key or another control type
            // makes the lookup or cast fail.
            var designState = ((IControlDesignerAccessor)ViewControl).GetDesignModeState();

            var regionID = 0;

            AddRegionAttribute((WebControl)designState["ControlTemplateContainer"], regionID++);

            if (Control.LabelTemplate != null)
                AddRegionAttribute((WebControl)designState["LabelTemplateContainer"], regionID++);

            if (Control.ExampleTemplate != null)
                AddRegionAttribute((WebControl)designState["ExampleTemplateContainer"], regionID++);

            // Styles the whole preview tree before the base designer renders it to HTML.
            SPDesignTimeStyleManager.ApplySharePointStyleRecursive(ViewControl);
            return base.GetDesignTimeHtml();
        }

        public override string GetEditableDesignerRegionContent(EditableDesignerRegion region)
        {
            var designerHost = (IDesignerHost)GetService(typeof(IDesignerHost));

            return DesignerRegionHelper.GetTemplatedEditableDesignerRegionContent(designerHost,
                (TemplatedEditableDesignerRegion)region);
        }

        /// <summary>
        /// Stores the edited markup into the template, then clears ViewControlCreated so the next
        /// render builds a fresh preview instead of the stale one.
        /// </summary>
        public override void SetEditableDesignerRegionContent(EditableDesignerRegion region, string content)
        {
            var designerHost = (IDesignerHost)GetService(typeof(IDesignerHost));

            DesignerRegionHelper.SetTemplatedEditableDesignerRegionContent(designerHost,
                (TemplatedEditableDesignerRegion)region, content);

            ViewControlCreated = false;
        }

        /// <summary>
        /// Empties the container so only the designer region marker is drawn; the region's content
        /// is supplied separately through GetEditableDesignerRegionContent.
        /// </summary>
        private void AddRegionAttribute(WebControl control, int regionID)
        {
            control.Controls.Clear();
            control.Attributes.Add(DesignerRegion.DesignerRegionAttributeName, regionID.ToString());
        }
        #endregion

        #region Helpers

        private DesignerRegion CreateTemplateRegion(string regionName)
        {
            var templateDefinition = new TemplateDefinition(this, regionName, Control, regionName);
            // Marked single-instance because each template is edited as one block on the surface.
            return new TemplatedEditableDesignerRegion(templateDefinition) { IsSingleInstanceTemplate = true };
        }

        /// <summary>
        /// Converts the existing label container into a LabelTemplate, then forces the preview to
        /// rebuild so the new region appears.
        /// </summary>
        private void ConvertToLabelTemplate()
        {
            var designerHost = (IDesignerHost)GetService(typeof(IDesignerHost));

            DesignerRegionHelper.ConvertToTemplate(designerHost, "LabelTemplate", Control,
                "LabelTemplateContainer");

            ViewControlCreated = false;
        }

        /// <summary>
        /// Unlike the convert methods, this leaves ViewControlCreated unchanged.
        /// </summary>
        private void ResetLabelTemplate()
        {
            DesignerRegionHelper.ResetTemplate("LabelTemplate", Control);
        }

        private void ConvertToExampleTemplate()
        {
            var designerHost = (IDesignerHost)GetService(typeof(IDesignerHost));

            DesignerRegionHelper.ConvertToTemplate(designerHost, "ExampleTemplate", Control,
                "ExampleTemplateContainer");

            ViewControlCreated = false;
        }

        private void ResetExampleTemplate()
        {
            DesignerRegionHelper.ResetTemplate("ExampleTemplate", Control);
        }

        #endregion

        #region InputFormControlActionList

        /// <summary>
        /// DesignerActionMethodItem finds each listed method by name on this list, so the public
        /// wrappers below must keep the names used in GetSortedActionItems.
        /// </summary>
        private class InputFormControlActionList : DesignerActionList
        {
            private readonly InputFormControlDesigner _designer;

            public InputFormControlActionList(InputFormControlDesigner designer)
                : base(designer.Component)
            {
                _designer = designer;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                var actionItems = new DesignerActionItemCollection();

                // Template actions are offered only outside template mode; for each optional
                // template it is convert when the template is null, reset otherwise.
                if (!_designer.InTemplateMode)
                {
                    if (_designer.Control.LabelTemplate == null)
                    {
                        actionItems.Add(new DesignerActionMethodItem(this, "ConvertToLabelTemplate",
                            "Convert to label template", true));
                    }
                    else
                    {
                        actionItems.Add(new DesignerActionMethodItem(this, "ResetLabelTemplate", "Reset label template",
                            true));
                    }

                    if (_designer.Control.ExampleTemplate == null)
                    {
                        actionItems.Add(new DesignerActionMethodItem(this, "ConvertToExampleTemplate",
                            "Convert to example template", true));
                    }
                    else
                    {
                        actionItems.Add(new DesignerActionMethodItem(this, "ResetExampleTemplate",
                            "Reset example template", true));
                    }
                }

                // The HTML preview item is added in every mode and, unlike the others, is not also
                // shown as a designer verb.
                actionItems.Add(new DesignerActionMethodItem(this, "GetHtml", "Get Html"));
                return actionItems;
            }

            public void GetHtml()
            {
                HtmlPreviewer.ShowForDesigner(_designer);
            }
            
            public void ConvertToLabelTemplate()
            {
                _designer.ConvertToLabelTemplate();
            }

            public void ResetLabelTemplate()
            {
                _designer.ResetLabelTemplate();
            }

            public void ConvertToExampleTemplate()
            {
                _designer.ConvertToExampleTemplate();
            }

            public void ResetExampleTemplate()
            {
                _designer.ResetExampleTemplate();
            }
        }
        #endregion
    }
}
