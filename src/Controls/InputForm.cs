/*
 * A server control that renders as an HTML table with border 0 and accepts only FormSection
 * children, whether they come from parsed markup or are added in code. Its style is a TableStyle
 * backed by view state. That style defaults to zero padding and spacing, full width and a
 * SharePoint property-sheet CSS class, and CellSpacing and CellPadding read and write it.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VALNOLIA.SharePoint.Workflow.Controls
{
    [ToolboxData("<{0}:InputForm runat=\"server\"></{0}:InputForm>")
    , ParseChildren(typeof (FormSection))
    , PersistChildren(true)
    , ControlBuilder(typeof (InputFormBuilder))
    , Designer(typeof (Design.InputFormDesigner))]
    public class InputForm : WebControl
    {
        #region Properties

        /// <summary>
        /// The spacing bewteen table cells.
        /// </summary>
        [DefaultValue(-1), Category("Appearance"), Description("The spacing between table cells.")]
        public int CellSpacing
        {
            get
            {
                // Returns -1 without touching ControlStyle, so reading the value does not create
                // the style object; only the setter creates it.
                if (ControlStyleCreated == false)
                {
                    return -1;
                }
                return ((TableStyle) ControlStyle).CellSpacing;
            }
            // Accessing ControlStyle creates the TableStyle through CreateControlStyle on first
            // use, so the cast always holds.
            set { ((TableStyle) ControlStyle).CellSpacing = value; }
        }

        /// <summary>
        /// The padding inside each table cell.
        /// </summary>
        [DefaultValue(-1), Category("Appearance"), Description("The padding inside each table cell.")]
        public int CellPadding
        {
            get
            {
                if (ControlStyleCreated == false)
                {
                    return -1;
                }
                return ((TableStyle) ControlStyle).CellPadding;
            }
            set { ((TableStyle) ControlStyle).CellPadding = value; }
        }

        #endregion

        protected override HtmlTextWriterTag TagKey
        {
            // Makes WebControl emit a table element as the outer tag, so the FormSection children
            // render inside it.
            get { return HtmlTextWriterTag.Table; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
        }

        protected override ControlCollection CreateControlCollection()
        {
            return new InputFormControlCollection(this);
        }

        protected override Style CreateControlStyle()
        {
            // The style is backed by the control's ViewState, so changed values persist across
            // postbacks.
            return new TableStyle(ViewState)
                {
                    CellPadding = 0,
                    CellSpacing = 0,
                    Width = Unit.Percentage(100),
                    CssClass = "ms-propertysheet"
                };
        }

        protected override void AddParsedSubObject(object obj)
        {
            // Any parsed object other than a FormSection is rejected with an ArgumentException.
            if (!(obj is FormSection))
            {
                throw new ArgumentException();
            }
            base.AddParsedSubObject(obj);
        }

        /// <summary>
        /// Applies the same FormSection-only rule to children added at run time; both Add and AddAt
        /// check it, so neither path can add another type.
        /// </summary>
        private class InputFormControlCollection : ControlCollection
        {
            internal InputFormControlCollection(InputForm owner) : base(owner)
            {
            }

            public override void Add(Control child)
            {
                if (!(child is FormSection))
                {
                    throw new ArgumentException();
                }
                base.Add(child);
            }

            public override void AddAt(int index, Control child)
            {
                if (!(child is FormSection))
                {
                    throw new ArgumentException();
                }
                base.AddAt(index, child);
            }
        }
    }
}
