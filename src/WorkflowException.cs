using System;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Raised when a workflow page, control or its configuration is used in a way it does not support.
    /// </summary>
    [Serializable]
    public class WorkflowException : Exception
    {
        public WorkflowException(string message)
            : base(message)
        {
        }
    }
}
