namespace VALNOLIA.SharePoint.Workflow {
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents a specialized user control that can host the association and initiation forms for a workflow.
    /// This specialization adds properties to the base class identifying the context in which the forms are used.
    /// </summary>
    public abstract class ConfigurationControl : WorkflowDataControl<ConfigurationData, ConfigurationMetaData> {

        /// <summary>
        /// Gets a value identifying whether the control is used at list (<see cref="AssociationType.List"/>) or web
        /// (<see cref="AssociationType.Web"/>) association level.
        /// </summary>
        protected AssociationType AssociationType {
            get { return MetaData.AssociationType; }
        }

        /// <summary>
        /// Gets the name of the SharePoint list/web containing the workflow association. This value is null if the control is hosting
        /// a workflow initiation form.
        /// </summary>
        protected string AssociationTargetName {
            get { return MetaData.AssociationTargetName; }
        }

        /// <summary>
        /// Gets a typed structure from the native data obtained from the server. This a convenience method that
        /// internally calls ConfigurationData.GetTypedData using the serialization mode determined from the configuration
        /// data in the Web.config file.
        /// </summary>
        protected TData GetDataAs<TData>() where TData : class {

            // GetData may hold empty native data, in which case GetTypedData returns null rather
            // than throwing.
            // Loading may use a different mode from saving: on an instantiation page the data was
            // written by the association form, so the association page's configured mode is used
            // to read it.
            return GetData().GetTypedData<TData>(GetSerializationModeForLoad());
        }

        /// <summary>
        /// Creates a ConfigurationData object using the given typed structure. This a convenience method that internally
        /// calls ConfigurationData.CreateUsingTypedData using the serialization mode determined from the configuration
        /// data in the Web.config file.
        /// </summary>
        protected ConfigurationData SaveDataAs<TData>(TData data) where TData : class {
            // Saving always uses this control's own mode, which can differ from the mode GetDataAs
            // reads with on instantiation pages.
            return ConfigurationData.CreateUsingTypedData<TData>(data, base.SerializationMode);
        }

        private SerializationMode GetSerializationModeForLoad() {
            SerializationMode serMode = base.SerializationMode;

            // Only instantiation pages switch modes; association and other pages load with the
            // same mode they save with.
            if (PageType == PageType.Instantiation) {
                SerializationMode? associationSerMode = WorkflowConfiguration.GetSerializationMode(WorkflowPage.WorkflowTemplate, PageType.Association);
                if (associationSerMode.HasValue) {
                    serMode = associationSerMode.Value;
                }
            }

            return serMode;
        }
    }
}
