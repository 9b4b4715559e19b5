// Stand-in for Windows Workflow Foundation 3 (System.Workflow.Activities), which can't be had here:
// only the members this project calls, written from its callers.
using System;
using System.Workflow.ComponentModel;

namespace System.Workflow.Activities
{
    [Serializable]
    public class ExternalDataEventArgs : EventArgs
    {
        public ExternalDataEventArgs(Guid instanceId)
        {
            InstanceId = instanceId;
        }

        public Guid InstanceId { get; private set; }
    }

    /// <summary>An activity that waits for an event of a host service's interface.</summary>
    public class HandleExternalEventActivity : Activity
    {
        private readonly WorkflowParameterBindingCollection _parameterBindings = new WorkflowParameterBindingCollection();

        public virtual Type InterfaceType { get; set; }

        public virtual string EventName { get; set; }

        public WorkflowParameterBindingCollection ParameterBindings
        {
            get { return _parameterBindings; }
        }

        /// <summary>
        /// Hands the activity the arguments of its event, as the workflow runtime does when the event comes.
        /// </summary>
        public void RaiseEvent(ExternalDataEventArgs e)
        {
            OnInvoked(e);
        }

        protected virtual void OnInvoked(EventArgs e)
        {
        }
    }
}
