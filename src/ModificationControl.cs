using System;
using System.Diagnostics.CodeAnalysis;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Base class for modification user interface controls.
    /// </summary>
    ///  <demonstrates>
    /// DefiningYourOwnConfigurationControls
    /// </demonstrates>
    /// <publishes>
    /// ModificationControl
    /// </publishes>
    public abstract class ModificationControl : WorkflowDataControl<ModificationData, ModificationMetaData>
    {
        /// <summary>
        /// Gets the data in this modification control as a strongly-typed object.
        /// </summary>
        /// <typeparam name="TData">Type the modification data must be deserialized to.</typeparam>
        /// <returns>The object.</returns>
        protected TData GetDataAs<TData>() where TData : class
        {
            // Deserialized with the control's SerializationMode. SaveDataAs must use the same mode
            // for the data to round-trip.
            return this.GetData().GetTypedData<TData>(this.SerializationMode);
        }

        /// <summary>
        /// Creates ModificationData from a strongly-typed object.
        /// </summary>
        /// <typeparam name="TData">The type of the object.</typeparam>
        /// <param name="data">The data to serialize.</param>
        /// <returns>ModificationData.</returns>
        protected ModificationData SaveDataAs<TData>(TData data) where TData : class
        {
            // The result can be read back with GetDataAs using the same TData.
            return ModificationData.CreateUsingTypedData<TData>(data, this.SerializationMode);
        }
    }
}
