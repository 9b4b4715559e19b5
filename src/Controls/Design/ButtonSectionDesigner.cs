/*
 * Gives the web forms designer support for ButtonSection: a smart-tag list that switches between
 * the default buttons and an editable ButtonTemplate, a template group for template editing, and
 * design-time HTML built from the preview control. Initialize turns on template editing.
 * GetDesignTimeHtml with regions adds an editable region only when the preview has a
 * ButtonTemplate, and the parameterless overload tags the template container as region 0 to pair
 * with it. Converting, resetting or editing the template clears ViewControlCreated so the preview
 * is rebuilt from the changed markup.
 */
using System;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Web.UI;
using System.Collections;
using System.Web.UI.WebControls;
using System.Web.UI.Design.WebControls;
using System.ComponentModel;

namespace VALNOLIA.SharePoint.Workflow.Controls.Design {
    [SupportsPreviewControl(true)]
    public class ButtonSectionDesigner : ControlDesigner {

        /// <summary>
        /// Smart-tag items that forward to the outer designer's private template methods.
        /// </summary>
        private class ButtonSectionDesignerActionList : DesignerActionList {

            private ButtonSectionDesigner _designer;

            public ButtonSectionDesignerActionList(ButtonSectionDesigner designer)
                : base(designer.Component) {
                _designer = designer;
            }

            public override DesignerActionItemCollection GetSortedActionItems() {
                DesignerActionItemCollection items = new DesignerActionItemCollection();
                // While a template is being edited no convert or reset item is offered, and only
                // Get Html remains.
                if (!_designer.InTemplateMode) {
                    if (_designer.ViewSection.ButtonTemplate == null) {
                        items.Add(new DesignerActionMethodItem(this, "ConvertToButtonTemplate", "Convert to button template", true));
                    }
                    else {
                        items.Add(new DesignerActionMethodItem(this, "ResetButtonTemplate", "Reset button template", true));
                    }
                }
                items.Add(new DesignerActionMethodItem(this, "GetHtml", "Get Html"));
                return items;
            }
            public void GetHtml() {
                HtmlPreviewer.ShowForDesigner(_designer);
            }
            public void ConvertToButtonTemplate() {
                _designer.ConvertToButtonTemplate();
            }
            public void ResetButtonTemplate() {
                _designer.ResetButtonTemplate();
            }
        }

        protected override bool UsePreviewControl {
            get {
                return true;
            }
        }

        protected ButtonSection Section {
            get {
                return (ButtonSection)Component;
            }
        }

        /// <summary>
        /// Because UsePreviewControl is true, this is the preview copy used for rendering, while
        /// Section is the component whose persisted markup is changed.
        /// </summary>
        protected ButtonSection ViewSection {
            get {
                return (ButtonSection)ViewControl;
            }
        }

        public override TemplateGroupCollection TemplateGroups {
            get {
                TemplateGroupCollection collection = base.TemplateGroups;

                TemplateGroup group = new TemplateGroup("Buttons");
                group.AddTemplateDefinition(new TemplateDefinition(this, "ButtonTemplate", Component, "ButtonTemplate"));
                collection.Add(group);

                return collection;
            }
        }

        public override DesignerActionListCollection ActionLists {
            get {
                DesignerActionListCollection lists = base.ActionLists;
                lists.Add(new ButtonSectionDesignerActionList(this));
                return lists;
            }
        }

        /// <summary>
        /// Any other component type throws, so the casts in Section and ViewSection cannot fail
        /// later.
        /// </summary>
        public override void Initialize(IComponent component) {
            if (!(component is ButtonSection)) {
                throw new ArgumentException();
            }
            base.Initialize(component);
            SetViewFlags(ViewFlags.TemplateEditing, true);
        }

        public override string GetDesignTimeHtml(DesignerRegionCollection regions) {
            // Without a ButtonTemplate there is no editable region, and the default buttons are
            // only previewed.
            if (ViewSection.ButtonTemplate != null) {
                regions.Add(new TemplatedEditableDesignerRegion(new TemplateDefinition(this, "ButtonTemplate", Component, "ButtonTemplate")));
            }
            return base.GetDesignTimeHtml(regions);
        }

        // Generate base design-time markup
        public override string GetDesignTimeHtml() {
            ButtonSection control = ViewSection;

            ((ICompositeControlDesignerAccessor)control).RecreateChildControls();
            IDictionary state = ((IControlDesignerAccessor)control).GetDesignModeState();

            if (control.ButtonTemplate != null) {
                ButtonSection.RepeatedControls buttonContainer = (ButtonSection.RepeatedControls)state["ButtonTemplateContainer"];
                // The container is emptied and marked as region 0, so its content comes from the
                // editable-region methods instead of the instantiated template.
                buttonContainer.Controls.Clear();
                buttonContainer.Attributes.Add(DesignerRegion.DesignerRegionAttributeName, "0");
                buttonContainer.SeparatorHtml = "<span style=\"width:6px;\"></span>";
            }

            // The cancel button gets fixed text for display in the designer.
            control._defaultCancelButton.Text = "Cancel";

            SPDesignTimeStyleManager.ApplySharePointStyleRecursive(control);
            // These two lines copy ShowSectionLine and SectionLineHeight into the preview, e.g. a
            // height of 2 gives a 2-pixel line row.
            control._sectionLineRow.Visible = control.ShowSectionLine;
            control._sectionLineCell.Height = Unit.Pixel(control.SectionLineHeight);

            return base.GetDesignTimeHtml();
        }

        /// <summary>
        /// Both region methods need the designer host to turn the template to and from its markup
        /// text.
        /// </summary>
        public override string GetEditableDesignerRegionContent(EditableDesignerRegion region) {
            IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
            return DesignerRegionHelper.GetTemplatedEditableDesignerRegionContent(host, (TemplatedEditableDesignerRegion)region);
        }

        public override void SetEditableDesignerRegionContent(EditableDesignerRegion region, string content) {
            IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
            DesignerRegionHelper.SetTemplatedEditableDesignerRegionContent(host, (TemplatedEditableDesignerRegion)region, content);
            // Clearing the flag makes the preview control be created again, so the edited template
            // shows on the next render.
            ViewControlCreated = false;
        }

        private void ConvertToButtonTemplate() {
            IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
            // The existing buttons become a ButtonTemplate on the component, using the container
            // key also read in GetDesignTimeHtml.
            DesignerRegionHelper.ConvertToTemplate(host, "ButtonTemplate", Section, "ButtonTemplateContainer");
            ViewControlCreated = false;
        }

        private void ResetButtonTemplate() {
            // As after conversion, clearing ViewControlCreated rebuilds the preview without the old
            // template.
            DesignerRegionHelper.ResetTemplate("ButtonTemplate", Section);
            ViewControlCreated = false;
        }
    }
}
