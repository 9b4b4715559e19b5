// Stand-in for Windows Workflow Foundation 3 (System.Workflow.ComponentModel.Design), which can't be had here:
// only the members this project calls, written from its callers.
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace System.Workflow.ComponentModel.Design
{
    public class ActivityToolboxItem : ToolboxItem
    {
    }

    /// <summary>Lets the properties window pick a type.</summary>
    public class TypeBrowserEditor : UITypeEditor
    {
    }

    /// <summary>Converts a property's value to and from an <see cref="ActivityBind"/>.</summary>
    public class ActivityBindTypeConverter : TypeConverter
    {
    }

    /// <summary>Designer of an activity: filters the properties the designer host shows for it.</summary>
    public class ActivityDesigner : IDesigner, IDesignerFilter
    {
        public Activity Activity { get; private set; }

        public IComponent Component
        {
            get { return Activity; }
        }

        public DesignerVerbCollection Verbs
        {
            get { return new DesignerVerbCollection(); }
        }

        public void Initialize(IComponent component)
        {
            Activity = (Activity)component;
        }

        public void DoDefaultAction()
        {
        }

        public void Dispose()
        {
        }

        protected virtual void PreFilterProperties(IDictionary properties)
        {
        }

        void IDesignerFilter.PreFilterProperties(IDictionary properties)
        {
            PreFilterProperties(properties);
        }

        void IDesignerFilter.PreFilterAttributes(IDictionary attributes)
        {
        }

        void IDesignerFilter.PreFilterEvents(IDictionary events)
        {
        }

        void IDesignerFilter.PostFilterAttributes(IDictionary attributes)
        {
        }

        void IDesignerFilter.PostFilterProperties(IDictionary properties)
        {
        }

        void IDesignerFilter.PostFilterEvents(IDictionary events)
        {
        }
    }
}
