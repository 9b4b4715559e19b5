namespace VALNOLIA.SharePoint.Workflow {
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Security.Permissions;

    /// <summary>
    /// Represents a control that hosts a SharePoint task user control.
    /// </summary>
    [ToolboxItem(false)]
    [ParseChildren(true)]
    [PersistChildren(false)]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class WorkflowControlPlaceHolder : PlaceHolder, INamingContainer {

        private Control _formControl;

        /// <summary>
        /// Gets the task form Control for the association, initiation, or task user interface.
        /// </summary>
        public Control Control {
            get { return _formControl; }
        }

        /// <summary>
        /// Gets a System.Boolean value that is true if there is content to be resolved by
        /// factories; otherwise, false. The default is false.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        public bool RequiredContent {
            get {
                // ViewState holds a boxed bool or nothing; casting to bool? keeps an unset value
                // from throwing, so an unassigned property reads as false.
                return (bool?)ViewState["RequiredContent"] ?? false;
            }
            set {
                ViewState["RequiredContent"] = value;
            }
        }

        /// <summary>
        /// Gets and sets a WorkflowControlPlaceHolderType value that specifies wheter Control
        /// or Text are supported as content for factories. The default is Control and Text.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(WorkflowControlPlaceHolderType.Control | WorkflowControlPlaceHolderType.Text)]
        public WorkflowControlPlaceHolderType AllowedContent {
            get {
                // Unset ViewState falls back to Control | Text, matching the DefaultValue
                // attribute so the designer does not persist the default.
                return (WorkflowControlPlaceHolderType?)ViewState["AllowedContent"] ?? WorkflowControlPlaceHolderType.Control | WorkflowControlPlaceHolderType.Text;
            }
            set {
                ViewState["AllowedContent"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the location within the task user control where the placeholder control resides.
        /// For example, "Body" or "Description".
        /// </summary>
        [Browsable(true)]
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets a value identifying the type of placeholder this instance represents.
        /// </summary>
        public string PlaceHolderType { get; set; }

        /// <summary>
        /// Gets or sets a template that enables you to define default markup that is to be
        /// transfered to a Control object as a child. This content is used when no factory
        /// content is available.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue(null)]
        [TemplateContainer(typeof(WorkflowControlPlaceHolder))]
        [Browsable(false)]
        public ITemplate DefaultContent { get; set; }

        /// <summary>
        /// Gets the current IWorkflowPage object.
        /// </summary>
        internal IWorkflowPage WorkflowPage {
            get {
                return (IWorkflowPage)Page;
            }
        }

        /// <summary>
        /// Renders the control for the sole purpose of getting the HTML. The control
        /// is rendered as visible regardless of its current Visible value.
        /// </summary>
        internal string RenderAsHtml() {

            // Both writers are disposed here, but the string is read from the StringWriter after
            // the HtmlTextWriter is closed, which still works because disposing a StringWriter
            // keeps its buffer.
            using (StringWriter tw = new StringWriter(CultureInfo.InvariantCulture)) {

                using (HtmlTextWriter hw = new HtmlTextWriter(tw)) {
                    bool visible = Visible;
                    // Visible is forced on only for the render call and restored afterward, so a
                    // hidden placeholder still yields its markup without changing its state for
                    // the rest of the request.
                    Visible = true;
                    RenderControl(hw);
                    Visible = visible;
                }

                return tw.ToString();
            }
        }

        protected override void OnInit(EventArgs e) {

            // The check is done here rather than through WorkflowPage because that property casts
            // directly and would throw an InvalidCastException instead of this message.
            IWorkflowPage page = Page as IWorkflowPage;

            if (page == null) {
                throw new WorkflowException("This control must be placed on a page implementing IWorkflowPage.");
            }

            OnCreatingControl(EventArgs.Empty);

            // Control content takes priority: a configured Url wins, and Text is consulted only
            // when no form control was created.
            if ((AllowedContent & WorkflowControlPlaceHolderType.Control) == WorkflowControlPlaceHolderType.Control) {
                // The final true argument is passed to the lookup for both Url and Text; Name
                // lookups in the bulk task list pass false.
                string url = WorkflowConfiguration.LookupMetadata(page.WorkflowTemplate, page.WorkflowMetaData.PageType, PlaceHolderType, Location, WorkflowConfiguration.DataTypeUrl, true);
                if (!string.IsNullOrEmpty(url)) {
                    _formControl = CreateFormControl(url);
                }
            }

            if (_formControl == null) {
                if ((AllowedContent & WorkflowControlPlaceHolderType.Text) == WorkflowControlPlaceHolderType.Text) {
                    string text = WorkflowConfiguration.LookupMetadata(page.WorkflowTemplate, page.WorkflowMetaData.PageType, PlaceHolderType, Location, WorkflowConfiguration.DataTypeText, true);
                    if (!string.IsNullOrEmpty(text)) {
                        _formControl = CreateTextControl(text);
                    }
                }
            }

            // RequiredContent is checked only after both Url and Text lookups; DefaultContent does
            // not satisfy it, so a required placeholder throws even when a template is present.
            if (_formControl == null && RequiredContent)
                throw new WorkflowException(string.Format(CultureInfo.CurrentCulture, "The control with ID '{0}' requires content.", this.ID));

            if (_formControl != null) {
                // Content is added during OnInit, before base.OnInit, so the child exists before
                // view state is loaded and child controls keep their posted state.
                Controls.Add(_formControl);
            }
            else {
                // No content was specified, so the DefaultContent is rendered.
                if (DefaultContent != null)
                    DefaultContent.InstantiateIn(this);                
            }

            // CreatedControl fires whether the content came from configuration, DefaultContent or
            // nothing at all.
            OnCreatedControl(EventArgs.Empty);                    

            base.OnInit(e);
        }

        /// <summary>
        /// Occurs before the control is initialized.
        /// </summary>
        public event EventHandler CreatingControl;
        /// <summary>
        /// Raises the CreatingControl event.
        /// </summary>
        /// <param name="e">An System.EventsArgs that contains the event data.</param>
        protected virtual void OnCreatingControl(EventArgs e) {
            if (CreatingControl != null) {
                CreatingControl(this, e);
            }
        }

        public event EventHandler CreatedControl;

        /// <summary>
        /// Raises the CreatedControl event.
        /// </summary>
        /// <param name="e">An System.EventsArgs that contains the event data.</param>
        protected virtual void OnCreatedControl(EventArgs e) {
            if (CreatedControl != null) {
                CreatedControl(this, e);
            }
        }

        /// <summary>
        /// Creates a Control from FormControl.ascx user control and the url specified
        /// representing a task form.
        /// </summary>
        protected virtual Control CreateFormControl(string formUrl) {
            return WorkflowControl.CreateFormControl(Page, formUrl);
        }

        protected virtual Control CreateTextControl(string text) {
            return new Literal { Text = text };
        }
    }
}
