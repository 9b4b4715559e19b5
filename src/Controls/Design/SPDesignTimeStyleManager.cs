/*
 * Mimics SharePoint's stylesheet at design time by writing inline styles onto web controls
 * according to the class names in their CssClass. A fixed table built once maps each known class
 * name to a callback that sets a few inline style properties. The recursive entry point walks a
 * control and all its descendants parent-first, and each node applies one callback per recognised
 * class name in the order the names appear. Callbacks write into the same Style collection, so
 * when two matching classes set one property, the later class name wins. Unknown class names and
 * non-web controls are left untouched.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VALNOLIA.SharePoint.Workflow.Controls.Design
{
    //This style manager class uses the "CssClass" properties of the controls to apply the SP styling at design time,
    //from a "neutral" style association keyed by CSS class name.
    internal static class SPDesignTimeStyleManager
    {
        /// <summary>
        /// Each callback receives the matched control and only assigns entries of its inline Style
        /// collection.
        /// </summary>
        private delegate void ApplyStyleCallback(WebControl control);


        /// <summary>
        /// Built once by the static constructor and only read afterwards. Lookups use the default
        /// comparer, so class names must match case exactly, for example "ms-ButtonHeightWidth".
        /// </summary>
        private static Dictionary<String, ApplyStyleCallback> _callbacks; 
        
        static SPDesignTimeStyleManager()
        {
            _callbacks = CreateStyleCallbacks();
        }

        

        internal static void ApplySharePointStyle(System.Web.UI.Control control)
        {
            WebControl webControl = control as WebControl;

            //We could get a non web control, in the case of the IPF control's child non-templatable label, for example. In that case, just pass.
            if (webControl != null)
            {
                // Controls without a CssClass get no inline styling at all.
                if (!string.IsNullOrEmpty(webControl.CssClass))
                {
                    // Splitting on a single space means doubled spaces produce empty names, which
                    // simply find no callback. Example: "ms-sectionheader  ms-sectionline" yields
                    // "ms-sectionheader", "" and "ms-sectionline".
                    string[] styles = webControl.CssClass.Split(' ');

                    foreach (string style in styles)
                    {
                        ApplyStyleCallback callback;
                        // Classes with no entry, including real SharePoint classes missing from
                        // the table, are skipped without error.
                        if (_callbacks.TryGetValue(style, out callback))
                        {
                            // Example: for CssClass "ms-authoringcontrols ms-propertysheet", the
                            // background becomes #ebf3ff and the color #525252 first. The second
                            // callback then overwrites the color with #4c4c4c, the font with
                            // verdana and the size with .7em.
                            callback(webControl);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Styles the parent before its children. Recursion depth equals the depth of the control
        /// tree.
        /// </summary>
        internal static void ApplySharePointStyleRecursive(System.Web.UI.Control control)
        {
            ApplySharePointStyle(control);
            foreach (System.Web.UI.Control subControl in control.Controls)
            {
                ApplySharePointStyleRecursive(subControl);
            }
        }

        /// <summary>
        /// Indexer assignment replaces any inline value already set for the same property, so these
        /// values override what the control carried before.
        /// </summary>
        static Dictionary<String, ApplyStyleCallback> CreateStyleCallbacks()
        {
            return new Dictionary<String, ApplyStyleCallback>()
            {

                {
                    "ms-standardheader", (control) =>
                                         {
                                             control.Style[HtmlTextWriterStyle.Color] = "#525252";
                                             control.Style[HtmlTextWriterStyle.Margin] = "0em";
                                             control.Style[HtmlTextWriterStyle.FontSize] = "1em";
                                             control.Style[HtmlTextWriterStyle.TextAlign] = "left";
                                         }
                },
                {
                    "ms-descriptiontext", (control) =>
                                          {
                                              control.Style[HtmlTextWriterStyle.Color] = "#4c4c4c";
                                              control.Style[HtmlTextWriterStyle.FontSize] = "8pt";
                                              control.Style[HtmlTextWriterStyle.TextAlign] = "left";
                                              control.Style[HtmlTextWriterStyle.FontFamily] = "tahoma";
                                          }
                },
                {
                    "ms-sectionheader", (control) =>
                                        {
                                            control.Style[HtmlTextWriterStyle.Color] = "#525252";
                                            control.Style[HtmlTextWriterStyle.FontFamily] = "tahoma";
                                            control.Style[HtmlTextWriterStyle.FontSize] = "8pt";
                                            control.Style[HtmlTextWriterStyle.FontWeight] = "bold";
                                        }
                },
                {
                    "ms-inputformdescription", (control) =>
                                               {
                                                   // These two values together set the description
                                                   // column's width and its gap from the controls
                                                   // column.
                                                   control.Style[HtmlTextWriterStyle.Width] = "475px";
                                                   control.Style[HtmlTextWriterStyle.PaddingRight] = "9px";
                                               }
                },
                {
                    "ms-authoringcontrols", (control) =>
                                            {
                                                control.Style[HtmlTextWriterStyle.BackgroundColor] = "#ebf3ff";
                                                control.Style[HtmlTextWriterStyle.FontFamily] = "tahoma";
                                                control.Style[HtmlTextWriterStyle.FontSize] = "8pt";
                                                control.Style[HtmlTextWriterStyle.Color] = "#525252";
                                            }
                },
                {
                    "ms-inputformcontrols", (control) =>
                                            {
                                                control.Style[HtmlTextWriterStyle.Width] = "375px";
                                            }
                },
                {
                    "ms-propertysheet", (control) =>
                                        {
                                            control.Style[HtmlTextWriterStyle.FontFamily] = "verdana";
                                            control.Style[HtmlTextWriterStyle.FontSize] = ".7em";
                                            control.Style[HtmlTextWriterStyle.TextAlign] = "left";
                                            control.Style[HtmlTextWriterStyle.Color] = "#4c4c4c";
                                        }
                },
                {
                    "ms-sectionline", (control) =>
                                      {
                                          // Only the background is set, so the line's height must
                                          // come from the control itself.
                                          control.Style[HtmlTextWriterStyle.BackgroundColor] = "#d9d9d9";
                                      }
                },
                {
                    "ms-ButtonHeightWidth", (control) =>
                                            {
                                                control.Style[HtmlTextWriterStyle.Width] = "7.5em";
                                                control.Style[HtmlTextWriterStyle.FontFamily] = "tahoma";
                                                control.Style[HtmlTextWriterStyle.FontSize] = "8pt";
                                                control.Style[HtmlTextWriterStyle.PaddingTop] = "0.1em";
                                                control.Style[HtmlTextWriterStyle.PaddingBottom] = "0.4em";
                                            }
                },
            };
            
        }

    }
}
