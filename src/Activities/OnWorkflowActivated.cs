/*
 * Handles the ISharePointService OnWorkflowActivated event and records the workflow id and
 * activation properties from the event arguments. When AssociationDataType or
 * InstantiationDataType is set, it deserializes the matching payload and stores the result under a
 * fixed name in ParameterBindings. GetVirtualProperty and SetVirtualProperty are shared with the
 * designer's descriptors, so design-time bindings and runtime values use the same entries.
 * IDynamicPropertyTypeProvider reports the types of those names to the workflow compiler.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Linq;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using Microsoft.SharePoint.Workflow;


namespace VALNOLIA.SharePoint.Workflow.Activities
{
	[ToolboxItem(typeof(ActivityToolboxItem))]
	[Designer(typeof(VALNOLIA.SharePoint.Workflow.Activities.Design.OnWorkflowActivatedDesigner), typeof(System.ComponentModel.Design.IDesigner))]
	internal class OnWorkflowActivated : HandleExternalEventActivity, IDynamicPropertyTypeProvider
	{
		/// <summary>
		/// These names serve both as ParameterBindings keys and as designer property names, so
		/// changing one changes both.
		/// </summary>
		internal const string AssociationDataProperty = "AssociationData";
        internal const string InstantiationDataProperty = "InstantiationData";

		/// <summary>
		/// Holds Guid.Empty until OnInvoked copies the id from the event.
		/// </summary>
		public static DependencyProperty WorkflowIdProperty = DependencyProperty.Register("WorkflowId", typeof(Guid), typeof(OnWorkflowActivated), new PropertyMetadata(Guid.Empty));

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ValidationOption(ValidationOption.Optional)]
		[Browsable(false)]
		public Guid WorkflowId
		{
			get { return (Guid)GetValue(OnWorkflowActivated.WorkflowIdProperty); }
			set { SetValue(OnWorkflowActivated.WorkflowIdProperty, value); }
		}

		public static DependencyProperty WorkflowPropertiesProperty = DependencyProperty.Register("WorkflowProperties", typeof(SPWorkflowActivationProperties), typeof(OnWorkflowActivated));
		
		/// <summary>
		/// Required, so validation expects this property to be set or bound on every instance.
		/// </summary>
		[ValidationOption(ValidationOption.Required)]
		public SPWorkflowActivationProperties WorkflowProperties
		{
			get { return (SPWorkflowActivationProperties)GetValue(OnWorkflowActivated.WorkflowPropertiesProperty); }
			set { SetValue(OnWorkflowActivated.WorkflowPropertiesProperty, value); }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Type InterfaceType
		{
			get { return typeof(ISharePointService); }
		}

        /// <summary>
        /// The chosen type decides whether the AssociationData entry exists and what type it
        /// reports.
        /// </summary>
        [Editor(typeof(TypeBrowserEditor), typeof(UITypeEditor))]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
        public Type AssociationDataType { get; set; }

        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Editor(typeof(TypeBrowserEditor), typeof(UITypeEditor))]
        public Type InstantiationDataType { get; set; }

		public OnWorkflowActivated()
		{
			this.InterfaceType = typeof(ISharePointService);
			this.EventName = "OnWorkflowActivated";
		}

		/// <summary>
		/// The cast throws InvalidCastException if the event arguments are not
		/// SPActivationEventArgs.
		/// </summary>
		protected override void OnInvoked(EventArgs e)
		{

			SPActivationEventArgs args = (SPActivationEventArgs)e;

			this.WorkflowId = args.workflowId;

			SPWorkflowActivationProperties properties = args.properties;
			this.WorkflowProperties = properties;

            if (this.AssociationDataType != null)
            {
                // Deserialization needs the association's base template to look up the
                // serialization mode.
                object associationData = Deserialize(properties.AssociationData, properties.Workflow.ParentAssociation.BaseTemplate, 
                    PageType.Association, this.AssociationDataType);
                this.SetVirtualProperty(AssociationDataProperty, associationData);
            }

            if (this.InstantiationDataType != null)
            {
                // The payload comes from InitiationData but is stored under the InstantiationData
                // name.
                object instantiationData = Deserialize(properties.InitiationData, properties.Workflow.ParentAssociation.BaseTemplate,
                    PageType.Instantiation, this.InstantiationDataType);
                this.SetVirtualProperty(InstantiationDataProperty, instantiationData);
            }
        }


		#region Virtual Property handling

		/// <summary>
		/// Returns the ActivityBind when one is set, otherwise the raw value. Returns null when
		/// there is no binding collection or no entry with that name.
		/// </summary>
		internal object GetVirtualProperty(string name)
		{
			object value = null;

			if (ParameterBindings != null && ParameterBindings.Contains(name))
			{
				WorkflowParameterBinding binding = ParameterBindings[name];
				if (binding.IsBindingSet(WorkflowParameterBinding.ValueProperty))
				{
					value = binding.GetBinding(WorkflowParameterBinding.ValueProperty);
				}
				else
				{
					value = binding.GetValue(WorkflowParameterBinding.ValueProperty);
				}
			}

			return value;
		}

		/// <summary>
		/// Creates the binding entry on first use and then overwrites it in place. Does nothing
		/// when ParameterBindings is null.
		/// </summary>
		internal void SetVirtualProperty(string name, object value)
		{
			if (ParameterBindings != null)
			{
				WorkflowParameterBinding virtualPropertyBinding = null;

				if (ParameterBindings.Contains(name))
				{
					virtualPropertyBinding = ParameterBindings[name];
				}
				else
				{
					virtualPropertyBinding = new WorkflowParameterBinding(name);
					ParameterBindings.Add(virtualPropertyBinding);
				}

				// Store a binding or a raw value:
				if (value is ActivityBind)
					virtualPropertyBinding.SetBinding(WorkflowParameterBinding.ValueProperty, (ActivityBind)value);
				else
					virtualPropertyBinding.SetValue(WorkflowParameterBinding.ValueProperty, value);
			}
		}

		#endregion

        /// <summary>
        /// A Binary mode decodes the data from base64 and ignores dataType. Any other mode,
        /// including no configured mode (null), parses XML into dataType.
        /// </summary>
        private object Deserialize(string data, SPWorkflowTemplate template, PageType pageType, Type dataType)
        {
            SerializationMode? serializationMode = WorkflowConfiguration.GetSerializationMode(template, pageType);
            if (serializationMode == SerializationMode.Binary)
                return WorkflowDataSerializer.DeserializeFromBase64String(data);

            return WorkflowDataSerializer.DeserializeFromXmlString(data, dataType);
        }

        #region IDynamicPropertyTypeProvider Members

        /// <summary>
        /// Every name is reported as read-only, so these values serve only as outputs that others
        /// bind to.
        /// </summary>
        System.Workflow.ComponentModel.Compiler.AccessTypes IDynamicPropertyTypeProvider.GetAccessType(IServiceProvider serviceProvider, string propertyName)
        {
            return System.Workflow.ComponentModel.Compiler.AccessTypes.Read;
        }

        /// <summary>
        /// Returns null for any other name, or when the matching type is unset.
        /// </summary>
        Type IDynamicPropertyTypeProvider.GetPropertyType(IServiceProvider serviceProvider, string propertyName)
        {
            if (propertyName == AssociationDataProperty)
                return this.AssociationDataType;

            if (propertyName == InstantiationDataProperty)
                return this.InstantiationDataType;

            return null;
        }

        #endregion
    }
}
