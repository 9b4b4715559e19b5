namespace VALNOLIA.SharePoint.Workflow {
    using System;

    /// <summary>
    /// Represents the data used in typed and native association and initiation
    /// interactions to communicate between the server and the client and to
    /// persist the workflow data. The data is held in its native (serialized) form.
    /// </summary>
    public sealed class ConfigurationData {

        private string _nativeData;

        /// <summary>
        /// Gets the native data.
        /// </summary>
        public string NativeData {
            get { return _nativeData; }
        }

        private ConfigurationData(string nativeData) {
            _nativeData = nativeData;
        }

        /// <summary>
        /// Assigns a typed structure into the native data representation using the default serialization mode (XML).
        /// </summary>
        public void AssignTypedData<TData>(TData data) where TData : class {
            AssignTypedData<TData>(data, SerializationMode.Xml);
        }

        /// <summary>
        /// Assigns a native string to the the native data representation. This method is used in native scenarios
        /// to put serialized information in the structured object.
        /// </summary>
        public void AssignNativeData(string data) {
            _nativeData = data;
        }

        /// <summary>
        /// Assigns a typed structure into the native data representation using the specified serialization mode.
        /// </summary>
        public void AssignTypedData<TData>(TData data, SerializationMode serializationMode) where TData : class {
            // Any mode other than Xml is treated as Base64, so new SerializationMode values would
            // silently serialize as Base64.
            _nativeData = (SerializationMode.Xml == serializationMode)
                ? WorkflowDataSerializer.SerializeToXmlString<TData>(data)
                : WorkflowDataSerializer.SerializeToBase64String<TData>(data);
        }

        /// <summary>
        /// Gets a typed reference from the native data.
        /// </summary>
        public TData GetTypedData<TData>() where TData : class {
            return GetTypedData<TData>(SerializationMode.Xml);
        }

        /// <summary>
        /// Gets a typed reference from the native data.
        /// </summary>
        public TData GetTypedData<TData>(SerializationMode serializationMode) where TData : class {
            
            // Both null and empty native data give null instead of being passed to the
            // deserializer.
            if (string.IsNullOrEmpty(_nativeData)) return null;			

            // The mode must match the one used when the data was written; reading XML as Base64 or
            // the reverse fails in the deserializer.
            return (SerializationMode.Xml == serializationMode)
                ? WorkflowDataSerializer.DeserializeFromXmlString<TData>(_nativeData)
                : WorkflowDataSerializer.DeserializeFromBase64String<TData>(_nativeData);
        }

        /// <summary>
        /// Creates a ConfigurationData object using an string representing the serialized form of ConfigurationData.
        /// </summary>
        public static ConfigurationData CreateUsingStringData(string nativeData) {			
            // The string is stored as given, including null; no validation happens until it is
            // deserialized.
            return new ConfigurationData(nativeData);
        }

        /// <summary>
        /// Creates a ConfigurationData using the default serialization mode (XML) from a typed object.
        /// </summary>
        public static ConfigurationData CreateUsingTypedData<TData>(TData data) where TData : class {
            return CreateUsingTypedData<TData>(data, SerializationMode.Xml);
        }

        /// <summary>
        /// Creates a ConfigurationData using the specified serialization mode from a typed object.
        /// </summary>
        public static ConfigurationData CreateUsingTypedData<TData>(TData data, SerializationMode serializationMode) where TData : class {

            // Null is rejected here, while AssignTypedData passes null straight to the serializer.
            if (data == null) throw new ArgumentNullException("data");

            return (serializationMode == SerializationMode.Xml)
                   ? new ConfigurationData(WorkflowDataSerializer.SerializeToXmlString<TData>(data))
                   : new ConfigurationData(WorkflowDataSerializer.SerializeToBase64String<TData>(data));
        }
    }
}
