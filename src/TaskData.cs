using System.Collections;
using Microsoft.SharePoint;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// The data of the one task a task form edits.
    /// </summary>
    public class TaskData : TaskItem
    {
        internal TaskData(int id, string displayName, SPListItem listItem, Hashtable extendedProperties)
            : base(id, displayName, listItem, extendedProperties)
        {
        }
    }
}
