/*
 * Adds two design-time entries, AssociationData and InstantiationData, to the property grid of an
 * OnWorkflowActivated activity. Each entry appears only when the activity has the matching data
 * type set. Each entry is a VirtualPropertyDescriptor that holds no value itself. Its get and set
 * go through the activity's GetVirtualProperty and SetVirtualProperty, so raw values and bindings
 * end up in the activity's ParameterBindings.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Collections.Generic;
using System.Workflow.Activities;
using Microsoft.SharePoint.Workflow;


namespace VALNOLIA.SharePoint.Workflow.Activities.Design
{
	public class OnWorkflowActivatedDesigner : ActivityDesigner
	{
		#region VirtualPropertyDescriptor
		/// <summary>
		/// Keyed only by its Name, which must match the binding name the activity uses in
		/// ParameterBindings.
		/// </summary>
		private class VirtualPropertyDescriptor : PropertyDescriptor
		{
            private Type _dataType;

			public override Type ComponentType
			{
				get { return typeof(OnWorkflowActivated); }
			}

			public override bool IsReadOnly
			{
				get { return false; }
			}

			public override Type PropertyType
			{
                get { return this._dataType; }
			}

			public override TypeConverter Converter
			{
				// This converter lets the grid edit the entry as an ActivityBind rather than as a
				// plain value of the chosen type.
				get { return new ActivityBindTypeConverter(); }
			}

            public VirtualPropertyDescriptor(string name, Type dataType)
                : base(name, new Attribute[] { DesignOnlyAttribute.Yes })
			{
                this._dataType = dataType;
			}

			public override bool CanResetValue(object component)
			{
				return false;
			}

			public override object GetValue(object component)
			{
				OnWorkflowActivated activity = (OnWorkflowActivated)component;
				return activity.GetVirtualProperty(Name);
			}

			public override void SetValue(object component, object value)
			{
				OnWorkflowActivated activity = (OnWorkflowActivated)component;
				activity.SetVirtualProperty(Name, value);
				// Raises the change notification so the grid and any listeners see the new value
				// or binding.
				OnValueChanged(component, EventArgs.Empty);
			}

			public override void ResetValue(object component)
			{
			}

			/// <summary>
			/// Always true, so the value is treated as worth persisting even when it is null.
			/// </summary>
			public override bool ShouldSerializeValue(object component)
			{
				return true;
			}
		}
		#endregion

		protected override void PreFilterProperties(IDictionary properties)
		{
			OnWorkflowActivated activity = (OnWorkflowActivated)base.Activity;

			// The base properties are filled in first, so the virtual entries are added alongside
			// them.
			base.PreFilterProperties(properties);

			// IDictionary.Add throws if the key already exists. The RefreshProperties.All
			// attribute on the type properties makes the grid query again, so this entry appears
			// or disappears when a type is picked or cleared.
			if (activity.AssociationDataType != null)
                properties.Add(OnWorkflowActivated.AssociationDataProperty, new VirtualPropertyDescriptor(OnWorkflowActivated.AssociationDataProperty, activity.AssociationDataType));

            if (activity.InstantiationDataType != null)
                properties.Add(OnWorkflowActivated.InstantiationDataProperty, new VirtualPropertyDescriptor(OnWorkflowActivated.InstantiationDataProperty, activity.InstantiationDataType));
		}
	}
}
