/*
 * Builds a form section that shows a row of buttons below a horizontal section line.
 * CreateChildControls adds four table rows in a set order: the section line, a fixed 10-pixel top
 * spacer, the button container and a sized bottom spacer. In the container, the controls
 * instantiated from ButtonTemplate are joined by separator HTML and followed by a standard Cancel
 * button, all pushed to the right by a wide spacer cell. Appearance settings live in ViewState,
 * and once child controls exist each setter re-applies them through an Apply method. The Apply
 * methods therefore rely on the row and button fields that the Create methods assign.
 */
namespace VALNOLIA.SharePoint.Workflow.Controls
{

    using System;
    using System.Globalization;
    using System.Collections;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.ComponentModel;
    using System.Reflection;
    using System.Diagnostics.CodeAnalysis;

    using Microsoft.SharePoint;
    using Microsoft.SharePoint.WebControls;
    using Microsoft.SharePoint.Utilities;
    using VALNOLIA.SharePoint.Workflow.Controls.Design;

    /// <summary>
    /// The designer is given the button container through GetDesignModeState, under the key
    /// ButtonTemplateContainer.
    /// </summary>
    [ToolboxData("<{0}:ButtonSection runat=\"server\"></{0}:ButtonSection>")]
    [Designer(typeof(ButtonSectionDesigner))]
    public class ButtonSection : FormSection
    {
        /// <summary>
        /// Markup template holding the caller's buttons; it is instantiated into _repeatedControls,
        /// not directly into the section.
        /// </summary>
        ITemplate _buttonTemplate;
        /// <summary>
        /// Holds the instantiated template controls across rebuilds; null means the template has
        /// not yet been instantiated.
        /// </summary>
        RepeatedControls _repeatedControls;

        #region Protected Members

        /// <summary>
        /// These fields are assigned by the Create methods and read by the Apply methods, so they
        /// are null until CreateChildControls has run.
        /// </summary>
        internal TableRow _sectionLineRow;
        internal TableCell _sectionLineCell;
        internal Button _defaultCancelButton;

        /// <summary>
        /// Parts of the bottom spacing row; only ApplyBottomSpacingRowProperties gives them their
        /// sizes and visibility.
        /// </summary>
        TableRow _bottomSpacingRow;
        TableCell _bottomSpacingCell;
        Spacer _bottomSpacingSpacer;

        #endregion

        [Browsable(false)]
        [TemplateContainer(typeof(ButtonSection))]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateInstance(TemplateInstance.Single)]
        [DefaultValue((String)null)]
        public ITemplate ButtonTemplate
        {
            get { return _buttonTemplate; }
            // Dropping the container and clearing ChildControlsCreated makes the next child
            // control creation instantiate the new template in a fresh container.
            set
            {
                _buttonTemplate = value;
                _repeatedControls = null;
                ChildControlsCreated = false;
            }
        }

        [Category("Appearance")]
        [DefaultValue(false)]
        public bool TopButtons
        {
            // Besides its own value, TopButtons only changes the default of ShowSectionLine; no
            // other effect is coded here.
            get { return (bool?)ViewState["TopButtons"] ?? false; }
            set
            {
                // Values are compared boxed, so setting the current value again writes nothing to
                // ViewState and re-applies nothing.
                if (!Equals(value, TopButtons))
                {
                    ViewState["TopButtons"] = value;
                    // The section line row is re-applied because ShowSectionLine may depend on
                    // TopButtons. For example, with TopButtons true and ShowSectionLine never set,
                    // the line is hidden.
                    if (ChildControlsCreated)
                        ApplySectionLineRowProperties();
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(true)]
        public bool ShowSectionLine
        {
            // An explicitly stored value wins; otherwise the line is shown only when the buttons
            // are not at the top.
            get { return (bool?)ViewState["ShowSectionLine"] ?? !TopButtons; }
            set
            {
                if (!Equals(value, ShowSectionLine))
                {
                    ViewState["ShowSectionLine"] = value;
                    if (ChildControlsCreated)
                        ApplySectionLineRowProperties();
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(false)]
        public bool SmallSectionLine
        {
            get { return (bool?)ViewState["SmallSectionLine"] ?? false; }
            set
            {
                if (!Equals(value, SmallSectionLine))
                {
                    ViewState["SmallSectionLine"] = value;
                    if (ChildControlsCreated)
                        ApplySectionLineRowProperties();
                }
            }
        }

        /// <summary>
        /// Height in pixels of the bottom spacer row, 40 by default; zero or a negative value hides
        /// the row.
        /// </summary>
        public int BottomSpacing
        {
            get { return (int?)ViewState["BottomSpacing"] ?? 40; }
            set
            {
                if (!Equals(value, BottomSpacing))
                {
                    ViewState["BottomSpacing"] = value;
                    if (ChildControlsCreated)
                        ApplyBottomSpacingRowProperties();
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one and CancelButtonTabIndex re-apply on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public bool ShowStandardCancelButton
        {
            get { return (bool?)ViewState["ShowStandardCancelButton"] ?? true; }
            set
            {
                ViewState["ShowStandardCancelButton"] = value;
                if (ChildControlsCreated)
                    ApplyButtonRowProperties();
            }
        }

        /// <summary>
        /// Null means no tab index attribute is written for the cancel button.
        /// </summary>
        public short? CancelButtonTabIndex
        {
            get { return (short?)ViewState["CancelButtonTabIndex"]; }
            set
            {
                ViewState["CancelButtonTabIndex"] = value;
                if (ChildControlsCreated)
                    ApplyButtonRowProperties();
            }
        }

        /// <summary>
        /// Pixel height of the section line cell: 1 when SmallSectionLine is set, otherwise 2.
        /// </summary>
        protected internal int SectionLineHeight
        {
            get { return SmallSectionLine ? 1 : 2; }
        }

        protected override void CreateChildControls()
        {
            // Clearing first lets the method run again after ButtonTemplate changes without
            // duplicating rows; the order of the Add calls is the order of the rows on the page.
            Controls.Clear();
            Controls.Add(CreateSectionLineRow());
            Controls.Add(CreateTopSpacerRow());
            Controls.Add(CreateButtonContainerRow());
            Controls.Add(CreateBottomSpacerRow());
            ChildControlsCreated = true;
            // The rows get their settings from this section's own ViewState through the Apply
            // methods, so any saved state of the children is discarded.
            ClearChildViewState();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Writes only the child rows, with no enclosing tag of the section's own.
            RenderChildren(writer);
        }

        #region Control Creation

        TableRow CreateSectionLineRow()
        {
            // The row and cell are kept in fields so ApplySectionLineRowProperties can later
            // change their visibility and height.
            _sectionLineRow = new TableRow();
            _sectionLineCell = new TableCell();
            Spacer spacer = new Spacer(1, 1);
            _sectionLineCell.CssClass = "ms-sectionline";
            _sectionLineCell.ColumnSpan = 2;
            _sectionLineRow.Cells.Add(_sectionLineCell);
            _sectionLineCell.Controls.Add(spacer);
            ApplySectionLineRowProperties();
            return _sectionLineRow;
        }

        TableRow CreateTopSpacerRow()
        {
            TableRow topSpacerRow = new TableRow();
            TableCell topSpacerCell = new TableCell();
            // The top gap is fixed at 10 pixels and has no property to change it.
            Spacer topSpacer = new Spacer(1, 10);
            topSpacerCell.Height = Unit.Pixel(10);
            topSpacerCell.CssClass = "ms-descriptiontext";
            topSpacerCell.ColumnSpan = 2;
            topSpacerRow.Cells.Add(topSpacerCell);
            topSpacerCell.Controls.Add(topSpacer);
            return topSpacerRow;
        }

        TableRow CreateButtonContainerRow()
        {
            TableRow outerRow = new TableRow();
            TableCell outerCell = new TableCell();
            outerRow.Cells.Add(outerCell);
            outerCell.Controls.Add(CreateInnerButtonContainer());
            outerCell.ColumnSpan = 2;
            return outerRow;
        }

        Control CreateBottomSpacerRow()
        {
            _bottomSpacingRow = new TableRow();
            _bottomSpacingCell = new TableCell();
            // Created without a size; ApplyBottomSpacingRowProperties sets the row's visibility
            // and the height of both cell and spacer.
            _bottomSpacingSpacer = new Spacer();
            _bottomSpacingCell.ColumnSpan = 2;
            _bottomSpacingCell.Controls.Add(_bottomSpacingSpacer);
            _bottomSpacingRow.Cells.Add(_bottomSpacingCell);
            ApplyBottomSpacingRowProperties();
            return _bottomSpacingRow;
        }

        /// <summary>
        /// A full-width table with a 99% spacer cell and a 1% non-wrapping cell, so the buttons sit
        /// together at the right edge.
        /// </summary>
        Table CreateInnerButtonContainer()
        {
            Table innerTable = new Table();
            TableRow innerRow = new TableRow();

            TableCell spacerCell = new TableCell();
            LiteralControl spacerControl = new LiteralControl("&nbsp;");

            TableCell insideCell = new TableCell();
            insideCell.Width = Unit.Percentage(1);
            insideCell.Wrap = false;
            
            // The template is instantiated only once per _repeatedControls. Setting ButtonTemplate
            // resets the field to null, which allows a fresh instantiation; otherwise the same
            // buttons are placed in the new cell.
            if (_repeatedControls == null)
            {
                _repeatedControls = new RepeatedControls();
                _repeatedControls.SeparatorHtml = @"<span id=""idSpace"" class=""ms-SpaceBetButtons""></span>";
                if (_buttonTemplate != null)
                    _buttonTemplate.InstantiateIn(_repeatedControls);
            }
            // On a rebuild the same container instance, with its already instantiated buttons, is
            // placed in the new cell.
            insideCell.Controls.Add(_repeatedControls);
            // The Cancel button sits outside the container, so no separator HTML is written
            // between the last template button and it.
            insideCell.Controls.Add(CreateDefaultCancelButton());
            
            innerTable.CellPadding = 0;
            innerTable.CellSpacing = 0;
            innerTable.Width = Unit.Percentage(100);

            spacerCell.Width = Unit.Percentage(99);
            innerTable.Rows.Add(innerRow);

            innerRow.Cells.AddRange(new TableCell[] { spacerCell, insideCell });
            spacerCell.Controls.Add(spacerControl);
            return innerTable;
        }

        Button CreateDefaultCancelButton()
        {
            _defaultCancelButton = new DefaultCancelButton();
            _defaultCancelButton.Text = "Cancel";
            _defaultCancelButton.CssClass = "ms-ButtonHeightWidth";
            _defaultCancelButton.Attributes.Add("accesskey", SPHttpUtility.HtmlEncode(SPResource.GetString("wss,CancelButtonAccessKey")));
            _defaultCancelButton.UseSubmitBehavior = false;
            // The displayed text comes from the wss global resource key
            // multipages_cancelbutton_text.
            _defaultCancelButton.Text = (string)HttpContext.GetGlobalResourceObject("wss", "multipages_cancelbutton_text"); //Name of resource file that contains the string. //Resource key name    
            // This must follow the assignment of _defaultCancelButton, because
            // ApplyButtonRowProperties reads that field and the page request.
            ApplyButtonRowProperties();
            return _defaultCancelButton;
        }

        #endregion

        #region RepeatedControls

        /// <summary>
        /// Renders its child controls with SeparatorHtml written between each pair of neighbours.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Disposed already.")]
        internal class RepeatedControls : WebControl
        {
            public string SeparatorHtml
            {
                get { return (string)ViewState["SeparatorHtml"] ?? String.Empty; }
                set { ViewState["SeparatorHtml"] = value; }
            }

            protected override void AddParsedSubObject(object obj)
            {
                // Literal content from the parsed template, such as whitespace between button
                // tags, is dropped, so only real controls are counted and separated.
                if (obj is LiteralControl)
                    return;
                base.AddParsedSubObject(obj);
            }

            protected override void Render(HtmlTextWriter writer)
            {
                bool design = DesignMode;
                string separatorHtml = SeparatorHtml;
                // A wrapping span with the control's attributes is written only in design mode; at
                // run time the buttons are written with no wrapper.
                if (design)
                {
                    AddAttributesToRender(writer);
                    writer.RenderBeginTag(HtmlTextWriterTag.Span);
                }
                // For three children A, B and C, the output is A, separator, B, separator, C; one
                // child gets no separator and none produces nothing.
                if (Controls.Count > 0)
                {
                    Controls[0].RenderControl(writer);
                    for (int index = 1; index < Controls.Count; index++)
                    {
                        writer.Write(separatorHtml);
                        Controls[index].RenderControl(writer);
                    }
                }
                if (design)
                {
                    writer.RenderEndTag();
                }
            }
        }

        #endregion

        #region DefaultCancelButton

        /// <summary>
        /// Writes its own attribute set instead of calling the base, giving a plain type=button
        /// input whose click runs only OnClientClick.
        /// </summary>
        class DefaultCancelButton : Button
        {
            protected override void AddAttributesToRender(HtmlTextWriter writer)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
                writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, OnClientClick);
                // The tab index is taken from the Attributes entry that ApplyButtonRowProperties
                // adds when CancelButtonTabIndex has a value.
                if (!String.IsNullOrEmpty(Attributes["TabIndex"]))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Tabindex, Attributes["TabIndex"]);
                }

            }

        }

        #endregion

        /// <summary>
        /// Exposes the template container to the designer.
        /// </summary>
        protected override IDictionary GetDesignModeState()
        {
            IDictionary designModeState = base.GetDesignModeState();
            designModeState["ButtonTemplateContainer"] = _repeatedControls;
            return designModeState;
        }

        #region ApplyProperties

        void ApplyBottomSpacingRowProperties()
        {
            int spacing = BottomSpacing;
            // For the default of 40, the row is visible and the cell and the 1-pixel-wide spacer
            // are 40 pixels high; at 0 the row is hidden.
            _bottomSpacingRow.Visible = (spacing > 0);
            _bottomSpacingCell.Height = spacing;
            _bottomSpacingSpacer.Width = 1;
            _bottomSpacingSpacer.Height = spacing;
        }

        void ApplySectionLineRowProperties()
        {
            // Visibility follows ShowSectionLine; the height is 1 or 2 pixels depending on
            // SmallSectionLine.
            _sectionLineRow.Visible = ShowSectionLine;
            _sectionLineCell.Height = Unit.Pixel(SectionLineHeight);
        }

        /// <summary>
        /// Sets the Cancel button's click script and tab index. A CloseOnCancel=1 query string
        /// closes the window; otherwise the target URL is chosen in this order: the page's
        /// PageToRedirectOnCancel, the site map parent node, then the current web URL.
        /// </summary>
        void ApplyButtonRowProperties()
        {
            bool visible = ShowStandardCancelButton;
            _defaultCancelButton.Visible = visible;
            // Outside design mode only, since the click script needs the page request and
            // SharePoint context.
            if (visible && !DesignMode)
            {
                if (String.Equals(Page.Request.QueryString["CloseOnCancel"], "1", StringComparison.OrdinalIgnoreCase))
                {
                    _defaultCancelButton.OnClientClick = SPHttpUtility.NoEncode("window.close()");
                }
                else
                {
                    string url = null;
                    // Reflection lets any page type that exposes a public PageToRedirectOnCancel
                    // property supply the target without a shared base type.
                    PropertyInfo prop = Page.GetType().GetProperty("PageToRedirectOnCancel");
                    if (prop != null)
                    {
                        url = (string)prop.GetValue(Page, null);
                    }
                    // DetermineRedirectUrl overwrites url through its out parameter; a false
                    // return or an empty result moves on to the site map.
                    if (!SPUtility.DetermineRedirectUrl(url, SPRedirectFlags.Static, Context, null, out url) || String.IsNullOrEmpty(url))
                    {
                        if (SPContext.Current != null)
                        {
                            SiteMapNode current = SiteMap.CurrentNode;
                            if (current != null && current.ParentNode != null)
                                url = current.ParentNode.Url;
                        }
                    }
                    // The current web's URL is the last fallback, so the button always navigates
                    // somewhere.
                    if (String.IsNullOrEmpty(url))
                        url = SPContext.Current.Web.Url;
                    // The URL is encoded as a JavaScript string literal so quotes in it cannot
                    // break out of the window.location assignment.
                    _defaultCancelButton.OnClientClick = SPHttpUtility.NoEncode(String.Format("window.location='{0}'", SPHttpUtility.EcmaScriptStringLiteralEncode(url)));
                }

                short? tabIndex = CancelButtonTabIndex;
                if (tabIndex.HasValue)
                {
                    _defaultCancelButton.Attributes.Add("TabIndex", tabIndex.Value.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        #endregion
    }
}
