/*
 * Holds workflow modification data as a native string and converts it to and from typed objects
 * through WorkflowDataSerializer, using XML by default and Base64 when asked. Instances are
 * created only through the static factories, and the stored data can be replaced later through the
 * Assign methods.
 */
using System;

namespace VALNOLIA.SharePoint.Workflow
{
    public sealed class ModificationData
    {
        /// <summary>
        /// Mutable through the Assign methods; null or empty means there is no data, which
        /// GetTypedData returns as null.
        /// </summary>
        private string _nativeData;

        public string NativeData
        {
            get { return _nativeData; }
        }

        private ModificationData(string nativeData)
        {
            _nativeData = nativeData;
        }

        public void AssignNativeData(string nativeData)
        {
            _nativeData = nativeData;
        }

        public void AssignTypedData<TData>(TData data)
            where TData : class
        {
            AssignTypedData(data, SerializationMode.Xml);
        }

        public void AssignTypedData<TData>(TData data, SerializationMode serializationMode)
            where TData : class
        {
            // Unlike CreateUsingTypedData, this method does not reject a null data argument.
            _nativeData = (serializationMode == SerializationMode.Xml)
                ? WorkflowDataSerializer.SerializeToXmlString(data)
                : WorkflowDataSerializer.SerializeToBase64String(data);
        }

        public TData GetTypedData<TData>()
            where TData : class
        {
            return GetTypedData<TData>(SerializationMode.Xml);
        }

        public TData GetTypedData<TData>(SerializationMode serializationMode)
            where TData : class
        {
            // Returns null for missing data instead of passing an empty string to the serializer.
            if (string.IsNullOrEmpty(_nativeData))
                return null;

            // The mode must match the mode the data was stored with, since XML text and Base64
            // text are read differently.
            return (serializationMode == SerializationMode.Xml)
                ? WorkflowDataSerializer.DeserializeFromXmlString<TData>(_nativeData)
                : WorkflowDataSerializer.DeserializeFromBase64String<TData>(_nativeData);
        }

        public static ModificationData CreateUsingStringData(string data)
        {
            return new ModificationData(data);
        }

        public static ModificationData CreateUsingTypedData<TData>(TData data)
            where TData : class
        {
            return CreateUsingTypedData(data, SerializationMode.Xml);
        }

        public static ModificationData CreateUsingTypedData<TData>(TData data, SerializationMode serializationMode)
            where TData : class
        {
            // Null is rejected before serializing, so a factory-built instance always starts from
            // serialized data.
            if (data == null)
                throw new ArgumentNullException("data");

            return (serializationMode == SerializationMode.Xml)
                ? new ModificationData(WorkflowDataSerializer.SerializeToXmlString(data))
                : new ModificationData(WorkflowDataSerializer.SerializeToBase64String(data));
        }
    }
}
