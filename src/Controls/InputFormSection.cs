/*
 * Renders a SharePoint-style input form section as two table rows: a one-pixel separator row, and
 * a row with a title and description column on the left and a content column on the right. Title,
 * description and content each come from a template. Without TitleTemplate or DescriptionTemplate,
 * default templates show the Title and Description strings. The instantiated template containers
 * are cached in fields and reused whenever the child tree is rebuilt, until a new template is
 * assigned. The Padding flag shows or hides spacer rows and a spacer cell, and the containers are
 * handed to the designer through the design-mode state.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Microsoft.SharePoint.Utilities;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WebControls;
using System.Collections.Generic;
using VALNOLIA.SharePoint.Workflow.Controls.Design;
using System.Web.UI.Design;
using Microsoft.SharePoint;

namespace VALNOLIA.SharePoint.Workflow.Controls
{
    [Designer(typeof(InputFormSectionDesigner))]
    [ToolboxData("<{0}:InputFormSection runat=\"server\"></{0}:InputFormSection>")]
    public class InputFormSection : FormSection
    {
        /// <summary>
        /// Templates as assigned from markup or code. When one is null, the default title or
        /// description is used, or the content area is left empty.
        /// </summary>
        private ITemplate _titleTemplate;
        private ITemplate _descriptionTemplate;
        private ITemplate _contentTemplate;

        /// <summary>
        /// Containers holding the instantiated templates. They outlive CreateChildControls, so a
        /// rebuild reinserts the same controls, and each is nulled when its template changes.
        /// </summary>
        private WebControl _titleTemplateContainer;
        private TableCell _descriptionTemplateContainer;
        private ContentContainer _contentTemplateContainer;

        /// <summary>
        /// Spacer rows and cell whose visibility follows Padding. They are set while the tables are
        /// built and read by ApplyPaddingProperties.
        /// </summary>
        private TableRow _contentTablePaddingRow;
        private TableRow _titleTablePaddingRow;
        private TableCell _contentTableTopPaddingCell;

        #region "Public Properties"

        [Category("Appearance"), Description("The title of the section."), DefaultValue("")]
        public string Title
        {
            // An unset value reads as an empty string rather than null.
            get { return (string)ViewState["Title"] ?? string.Empty; }
            set { ViewState["Title"] = value; }
        }

        [Category("Appearance"), Description("A descriptive text detailing the section's purpose."), DefaultValue("")]
        public string Description
        {
            get { return (string)ViewState["Description"] ?? string.Empty; }
            set { ViewState["Description"] = value; }
        }

        public bool Padding
        {
            // Defaults to true when nothing has been stored in view state.
            get { return (bool?)ViewState["Padding"] ?? true; }
            set
            {
                // Only a real change is stored. When children already exist the spacers are
                // updated at once; otherwise CreateContentTable applies the value when it builds
                // them.
                if (value != Padding)
                {
                    ViewState["Padding"] = value;
                    if (ChildControlsCreated)
                        ApplyPaddingProperties();
                }
            }
        }

        [DefaultValue(null), TemplateContainer(typeof(InputFormSection)), PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single)]
        [Browsable(false)]
        public ITemplate TitleTemplate
        {
            get { return _titleTemplate; }
            set
            {
                // Dropping the cached container and clearing ChildControlsCreated makes the next
                // EnsureChildControls rebuild the tree and instantiate the new template.
                _titleTemplate = value;
                _titleTemplateContainer = null;
                ChildControlsCreated = false;
            }
        }

        [DefaultValue(null), TemplateContainer(typeof(InputFormSection)), PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single)]
        [Browsable(false)]
        public ITemplate DescriptionTemplate
        {
            get { return _descriptionTemplate; }
            set
            {
                _descriptionTemplate = value;
                _descriptionTemplateContainer = null;
                ChildControlsCreated = false;
            }
        }

        [DefaultValue(null), TemplateContainer(typeof(InputFormSection)), PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single)]
        [Browsable(false)]
        public ITemplate ContentTemplate
        {
            get { return _contentTemplate; }
            set
            {
                // As with the other templates, the new content is instantiated on the next
                // rebuild.
                _contentTemplate = value;
                _contentTemplateContainer = null;
                ChildControlsCreated = false;
            }
        }

        public override ControlCollection Controls
        {
            get
            {
                // Building children first means every caller sees the built rows rather than an
                // empty collection.
                EnsureChildControls();
                return base.Controls;
            }
        }

        #endregion

        protected override void OnInit(EventArgs e)
        {
            // Children are built during Init, so the template controls are in the tree before
            // later page stages run.
            EnsureChildControls();
            base.OnInit(e);
        }

        protected override void CreateChildControls()
        {
            // Clearing first lets a rebuild after a template change replace the old rows. The
            // cached containers are moved into the new rows rather than recreated.
            Controls.Clear();

            Controls.Add(CreateOuterTableTopRow());
            Controls.Add(CreateOuterTableBottomRow());

            ChildControlsCreated = true;
            // View state saved for the earlier child tree is discarded, since the rows are
            // recreated and would not match it.
            ClearChildViewState();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Only the children are written, so the section emits its two rows with no wrapping
            // tag of its own.
            RenderChildren(writer);
        }

        protected override IDictionary GetDesignModeState()
        {
            var state = base.GetDesignModeState();
            // The designer passes these keys as the container ID to read each container's current
            // controls. A value is null until the matching row has been built.
            state["TitleTemplateContainer"] = _titleTemplateContainer;
            state["DescriptionTemplateContainer"] = _descriptionTemplateContainer;
            state["ContentTemplateContainer"] = _contentTemplateContainer;

            return state;
        }

        #region "Table Creation"

        private TableRow CreateOuterTableTopRow()
        {
            TableRow row = new TableRow();
            // Row IDs derive from ClientID. For a ClientID of "Main_Sec", the top row becomes
            // "Main_Sec_tablerow1" and the bottom row "Main_Sec".
            row.ID = SPHttpUtility.NoEncode(ClientID) + "_tablerow1";

            TableCell cell = new TableCell();
            row.Cells.Add(cell);

            cell.CssClass = "ms-sectionline";
            cell.ColumnSpan = 2;
            cell.Height = new Unit(1);
            // A 1×1 spacer gives the separator cell content at its one-pixel height.
            cell.Controls.Add(new Spacer(1, 1));

            return row;
        }

        private TableRow CreateOuterTableBottomRow()
        {
            TableRow row = new TableRow();

            TableCell firstColumnCell = new TableCell();
            TableCell secondColumnCell = new TableCell();
            row.Cells.AddRange(new TableCell[] { firstColumnCell, secondColumnCell });
            firstColumnCell.Controls.Add(CreateTitleTable());
            secondColumnCell.Controls.Add(CreateContentTable());

            row.ID = SPHttpUtility.NoEncode(ClientID);
            firstColumnCell.CssClass = "ms-descriptiontext";
            firstColumnCell.VerticalAlign = VerticalAlign.Top;
            secondColumnCell.CssClass = "ms-authoringcontrols ms-inputformcontrols";
            secondColumnCell.VerticalAlign = VerticalAlign.Top;
            secondColumnCell.HorizontalAlign = HorizontalAlign.Left;

            return row;
        }

        private Control CreateTitleTable()
        {
            Table table = new Table();
            table.Rows.Add(CreateTitleRow());
            table.Rows.Add(CreateDescriptionRow());
            // Kept in a field so that Padding can hide this 150×19 spacer row.
            _titleTablePaddingRow = CreateSpacerRow(150, 19);
            table.Rows.Add(_titleTablePaddingRow);
            table.CellPadding = 1;
            table.CellSpacing = 0;
            table.Width = Unit.Percentage(100);
            return table;
        }

        /// <summary>
        /// Builds a one-cell row holding a spacer of the given pixel size.
        /// </summary>
        private static TableRow CreateSpacerRow(int width, int height)
        {
            TableRow row = new TableRow();
            TableCell cell = new TableCell();
            Spacer spacer = new Spacer(width, height);
            cell.Controls.Add(spacer);
            row.Controls.Add(cell);
            return row;
        }

        private TableRow CreateTitleRow()
        {
            TableRow row = new TableRow();
            TableCell cell = new TableCell();

            // An existing container is reused, so a rebuild does not instantiate the template a
            // second time; only the surrounding row and cell are new.
            if (_titleTemplateContainer == null)
            {
                _titleTemplateContainer = new WebControl(HtmlTextWriterTag.H3);
                // Without a TitleTemplate, the default template writes the Title text.
                ITemplate template = _titleTemplate ?? new DefaultTitleTemplate(this);
                template.InstantiateIn(_titleTemplateContainer);
                _titleTemplateContainer.CssClass = "ms-standardheader";
            }

            row.Cells.Add(cell);
            cell.Controls.Add(_titleTemplateContainer);
            cell.CssClass = "ms-sectionheader";
            cell.Style[HtmlTextWriterStyle.PaddingTop] = "4px";
            cell.Height = new Unit(22);
            cell.VerticalAlign = VerticalAlign.Top;

            return row;
        }

        private TableRow CreateDescriptionRow()
        {
            TableRow row = new TableRow();

            // Here the description container is the table cell itself, so the template's controls
            // sit directly in the row. It is cached like the title container.
            if (_descriptionTemplateContainer == null)
            {
                _descriptionTemplateContainer = new TableCell();
                ITemplate template = _descriptionTemplate ?? new DefaultDescriptionTemplate(this);
                template.InstantiateIn(_descriptionTemplateContainer);
                _descriptionTemplateContainer.CssClass = "ms-descriptiontext ms-inputformdescription";
            }

            TableCell paddingCell = new TableCell();
            paddingCell.Controls.Add(new Spacer(8, 1));
            row.Cells.AddRange(new TableCell[] { _descriptionTemplateContainer, paddingCell });

            return row;
        }

        private Control CreateContentTable()
        {
            Table table = new Table();
            table.Rows.Add(CreateTopContentTableRow());
            table.Rows.Add(CreateBottomContentTableRow());

            // A three-cell padding row matches the three columns above, with a 150×13 spacer in
            // the middle column. It is hidden when Padding is false.
            _contentTablePaddingRow = new TableRow();
            _contentTablePaddingRow.Cells.Add(new TableCell());
            _contentTablePaddingRow.Cells.Add(new TableCell());
            _contentTablePaddingRow.Cells.Add(new TableCell());
            _contentTablePaddingRow.Cells[1].Controls.Add(new Spacer(150, 13));
            table.Rows.Add(_contentTablePaddingRow);

            table.CellSpacing = 0;
            table.CellPadding = 0;
            table.Width = Unit.Percentage(100);
            // All three padding elements exist at this point. CreateOuterTableBottomRow builds the
            // title table before this content table, and the top content row was just built.
            ApplyPaddingProperties();

            return table;
        }

        private TableRow CreateTopContentTableRow()
        {
            TableRow row = new TableRow();
            TableCell firstColumnCell = new TableCell();
            row.Cells.Add(firstColumnCell);
            // The content table has three columns: a 9-pixel gutter, the content column and a
            // 10-pixel gutter.
            firstColumnCell.Controls.Add(new Spacer(9, 7));
            firstColumnCell.Width = Unit.Pixel(9);

            // Kept in a field so that Padding can hide the 7-pixel top spacer above the content.
            _contentTableTopPaddingCell = new TableCell();
            _contentTableTopPaddingCell.Controls.Add(new Spacer(150, 7));
            row.Cells.Add(_contentTableTopPaddingCell);

            TableCell thirdColumnCell = new TableCell();
            thirdColumnCell.Controls.Add(new Spacer(10, 1));
            thirdColumnCell.Width = Unit.Pixel(10);
            row.Cells.Add(thirdColumnCell);

            return row;
        }

        private TableRow CreateBottomContentTableRow()
        {
            TableRow row = new TableRow();
            TableCell firstColumnCell = new TableCell();
            TableCell secondColumnCell = new TableCell();
            TableCell thirdColumnCell = new TableCell();

            if (_contentTemplateContainer == null)
            {
                _contentTemplateContainer = new ContentContainer();

                // With no ContentTemplate the container stays empty but still renders as a table.
                if (_contentTemplate != null)
                    _contentTemplate.InstantiateIn(_contentTemplateContainer);

                _contentTemplateContainer.CssClass = "ms-authoringcontrols";
                _contentTemplateContainer.Width = Unit.Percentage(100);
                _contentTemplateContainer.CellPadding = 0;
                _contentTemplateContainer.CellSpacing = 0;
            }

            row.Cells.AddRange(new TableCell[] { firstColumnCell, secondColumnCell, thirdColumnCell });
            thirdColumnCell.Controls.Add(new Spacer(10, 1));
            thirdColumnCell.Width = Unit.Pixel(10);
            secondColumnCell.CssClass = "ms-authoringcontrols";
            secondColumnCell.Controls.Add(_contentTemplateContainer);

            return row;
        }

        /// <summary>
        /// Precondition: all three padding fields are set, which holds once both the title and
        /// content tables have been built.
        /// </summary>
        private void ApplyPaddingProperties()
        {
            _contentTablePaddingRow.Visible = Padding;
            _titleTablePaddingRow.Visible = Padding;
            _contentTableTopPaddingCell.Visible = Padding;
        }

        #endregion

        #region Inner types

        /// <summary>
        /// Renders as a table element whose style is a TableStyle, so CellSpacing and CellPadding
        /// are written as table attributes.
        /// </summary>
        private class ContentContainer : WebControl
        {
            protected override HtmlTextWriterTag TagKey
            {
                get { return HtmlTextWriterTag.Table; }
            }

            #region LayoutPropertiesThatMatchTableCell

            [DefaultValue(-1), Category("Appearance")]
            public int CellSpacing
            {
                // Reading before the style exists returns -1, the unset value, without creating
                // the style. Setting goes through ControlStyle, which creates the style via
                // CreateControlStyle.
                get { return !ControlStyleCreated ? -1 : ((TableStyle)ControlStyle).CellSpacing; }
                set { ((TableStyle)ControlStyle).CellSpacing = value; }
            }

            [Category("Appearance"), DefaultValue(-1)]
            public int CellPadding
            {
                get { return !ControlStyleCreated ? -1 : ((TableStyle)ControlStyle).CellPadding; }
                set { ((TableStyle)ControlStyle).CellPadding = value; }
            }

            protected override Style CreateControlStyle()
            {
                // Backing the style with this control's ViewState keeps CellSpacing and
                // CellPadding across postbacks.
                return new TableStyle(ViewState);
            }

            #endregion

            #region ControlCollectionThatValidatesChildren

            /// <summary>
            /// Control collection that accepts only InputFormControl children through Add and
            /// AddAt, and throws ArgumentException for anything else.
            /// </summary>
            private class ContentContainerControlCollection : ControlCollection
            {
                public ContentContainerControlCollection(ContentContainer owner)
                    : base(owner) { }

                public override void Add(Control child)
                {
                    ValidateChild(child);
                    base.Add(child);
                }

                public override void AddAt(int index, Control child)
                {
                    ValidateChild(child);
                    base.AddAt(index, child);
                }

                private static void ValidateChild(Control child)
                {
                    if (!(child is InputFormControl))
                        throw new ArgumentException();
                }
            }

            #endregion
        }

        /// <summary>
        /// Default title: a literal holding the owner's Title, refreshed at the owner's PreRender
        /// so that a Title set after the tree was built is still rendered.
        /// </summary>
        private class DefaultTitleTemplate : ITemplate
        {
            private InputFormSection _owner;
            private LiteralControl _literal;

            public DefaultTitleTemplate(InputFormSection owner)
            {
                _owner = owner;
                _owner.PreRender += Owner_PreRender;
            }

            public void InstantiateIn(Control container)
            {
                string text = _owner.Title;
                // In the designer, an empty title shows the "[Title]" placeholder instead of
                // nothing.
                if (string.IsNullOrEmpty(text) && _owner.DesignMode)
                    text = "[Title]";
                _literal = new LiteralControl(text);
                container.Controls.Add(_literal);
            }

            void Owner_PreRender(object sender, EventArgs e)
            {
                // Relies on InstantiateIn having created the literal. CreateTitleRow instantiates
                // this template right after constructing it, before any PreRender.
                _literal.Text = _owner.Title;
            }
        }

        /// <summary>
        /// Works like the default title template, using Description and the "[Description]"
        /// placeholder.
        /// </summary>
        private class DefaultDescriptionTemplate : ITemplate
        {
            private InputFormSection _owner;
            private LiteralControl _literal;

            public DefaultDescriptionTemplate(InputFormSection owner)
            {
                _owner = owner;
                _owner.PreRender += Owner_PreRender;
            }

            public void InstantiateIn(Control container)
            {
                string text = _owner.Description;
                if (string.IsNullOrEmpty(text) && _owner.DesignMode)
                    text = "[Description]";
                _literal = new LiteralControl(text);
                container.Controls.Add(_literal);
            }

            void Owner_PreRender(object sender, EventArgs e)
            {
                _literal.Text = _owner.Description;
            }
        }

        #endregion
    }
}
