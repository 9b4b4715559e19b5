/*
 * Holds a name, an integer task type and an association Guid, all set once by the constructor and
 * exposed only through getters, so they cannot change afterwards.
 */
using System;

namespace VALNOLIA.SharePoint.Workflow
{
    public class BulkTaskDefinition
    {
        private string _name;
        private int _taskType;
        private Guid _assocId;

        public string Name
        {
            get { return _name; }
        }

        public int TaskType
        {
            get { return _taskType; }
        }

        public Guid AssocId
        {
            get { return _assocId; }
        }

        /// <summary>
        /// Stores the arguments as given, without checks, so a null name is kept and returned by
        /// Name.
        /// </summary>
        public BulkTaskDefinition(string name, int taskType, Guid assocId)
        {
            _name = name;
            _taskType = taskType;
            _assocId = assocId;
        }
    }
}
