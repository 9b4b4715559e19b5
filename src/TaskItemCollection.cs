using System.Collections.Generic;
using Microsoft.SharePoint;
using System.Collections;

namespace VALNOLIA.SharePoint.Workflow
{
    public class TaskItemCollection : IEnumerable<TaskItem>
    {
        private List<TaskItem> _innerList;

        public SPContentType TaskContentType { get; private set; }
        public bool AllowExtendedProperties { get; set; }

        public TaskItem this[int index]
        {
            get
            {
                // An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
                return _innerList[index];
            }
            set
            {
                _innerList[index] = value;
            }
        }

        public int Count
        {
            get
            {
                return _innerList.Count;
            }
        }

        /// <summary>
        /// Main constructor that takes the content type of the Task list as it's argument.  Can be added as teh argument of an event
        /// handler to provide easy access to the content-type of the task list in the desitnation web.
        /// </summary>
        /// <param name="taskContentType">A Microsoft.Sharepoint.SPContentType object specifying the content type of the Task list in the destination web.</param>
        public TaskItemCollection(SPContentType taskContentType)
        {
            _innerList = new List<TaskItem>();
            TaskContentType = taskContentType;
        }

        /// <summary>
        /// Creates a new task item in memory (not in the database) that populates from a list item with matching ID, with the same content
        /// type as the rest of the taskItem collection.  This is indended to be used in event handlers for generating task items you want
        /// to add to the database yourself.  In ItemAdded event handler, you should generally make sure to replace the ID of the existing task item
        /// due to the delay in the database.  Use the Id property to change it.  In the ItemDeleting event handler, you will generally not need to
        /// change the itemId, though you may need to set the DisplayName property to null if you have not added one.
        /// </summary>
        /// <param name="itemID">An integer identifying the list item containing the basic data from which to populate this task item.  Remember with ItemAdded, this is not always the same as the task item id in the database.</param>
        /// <returns>A new en-memory taskItem ready for further population from SPListItems.</returns>
        public TaskItem NewTaskItem(int itemID)
        {
            TaskItem newTaskItem = new TaskItem(itemID, TaskContentType);
            // The flag is copied once when the task is made, so changing AllowExtendedProperties
            // later leaves tasks already in the collection as they were.
            newTaskItem.AllowExtendedProperties = this.AllowExtendedProperties;
            // Creating a task also adds it, so Count grows by one on every call.
            this.Add(newTaskItem);
            return newTaskItem;
        }

        #region IEnumerable<TaskItem> Members

        public IEnumerator<TaskItem> GetEnumerator()
        {
            // This is the list's own enumerator, so adding a task while enumerating throws
            // InvalidOperationException.
            return _innerList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Goes through the generic enumerator so both forms walk the same list.
            return GetEnumerator();
        }

        #endregion

        internal void Add(TaskItem item)
        {
            // No duplicate or null check; the same task can be added twice.
            _innerList.Add(item);
        }



        internal TaskItem NewTaskItem(int id, string displayName, SPListItem listItem, Hashtable extendedProperties)
        {
            TaskItem newTaskItem = new TaskItem(id, displayName, listItem, extendedProperties);
            // This overload does not pass TaskContentType; the task gets only what the caller
            // supplies.
            newTaskItem.AllowExtendedProperties = this.AllowExtendedProperties;
            Add(newTaskItem);
            return newTaskItem;
        }
    }
}
