/*
 * Lets a page designer edit an InputFormSection visually, showing its title, description and
 * content templates as editable regions of a preview copy, styled like SharePoint, with smart-tag
 * actions for the two optional templates. The overload that takes a region collection adds regions
 * in the order content, title, description. The overload without arguments then tags the matching
 * containers of the preview with ids 0, 1, 2 in that same order, so the two must change together.
 * After any template edit or conversion, ViewControlCreated is reset, which makes the next render
 * rebuild the preview from the component.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace VALNOLIA.SharePoint.Workflow.Controls.Design
{
    /// <summary>
    /// With preview support on, ViewControl is a separate copy of the control, so clearing or
    /// restyling its children for display never alters the component being edited.
    /// </summary>
    [SupportsPreviewControl(true)]
    public class InputFormSectionDesigner : ControlDesigner
    {
        /// <summary>
        /// The real component. The cast cannot fail after Initialize, which rejects every other
        /// type.
        /// </summary>
        protected InputFormSection Section
        {
            get { return (InputFormSection)Component; }
        }

        /// <summary>
        /// The preview copy that GetDesignTimeHtml rebuilds, tags with region ids and restyles
        /// before rendering.
        /// </summary>
        protected InputFormSection ViewSection
        {
            get { return (InputFormSection)ViewControl; }
        }

        protected override bool UsePreviewControl
        {
            get { return true; }
        }

        /// <summary>
        /// Each read builds fresh groups and appends them to the base collection. The last argument
        /// of each TemplateDefinition names a property of the component, so it must match
        /// InputFormSection's template property exactly.
        /// </summary>
        public override TemplateGroupCollection TemplateGroups
        {
            get
            {
                TemplateGroupCollection groups = base.TemplateGroups;

                TemplateGroup headings = new TemplateGroup("Headings");
                headings.AddTemplateDefinition(new TemplateDefinition(this, "TitleTemplate", Component, "TitleTemplate"));
                headings.AddTemplateDefinition(new TemplateDefinition(this, "DescriptionTemplate", Component, "DescriptionTemplate"));
                groups.Add(headings);

                TemplateGroup content = new TemplateGroup("Content");
                content.AddTemplateDefinition(new TemplateDefinition(this, "ContentTemplate", Component, "ContentTemplate"));
                groups.Add(content);

                return groups;
            }
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionLists = base.ActionLists;

                // Keeps any base actions and appends the section-specific list after them.
                actionLists.Add(new InputFormSectionActionList(this));

                return actionLists;
            }
        }

        public override void Initialize(IComponent component)
        {
            // Precondition: every cast of Component and ViewControl elsewhere in this designer
            // relies on this check.
            if (!(component is InputFormSection))
                throw new ArgumentException();

            base.Initialize(component);

            // Without this flag the TemplateGroups above would not be offered for template
            // editing.
            SetViewFlags(ViewFlags.TemplateEditing, true);
        }

        /// <summary>
        /// A region's index in this collection becomes its id. Example: with only a description
        /// template set, content is 0 and description is 1, which the other overload must
        /// reproduce.
        /// </summary>
        public override string GetDesignTimeHtml(DesignerRegionCollection regions)
        {
            //Add the content template region first since we use to calculate the height of the control.
            regions.Add(CreateTemplateRegion("ContentTemplate"));

            //Sometimes the other templates can take more space then the content template. If we
            //add one of them first, and it has more content then the ContentTemplate, we may not
            //display all the content. 
            if (Section.TitleTemplate != null)
            {
                regions.Add(CreateTemplateRegion("TitleTemplate"));
            }

            if (Section.DescriptionTemplate != null)
            {
                regions.Add(CreateTemplateRegion("DescriptionTemplate"));
            }

            return GetDesignTimeHtml();
        }

        /// <summary>
        /// Emptying the container before tagging it means its contents come from the editable
        /// region rather than from controls rendered into the preview.
        /// </summary>
        private void AddRegionAttribute(WebControl control, int regionID)
        {
            control.Controls.Clear();
            control.Attributes.Add(DesignerRegion.DesignerRegionAttributeName, regionID.ToString());
        }

        public override string GetDesignTimeHtml()
        {
            // Make sure that the design-time control is synchronized with the server state by recreating the child controls.
            ((ICompositeControlDesignerAccessor)ViewSection).RecreateChildControls();

            // Queries the design-mode state.
            IDictionary designModeState = ((IControlDesignerAccessor)ViewSection).GetDesignModeState();

            // Counts in step with the region order above, so a missing title shifts the
            // description's id down to 1.
            int regionID = 0;
            // The design-mode state is expected to hold each container under these keys as a
            // WebControl. A missing key or a different type fails here.
            AddRegionAttribute((WebControl)designModeState["ContentTemplateContainer"], regionID++);

            if (Section.TitleTemplate != null)
            {
                AddRegionAttribute((WebControl)designModeState["TitleTemplateContainer"], regionID++);
            }
            if (Section.DescriptionTemplate != null)
            {
                AddRegionAttribute((WebControl)designModeState["DescriptionTemplateContainer"], regionID++);
            }                

            // Runs after the containers are emptied, so only the section's own frame is styled
            // before the base class renders the preview.
            SPDesignTimeStyleManager.ApplySharePointStyleRecursive(ViewSection);

            return base.GetDesignTimeHtml();
        }


        /// <summary>
        /// Region content is read as text through the designer host, which is fetched from the
        /// design surface's services on each call.
        /// </summary>
        public override string GetEditableDesignerRegionContent(EditableDesignerRegion region)
        {
            var designerHost = (IDesignerHost)GetService(typeof(IDesignerHost));

            return DesignerRegionHelper.GetTemplatedEditableDesignerRegionContent(designerHost, (TemplatedEditableDesignerRegion)region);
        }

        public override void SetEditableDesignerRegionContent(EditableDesignerRegion region, string content)
        {
            var designerHost = (IDesignerHost)GetService(typeof(IDesignerHost));

            DesignerRegionHelper.SetTemplatedEditableDesignerRegionContent(designerHost, (TemplatedEditableDesignerRegion)region, content);
            
            // Marks the preview as stale so the next render recreates it with the new template
            // text.
            ViewControlCreated = false;
        }
        


        #region ActionList Handlers

        /// <summary>
        /// Called from the smart tag when no title template exists. The helper receives the host,
        /// the property name and the design-mode key of the title container, and the preview is
        /// then invalidated.
        /// </summary>
        internal void ConvertToTitleTemplate()
        {
            var designerHost = (IDesignerHost)GetService(typeof(IDesignerHost));
            
            DesignerRegionHelper.ConvertToTemplate(designerHost, "TitleTemplate", Section, "TitleTemplateContainer");

            ViewControlCreated = false;
        }

        internal void ResetTitleTemplate()
        {
            DesignerRegionHelper.ResetTemplate("TitleTemplate", Section);
        }

        internal void ConvertToDescriptionTemplate()
        {
            var designerHost = (IDesignerHost)GetService(typeof(IDesignerHost));
            
            DesignerRegionHelper.ConvertToTemplate(designerHost, "DescriptionTemplate", Section, "DescriptionTemplateContainer");

            ViewControlCreated = false;
        }

        internal void ResetDescriptionTemplate()
        {
            DesignerRegionHelper.ResetTemplate("DescriptionTemplate", Section);
        }

        #endregion ActionList Handlers

        /// <summary>
        /// The same name serves as the region name and as the template property on the section. A
        /// single-instance template lets the region be edited in place.
        /// </summary>
        private DesignerRegion CreateTemplateRegion(string regionName)
        {
            TemplateDefinition templateDefinition = new TemplateDefinition(this, regionName, Section, regionName);
            return new TemplatedEditableDesignerRegion(templateDefinition)
            {
                IsSingleInstanceTemplate = true,
            };
        }

        #region InputFormSectionActionList : DesignerActionList

        /// <summary>
        /// The smart-tag panel. Each item names a public method of this class by string, and the
        /// framework invokes it by that name, so renaming a method silently drops its action.
        /// </summary>
        private class InputFormSectionActionList : DesignerActionList
        {
            private InputFormSectionDesigner _designer;
            
            public InputFormSectionActionList(InputFormSectionDesigner designer) : base(designer.Component)
            {
                _designer = designer;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                DesignerActionItemCollection actions = new DesignerActionItemCollection();

                // Convert and reset choices are offered only outside template-editing mode, and
                // each template gets exactly one of the two depending on whether it is set.
                if (!_designer.InTemplateMode)
                {
                    if (_designer.Section.TitleTemplate == null)
                    {
                        // The final true also lists the item as a designer verb on the control's
                        // context menu.
                        actions.Add(new DesignerActionMethodItem(this, "ConvertToTitleTemplate", "Convert to title template", true));
                    }
                    else
                    {
                        actions.Add(new DesignerActionMethodItem(this, "ResetTitleTemplate", "Reset title template", true));
                    }
                    if (_designer.Section.DescriptionTemplate == null)
                    {
                        actions.Add(new DesignerActionMethodItem(this, "ConvertToDescriptionTemplate", "Convert to description template", true));
                    }
                    else
                    {
                        actions.Add(new DesignerActionMethodItem(this, "ResetDescriptionTemplate", "Reset description template", true));
                    }
                }

                // Always present, even in template mode, and not listed as a verb because the flag
                // is omitted.
                actions.Add(new DesignerActionMethodItem(this, "GetHtml", "Get Html"));

                return actions;
            }

            public void GetHtml()
            {
                HtmlPreviewer.ShowForDesigner(_designer);
            }

            /// <summary>
            /// These forwarders exist because the action items resolve their method names against
            /// this list, not against the designer.
            /// </summary>
            public void ConvertToTitleTemplate()
            {
                _designer.ConvertToTitleTemplate();
            }

            public void ResetTitleTemplate()
            {
                _designer.ResetTitleTemplate();
            }

            public void ConvertToDescriptionTemplate()
            {
                _designer.ConvertToDescriptionTemplate();
            }

            public void ResetDescriptionTemplate()
            {
                _designer.ResetDescriptionTemplate();
            }
        }
        #endregion InputFormSectionActionList : DesignerActionList
    }
}
