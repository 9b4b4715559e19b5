/*
 * Design-time helpers that move template content between a control's ITemplate properties and
 * markup text. Template properties are reached by name through TypeDescriptor, turned into markup
 * with ControlPersister and parsed back with ControlParser. Each write is wrapped in a designer
 * transaction so it can be undone as one step. ConvertToTemplate builds a template from the live
 * controls a component reports in its design-mode state under a container key, such as the keys
 * InputFormSection adds.
 */
using System.Web.UI;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;

namespace VALNOLIA.SharePoint.Workflow.Controls.Design
{
    internal class DesignerRegionHelper
    {
        /// <summary>
        /// Returns the region's template as persisted markup, or null when the template property is
        /// unset.
        /// </summary>
        internal static string GetTemplatedEditableDesignerRegionContent(IDesignerHost host, TemplatedEditableDesignerRegion templatedRegion)
        {
            TemplateDefinition templateDef = templatedRegion.TemplateDefinition;
            PropertyDescriptor templateProperty = TypeDescriptor.GetProperties(templateDef.TemplatedObject)[templateDef.TemplatePropertyName];
            ITemplate template = (ITemplate)templateProperty.GetValue(templateDef.TemplatedObject);

            string selection = null;

            if (template != null)
            {
                selection = ControlPersister.PersistTemplate(template, host);
            }

            return selection;
        }

        internal static void SetTemplatedEditableDesignerRegionContent(IDesignerHost host, TemplatedEditableDesignerRegion templatedRegion, string content)
        {
            TemplateDefinition templateDef = templatedRegion.TemplateDefinition;
            PropertyDescriptor templateProperty = TypeDescriptor.GetProperties(templateDef.TemplatedObject)[templateDef.TemplatePropertyName];
            // The markup is parsed before the transaction opens, so a parse failure leaves the
            // property untouched.
            ITemplate template = ControlParser.ParseTemplate(host, content);

            // The transaction groups the property change into one undoable designer action, and
            // is committed so that the change is kept.
            using (DesignerTransaction transaction = host.CreateTransaction())
            {
                templateProperty.SetValue(templateDef.TemplatedObject, template);
                transaction.Commit();
            }
        }

        internal static void ConvertToTemplate(IDesignerHost host, string templateName, Control component, string templateContainerID)
        {
            // The delegate runs inside a designer transaction, and returning true lets that
            // transaction be committed.
            ControlDesigner.InvokeTransactedChange(component, delegate(object context)
            {
                PropertyDescriptor prop = TypeDescriptor.GetProperties(component)[templateName];

                // Get the current sub-tree and persist the children.
                ITemplate template = GetTemplateFromDesignModeState(host, component, templateContainerID);

                // Set the new value for the property.
                prop.SetValue(component, template);

                return true;
            }, null, null);
        }

        internal static void ResetTemplate(string templateName, Control component)
        {
            ControlDesigner.InvokeTransactedChange(component, delegate(object context)
            {
                PropertyDescriptor prop = TypeDescriptor.GetProperties(component)[templateName];
                // ResetValue restores the property's default value, which for the InputFormSection
                // templates is declared as null.
                prop.ResetValue(component);

                return true;
            }, null, null);
        }

        private static ITemplate GetTemplateFromDesignModeState(IDesignerHost host, Control component, string templateContainerID)
        {
            System.Collections.IDictionary stateDictionary = ((IControlDesignerAccessor)component).GetDesignModeState();

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Precondition: the key names an entry in the component's design-mode state that holds
            // a Control.
            Control container = stateDictionary[templateContainerID] as Control;

            foreach (Control child in container.Controls)
            {
                // Each child is persisted on its own and the markup strings are joined, so the new
                // template reproduces the children in their current order.
                builder.Append(ControlPersister.PersistControl(child, host));
            }

            return ControlParser.ParseTemplate(host, builder.ToString());
        }
    }
}
