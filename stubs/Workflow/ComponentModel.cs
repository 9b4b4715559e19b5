// Stand-in for Windows Workflow Foundation 3 (System.Workflow.ComponentModel), which can't be had here:
// only the members this project calls, written from its callers, keeping values in memory.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Workflow.ComponentModel
{
    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public object DefaultValue { get; private set; }
    }

    public sealed class DependencyProperty
    {
        private DependencyProperty(string name, Type propertyType, PropertyMetadata metadata)
        {
            Name = name;
            PropertyType = propertyType;
            DefaultMetadata = metadata;
        }

        public string Name { get; private set; }

        public Type PropertyType { get; private set; }

        public PropertyMetadata DefaultMetadata { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType)
        {
            return Register(name, propertyType, ownerType, null);
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            // This stub ignores ownerType and records nothing, so every call makes a new property
            // even for a name already registered. Workflow Foundation keeps registrations per
            // owner type and rejects a duplicate name.
            return new DependencyProperty(name, propertyType, defaultMetadata);
        }
    }

    /// <summary>A reference from a property to a member of another activity, kept by name and path.</summary>
    public class ActivityBind
    {
        public ActivityBind(string name, string path)
        {
            Name = name;
            Path = path;
        }

        public string Name { get; set; }

        public string Path { get; set; }
    }

    /// <summary>Keeps the values and bindings of its dependency properties.</summary>
    public class DependencyObject : System.ComponentModel.Component
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();
        private readonly Dictionary<DependencyProperty, ActivityBind> _bindings = new Dictionary<DependencyProperty, ActivityBind>();

        public object GetValue(DependencyProperty dependencyProperty)
        {
            object value;
            if (_values.TryGetValue(dependencyProperty, out value))
                return value;
            if (dependencyProperty.DefaultMetadata != null)
                return dependencyProperty.DefaultMetadata.DefaultValue;
            return dependencyProperty.PropertyType.IsValueType ? Activator.CreateInstance(dependencyProperty.PropertyType) : null;
        }

        public void SetValue(DependencyProperty dependencyProperty, object value)
        {
            _bindings.Remove(dependencyProperty);
            _values[dependencyProperty] = value;
        }

        public ActivityBind GetBinding(DependencyProperty dependencyProperty)
        {
            ActivityBind bind;
            return _bindings.TryGetValue(dependencyProperty, out bind) ? bind : null;
        }

        public void SetBinding(DependencyProperty dependencyProperty, ActivityBind bind)
        {
            _values.Remove(dependencyProperty);
            _bindings[dependencyProperty] = bind;
        }

        public bool IsBindingSet(DependencyProperty dependencyProperty)
        {
            return _bindings.ContainsKey(dependencyProperty);
        }
    }

    public class Activity : DependencyObject
    {
    }

    public sealed class WorkflowParameterBinding : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(WorkflowParameterBinding));

        public WorkflowParameterBinding(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; set; }
    }

    public sealed class WorkflowParameterBindingCollection : KeyedCollection<string, WorkflowParameterBinding>
    {
        protected override string GetKeyForItem(WorkflowParameterBinding item)
        {
            return item.ParameterName;
        }
    }

    public enum ValidationOption
    {
        None,
        Optional,
        Required
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ValidationOptionAttribute : Attribute
    {
        public ValidationOptionAttribute(ValidationOption validationOption)
        {
            ValidationOption = validationOption;
        }

        public ValidationOption ValidationOption { get; private set; }
    }
}

namespace System.Workflow.ComponentModel.Compiler
{
    [Flags]
    public enum AccessTypes
    {
        Read = 1,
        Write = 2,
        ReadWrite = Read | Write
    }

    public interface IDynamicPropertyTypeProvider
    {
        Type GetPropertyType(IServiceProvider serviceProvider, string propertyName);

        AccessTypes GetAccessType(IServiceProvider serviceProvider, string propertyName);
    }
}
