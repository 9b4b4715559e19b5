// Stand-in for SharePoint's workflow object model (namespace Microsoft.SharePoint.Workflow), which no registry
// serves: templates, associations and running workflows kept in memory, written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Workflow.Activities;

namespace Microsoft.SharePoint.Workflow
{
    /// <summary>A workflow template and its metadata.</summary>
    public class SPWorkflowTemplate
    {
        private readonly Hashtable _metadata = new Hashtable();

        public SPWorkflowTemplate(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>A metadata value of the template, or null.</summary>
        public object this[string property]
        {
            get { return _metadata[property]; }
            set { _metadata[property] = value; }
        }
    }

    public class SPWorkflowTemplateCollection : KeyedCollection<Guid, SPWorkflowTemplate>
    {
        protected override Guid GetKeyForItem(SPWorkflowTemplate item)
        {
            return item.Id;
        }
    }

    /// <summary>A template associated with a list, a site content type or a list content type.</summary>
    public class SPWorkflowAssociation
    {
        private readonly Hashtable _properties = new Hashtable();

        private SPWorkflowAssociation(SPWorkflowTemplate baseTemplate, string name)
        {
            Id = Guid.NewGuid();
            BaseTemplate = baseTemplate;
            Name = name;
        }

        public static SPWorkflowAssociation CreateListAssociation(SPWorkflowTemplate baseTemplate, string name, SPList taskList, SPList historyList)
        {
            SPWorkflowAssociation association = new SPWorkflowAssociation(baseTemplate, name);
            association.SetTaskList(taskList);
            association.SetHistoryList(historyList);
            return association;
        }

        public static SPWorkflowAssociation CreateListContentTypeAssociation(SPWorkflowTemplate baseTemplate, string name, SPList taskList, SPList historyList)
        {
            return CreateListAssociation(baseTemplate, name, taskList, historyList);
        }

        public static SPWorkflowAssociation CreateSiteContentTypeAssociation(SPWorkflowTemplate baseTemplate, string name, string taskListTitle, string historyListTitle)
        {
            return new SPWorkflowAssociation(baseTemplate, name) { TaskListTitle = taskListTitle, HistoryListTitle = historyListTitle };
        }

        public Guid Id { get; private set; }

        public string Name { get; set; }

        public bool AutoStartCreate { get; set; }

        public bool AutoStartChange { get; set; }

        public bool AllowManual { get; set; }

        public string AssociationData { get; set; }

        public Guid TaskListId { get; private set; }

        public Guid HistoryListId { get; private set; }

        public string TaskListTitle { get; set; }

        public string HistoryListTitle { get; set; }

        public SPWorkflowTemplate BaseTemplate { get; private set; }

        public SPList ParentList { get; internal set; }

        public SPContentType ParentContentType { get; internal set; }

        /// <summary>A property of the association itself, or null.</summary>
        public object this[string property]
        {
            get { return _properties[property]; }
            set { _properties[property] = value; }
        }

        public void SetTaskList(SPList list)
        {
            TaskListId = list.ID;
            TaskListTitle = list.Title;
        }

        public void SetHistoryList(SPList list)
        {
            HistoryListId = list.ID;
            HistoryListTitle = list.Title;
        }

        public override bool Equals(object obj)
        {
            SPWorkflowAssociation other = obj as SPWorkflowAssociation;
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }

    public class SPWorkflowAssociationCollection : KeyedCollection<Guid, SPWorkflowAssociation>
    {
        /// <summary>The association with that id on the item's list, else on the item's content type, or null.</summary>
        public static SPWorkflowAssociation GetAssociationForListItemById(SPListItem item, Guid associationId)
        {
            if (item.ParentList.WorkflowAssociations.Contains(associationId))
                return item.ParentList.WorkflowAssociations[associationId];
            SPContentType contentType = item.ContentType;
            return contentType != null && contentType.WorkflowAssociations.Contains(associationId) ? contentType.WorkflowAssociations[associationId] : null;
        }

        internal void Update(SPWorkflowAssociation association)
        {
            if (Contains(association.Id))
                SetItem(IndexOf(this[association.Id]), association);
            else
                Add(association);
        }

        protected override Guid GetKeyForItem(SPWorkflowAssociation item)
        {
            return item.Id;
        }
    }

    public class SPWorkflowModification
    {
        public SPWorkflowModification(Guid id, string contextData)
        {
            Id = id;
            ContextData = contextData;
        }

        public Guid Id { get; private set; }

        public string ContextData { get; private set; }
    }

    public class SPWorkflowModificationCollection : KeyedCollection<Guid, SPWorkflowModification>
    {
        protected override Guid GetKeyForItem(SPWorkflowModification item)
        {
            return item.Id;
        }
    }

    /// <summary>A workflow running on an item; a new instance of it is a copy of the one the workflow manager keeps.</summary>
    public class SPWorkflow
    {
        internal SPWorkflow(SPListItem item, SPWorkflowAssociation association, string initiationData)
        {
            InstanceId = Guid.NewGuid();
            ParentItem = item;
            ParentAssociation = association;
            InitiationData = initiationData;
            Modifications = new SPWorkflowModificationCollection();
        }

        public SPWorkflow(SPWeb web, Guid instanceId)
        {
            SPWorkflow running = web.Site.WorkflowManager.Find(instanceId);
            InstanceId = running.InstanceId;
            ParentItem = running.ParentItem;
            ParentAssociation = running.ParentAssociation;
            InitiationData = running.InitiationData;
            Modifications = running.Modifications;
            ModificationData = running.ModificationData;
        }

        public Guid InstanceId { get; private set; }

        public Guid AssociationId
        {
            get { return ParentAssociation.Id; }
        }

        public SPWorkflowAssociation ParentAssociation { get; private set; }

        public SPListItem ParentItem { get; private set; }

        /// <summary>The start data the workflow was started with.</summary>
        public string InitiationData { get; private set; }

        public SPWorkflowModificationCollection Modifications { get; private set; }

        /// <summary>The data of the last modification handed to the workflow.</summary>
        public string ModificationData { get; internal set; }
    }

    /// <summary>Starts workflows and keeps them, and hands them their modifications.</summary>
    public class SPWorkflowManager
    {
        private readonly Dictionary<Guid, SPWorkflow> _workflows = new Dictionary<Guid, SPWorkflow>();

        public SPWorkflow StartWorkflow(SPListItem item, SPWorkflowAssociation association, string eventData)
        {
            SPWorkflow workflow = new SPWorkflow(item, association, eventData);
            _workflows.Add(workflow.InstanceId, workflow);
            return workflow;
        }

        public void ModifyWorkflow(SPWorkflow workflow, SPWorkflowModification modification, string contextData)
        {
            if (!workflow.Modifications.Contains(modification.Id))
                throw new ArgumentException("The workflow offers no modification " + modification.Id + ".");
            // In this stub a modification only stores its data on the kept workflow, whereas in
            // SharePoint it is delivered to the running workflow as an event.
            Find(workflow.InstanceId).ModificationData = contextData;
        }

        public IList<SPWorkflow> GetItemWorkflows(SPListItem item)
        {
            return _workflows.Values.Where(w => w.ParentItem.ParentList.ID == item.ParentList.ID && w.ParentItem.ID == item.ID).ToList();
        }

        internal SPWorkflow Find(Guid instanceId)
        {
            SPWorkflow workflow;
            if (!_workflows.TryGetValue(instanceId, out workflow))
                throw new ArgumentException("No workflow " + instanceId + " is running.");
            return workflow;
        }
    }

    /// <summary>Reads and alters a task item's extended properties.</summary>
    public static class SPWorkflowTask
    {
        private const string ExtendedPropertiesField = "ExtendedProperties";

        /// <summary>
        /// In this stub the field holds a Hashtable and a copy of it is returned, whereas
        /// SharePoint keeps the properties in the field as text, which this method parses.
        /// </summary>
        public static Hashtable GetExtendedPropertiesAsHashtable(SPListItem task)
        {
            Hashtable properties = task[ExtendedPropertiesField] as Hashtable;
            return properties == null ? new Hashtable() : (Hashtable)properties.Clone();
        }

        /// <summary>
        /// In this stub fSynchronous is ignored and the result is always true. In SharePoint the
        /// flag chooses whether the call waits for the workflow to take the change.
        /// </summary>
        public static bool AlterTask(SPListItem task, Hashtable htData, bool fSynchronous)
        {
            Hashtable properties = GetExtendedPropertiesAsHashtable(task);
            foreach (DictionaryEntry entry in htData)
                properties[entry.Key] = entry.Value;
            task[ExtendedPropertiesField] = properties;
            task.Update();
            return true;
        }
    }

    /// <summary>What a workflow receives when it is activated.</summary>
    public class SPWorkflowActivationProperties
    {
        public SPWorkflowActivationProperties(SPWorkflow workflow)
        {
            Workflow = workflow;
            AssociationData = workflow.ParentAssociation.AssociationData;
            InitiationData = workflow.InitiationData;
        }

        public SPWorkflow Workflow { get; private set; }

        public string AssociationData { get; private set; }

        public string InitiationData { get; private set; }
    }

    [Serializable]
    public class SPActivationEventArgs : ExternalDataEventArgs
    {
        public Guid workflowId;
        public SPWorkflowActivationProperties properties;

        public SPActivationEventArgs(SPWorkflowActivationProperties properties)
            : base(properties.Workflow.InstanceId)
        {
            workflowId = properties.Workflow.InstanceId;
            this.properties = properties;
        }
    }

    /// <summary>The host service whose events SharePoint workflows wait for.</summary>
    public interface ISharePointService
    {
    }
}
