using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.SharePoint;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// One workflow task as a form edits it: new field values and extended properties are kept
    /// apart from the list item, with flags telling which of them changed.
    /// </summary>
    public class TaskItem
    {
        private readonly SPListItem _listItem;
        private readonly Dictionary<Guid, object> _contentTypeFieldValues = new Dictionary<Guid, object>();

        public TaskItem(int itemID, SPContentType taskContentType)
            : this(itemID, null, null, new Hashtable())
        {
            TaskContentType = taskContentType;
        }

        internal TaskItem(int id, string displayName, SPListItem listItem, Hashtable extendedProperties)
        {
            ListItemId = id;
            DisplayName = displayName;
            _listItem = listItem;
            ExtendedProperties = extendedProperties;
        }

        public int ListItemId { get; set; }

        public string DisplayName { get; set; }

        public SPContentType TaskContentType { get; private set; }

        public bool AllowExtendedProperties { get; set; }

        public Dictionary<Guid, object> ContentTypeFieldValues
        {
            get { return _contentTypeFieldValues; }
        }

        public bool ContentTypePropertiesChanged { get; private set; }

        public Hashtable ExtendedProperties { get; private set; }

        public bool ExtendedPropertiesChanged { get; private set; }

        /// <summary>
        /// Gets a field's new value, else the list item's; setting one keeps it as changed.
        /// </summary>
        public object this[Guid fieldId]
        {
            get
            {
                object value;
                if (_contentTypeFieldValues.TryGetValue(fieldId, out value))
                    return value;
                return _listItem == null ? null : _listItem[fieldId];
            }
            set
            {
                _contentTypeFieldValues[fieldId] = value;
                ContentTypePropertiesChanged = true;
            }
        }

        public void SetExtendedProperty(string name, object value)
        {
            if (!AllowExtendedProperties)
                throw new WorkflowException("The task's content type does not allow extended properties.");
            ExtendedProperties[name] = value;
            ExtendedPropertiesChanged = true;
        }

        /// <summary>
        /// Marks the task as unchanged, once its changes have been written.
        /// </summary>
        public void ResetStatus()
        {
            ContentTypePropertiesChanged = false;
            ExtendedPropertiesChanged = false;
        }
    }
}
