/*
 * A composite control that builds five table rows: a label, a 3-pixel spacer, the input control
 * after an indent cell, an optional example line, and a 6-pixel spacer. The label, control and
 * example cells are filled from their template properties when these are set, and otherwise the
 * label and example cells use default templates that show LabelText or ExampleText. The cells are
 * cached in fields and created only when null, so setting a template clears its cell and
 * ChildControlsCreated to force a rebuild, and GetDesignModeState hands the cells to the designer.
 * Render writes only the rows, so the control relies on an enclosing table element.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VALNOLIA.SharePoint.Workflow.Controls
{
    /// <summary>
    /// Renders a label and an input control.
    /// </summary>
    [ToolboxData("<{0}:InputFormControl runat=\"server\"></{0}:InputFormControl>"), Designer(typeof(Design.InputFormControlDesigner))]
    public class InputFormControl : CompositeControl
    {
        #region Editable Properties

        /// <summary>
        /// The label for the input control.
        /// </summary>
        [DefaultValue(""), Category("Appearance"), Description("The label for the input control.")]
        public string LabelText
        {
            get { return (string)ViewState["LabelText"] ?? string.Empty; }
            set
            {
                // Skips the write when the value is unchanged, so an unchanged assignment adds no
                // view state entry.
                if (value != LabelText)
                    ViewState["LabelText"] = value;
            }
        }

        /// <summary>
        /// A text showing a correct input value.
        /// </summary>
        [DefaultValue(""), Category("Appearance"), Description("A text showing a correct input value.")]
        public string ExampleText
        {
            get { return (string)ViewState["ExampleText"] ?? string.Empty; }
            set
            {
                if (value != ExampleText)
                    ViewState["ExampleText"] = value;
            }
        }

        #endregion

        #region Advanced Properties

        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        [TemplateContainer(typeof(InputFormControl)), TemplateInstance(TemplateInstance.Single)]
        public ITemplate LabelTemplate
        {
            get { return _labelTemplate; }
            set
            {
                _labelTemplate = value;
                // Dropping the cached cell makes the next CreateChildControls instantiate the new
                // template instead of reusing the old cell; the control template and example
                // template setters follow the same pattern.
                _labelTemplateContainer = null;
                ChildControlsCreated = false;
            }
        }

        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        [TemplateContainer(typeof(InputFormControl)), TemplateInstance(TemplateInstance.Single)]
        public ITemplate ExampleTemplate
        {
            get { return _exampleTemplate; }
            set
            {
                _exampleTemplate = value;
                _exampleTemplateContainer = null;
                ChildControlsCreated = false;
            }
        }

        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        [TemplateContainer(typeof(InputFormControl)), TemplateInstance(TemplateInstance.Single)]
        public ITemplate ControlTemplate
        {
            get { return _controlTemplate; }
            set
            {
                _controlTemplate = value;
                _controlTemplateContainer = null;
                ChildControlsCreated = false;
            }
        }
        #endregion

        [DefaultValue(false), Category("Appearance"), Description("Indicates how much to indent the control compared to the label.")]
        public bool SmallIndent
        {
            get
            {
                // An unset value reads as false, which gives the 11-pixel indent.
                return (bool?)ViewState["SmallIndent"] ?? false;
            }
            set
            {
                ViewState["SmallIndent"] = value;

                // If the rows already exist, the indent widths are updated in place; otherwise
                // CreateControlRow applies them when it runs.
                if (ChildControlsCreated)
                {
                    ApplyControlRowProperties();
                }
            }
        }

        protected int IndentSize
        {
            // Pixel width of the indent spacer and its cell in the control row: 3 when SmallIndent
            // is set, otherwise 11.
            get { return SmallIndent ? 3 : 11; }
        }

        protected override void OnInit(EventArgs e)
        {
            // Builds the children during Init, before view state is loaded, so the controls
            // created from templates exist when their state is restored.
            EnsureChildControls();
            base.OnInit(e);
        }

        protected override void CreateChildControls()
        {
            // The order of the Add calls is the visual order of the rows.
            Controls.Clear();
            Controls.Add(CreateLabelRow());
            Controls.Add(CreateSpacerRow(3));
            Controls.Add(CreateControlRow());
            Controls.Add(CreateExampleRow());
            Controls.Add(CreateSpacerRow(6));
            ChildControlsCreated = true;
            ClearChildViewState();
        }

        protected override void OnPreRender(EventArgs e)
        {
            EnsureChildControls();

            // Hides the example row when there is neither a custom template nor example text;
            // evaluated at PreRender so that ExampleText changes made during page events are taken
            // into account.
            _exampleRowContainer.Visible = _exampleTemplate != null || !string.IsNullOrEmpty(ExampleText);

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Skips WebControl's begin and end tags, so no wrapping element is written around the
            // rows.
            RenderChildren(writer);
        }

        protected override System.Collections.IDictionary GetDesignModeState()
        {
            System.Collections.IDictionary designModeState = base.GetDesignModeState();

            //Since all sub-controls is created in CreateChildControls methods, we need add the containers to the design mode state, this will add containers to
            //the Controls collection each time the control is rendered in the designer, otherwise the sub-controls would collide  
            designModeState["LabelTemplateContainer"] = _labelTemplateContainer;
            designModeState["ExampleTemplateContainer"] = _exampleTemplateContainer;
            designModeState["ControlTemplateContainer"] = _controlTemplateContainer;
            return designModeState;
        }

        private TableRow CreateLabelRow()
        {
            //Create label row
            var row = new TableRow();
            // Reuses an existing cell together with its already instantiated content; only a null
            // cell leads to instantiating the template.
            if (_labelTemplateContainer == null)
            {
                _labelTemplateContainer = new TableCell();
                _labelTemplateContainer.ColumnSpan = 2;
                _labelTemplateContainer.CssClass = "ms-authoringcontrols";
                _labelTemplateContainer.Wrap = false;
                // Without a LabelTemplate, a default template bound to this control writes
                // LabelText as a literal.
                ITemplate labelTemplate = _labelTemplate ?? new DefaultLabelTemplate(this);
                labelTemplate.InstantiateIn(_labelTemplateContainer);
            }
            row.Cells.Add(_labelTemplateContainer);
            return row;
        }

        private TableRow CreateSpacerRow(int height)
        {
            var row = new TableRow();
            TableCell cell = new TableCell();
            Spacer spacer = new Spacer(1, height);
            cell.Controls.Add(spacer);
            row.Cells.Add(cell);
            return row;
        }

        private TableRow CreateControlRow()
        {
            var row = new TableRow();
            // The indent cell and its spacer are recreated on every call and kept in fields so
            // that ApplyControlRowProperties can resize them later.
            _controlRowFirstCell = new TableCell();
            _controlRowFirstCellSpacer = new Spacer();

            if (_controlTemplateContainer == null)
            {
                _controlTemplateContainer = new TableCell();
                _controlTemplateContainer.CssClass = "ms-authoringcontrols";
                // At 99% width the input cell takes nearly the whole row beside the narrow indent
                // cell.
                _controlTemplateContainer.Width = Unit.Percentage(99);
                // Without a ControlTemplate the input cell stays empty.
                if (_controlTemplate != null)
                {
                    _controlTemplate.InstantiateIn(_controlTemplateContainer);
                }
            }
            _controlRowFirstCell.Controls.Add(_controlRowFirstCellSpacer);
            row.Cells.AddRange(new[] { _controlRowFirstCell, _controlTemplateContainer });

            ApplyControlRowProperties();

            return row;
        }

        private PlaceHolder CreateExampleRow()
        {
            // Wrapping the example row in a PlaceHolder lets OnPreRender hide the whole row
            // through a single Visible flag.
            _exampleRowContainer = new PlaceHolder();

            var row = new TableRow();
            TableCell cell = new TableCell();
            Spacer spacer = new Spacer(1, 1);

            if (_exampleTemplateContainer == null)
            {
                _exampleTemplateContainer = new TableCell();
                _exampleTemplateContainer.CssClass = "ms-authoringcontrols";
                ITemplate exampleTemplate = _exampleTemplate ?? new DefaultExampleTemplate(this);
                exampleTemplate.InstantiateIn(_exampleTemplateContainer);
            }
            cell.Controls.Add(spacer);
            row.Cells.AddRange(new[] { cell, _exampleTemplateContainer });


            _exampleRowContainer.Controls.Add(row);
            return _exampleRowContainer;
        }

        private void ApplyControlRowProperties()
        {
            // For example, with SmallIndent false the spacer is 11 by 1 pixels inside an
            // 11-pixel-wide cell.
            _controlRowFirstCellSpacer.Width = new Unit(IndentSize);
            _controlRowFirstCellSpacer.Height = new Unit(1);
            _controlRowFirstCell.Width = new Unit(IndentSize);
        }

        private ITemplate _controlTemplate;
        private ITemplate _labelTemplate;
        private ITemplate _exampleTemplate;

        private TableCell _controlTemplateContainer;
        private TableCell _exampleTemplateContainer;
        private TableCell _labelTemplateContainer;
        private PlaceHolder _exampleRowContainer;
        private TableCell _controlRowFirstCell;
        private Spacer _controlRowFirstCellSpacer;

        /// <summary>
        /// Default label content: a literal holding LabelText, whose text is refreshed from
        /// LabelText when the owner raises PreRender.
        /// </summary>
        private class DefaultLabelTemplate : ITemplate
        {
            private InputFormControl _owner;
            private LiteralControl _literal;

            public DefaultLabelTemplate(InputFormControl owner)
            {
                this._owner = owner;
                // Each instance adds its own handler to the owner's PreRender event.
                _owner.PreRender += Owner_PreRender;
            }


            public void InstantiateIn(Control container)
            {
                string text = _owner.LabelText;
                if (string.IsNullOrEmpty(text) && _owner.DesignMode)
                {
                    // In design mode an empty label shows a bracketed placeholder so the cell
                    // stays visible on the design surface.
                    text = "[LabelText]";
                }
                _literal = new LiteralControl(text);
                container.Controls.Add(_literal);
            }

            private void Owner_PreRender(object sender, EventArgs e)
            {
                // Refreshing at PreRender picks up LabelText changes made after the children were
                // created, for example in postback event handlers.
                _literal.Text = _owner.LabelText;
            }
        }


        /// <summary>
        /// Default example content, built the same way as the default label but from ExampleText.
        /// </summary>
        private class DefaultExampleTemplate : ITemplate
        {
            private InputFormControl _owner;
            private LiteralControl _literal;

            public DefaultExampleTemplate(InputFormControl owner)
            {
                this._owner = owner;
                _owner.PreRender += Owner_PreRender;
            }

            public void InstantiateIn(Control container)
            {
                string text = _owner.ExampleText;
                if (string.IsNullOrEmpty(text) && _owner.DesignMode)
                {
                    text = "[ExampleText]";
                }
                _literal = new LiteralControl(text);
                container.Controls.Add(_literal);
            }

            private void Owner_PreRender(object sender, EventArgs e)
            {
                _literal.Text = _owner.ExampleText;
            }
        }
    }
}
