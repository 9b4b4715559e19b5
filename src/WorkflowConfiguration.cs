using System.Linq;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Utility class for reading configuration information from workflow definition files.
    /// </summary>
    /// <remarks>
    /// Values are read from the workflow template's properties. The key is built from the page type,
    /// an optional placeholder type, the location and the data type, as "PAGETYPE_PLACEHOLDERTYPE_LocationDataType".
    /// A lookup can fall back to the key without the placeholder type when nothing is found.
    /// </remarks>
    public static class WorkflowConfiguration
    {
        internal const string DataTypeText = "Text";
        internal const string DataTypeUrl = "Url";
        internal const string DataTypeSerializationMode = "SerializationMode";

        /// <summary>
        /// Returns the SerializationMode to use with the specified workflow definition and page.
        /// </summary>
        /// <param name="template">Workflow template to examine.</param>
        /// <param name="pageType">Page type to look up in the workflow definition.</param>
        /// <returns>SerializationMode. If no placeholder entry found, null is returned.</returns>
        public static SerializationMode? GetSerializationMode(SPWorkflowTemplate template, PageType pageType)
        {
            // With an empty placeholder type and location, the key becomes
            // "PAGETYPE_SerializationMode".
            string serMode = LookupMetadata(template, pageType, string.Empty, string.Empty, DataTypeSerializationMode, false);
            return string.IsNullOrEmpty(serMode) ? (SerializationMode?)null : EnumUtils.SafeParseEnum<SerializationMode>(serMode);
        }

        /// <summary>
        /// Tries the key with the placeholder type first. If that is empty and fallback is
        /// requested, it retries without the placeholder type.
        /// </summary>
        internal static string LookupMetadata(SPWorkflowTemplate template, PageType pageType, string placeHolderType, string location, string dataType, bool fallbackToNoPlaceHolderType)
        {
            string result = LookupMetadataInternal(template, pageType, placeHolderType, location, dataType, true);
            if (string.IsNullOrEmpty(result) && fallbackToNoPlaceHolderType)
            {
                result = LookupMetadataInternal(template, pageType, placeHolderType, location, dataType, false);
            }
            return result;
        }

        private static string LookupMetadataInternal(SPWorkflowTemplate template, PageType pageType, string placeHolderType, string location, string dataType, bool includePlaceHolderType)
        {
            StringBuilder key = new StringBuilder();
            // For example, pageType Task, placeholder "X", location "Top" and dataType "Text" give
            // "Task_X_TopText". Without the placeholder type the key is "Task_TopText".
            key.AppendFormat("{0}_", pageType.ToString());
            if (includePlaceHolderType && !string.IsNullOrEmpty(placeHolderType))
            {
                key.AppendFormat("{0}_", placeHolderType);
            }
            key.Append(location);
            key.Append(dataType);
            // A missing property yields null, which LookupMetadata treats as not found.
            return (string)template[key.ToString()];
        }
    }
}
