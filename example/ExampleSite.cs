/*
 * Builds the in-memory SharePoint site that the example pages read, when ExampleHost.Start calls
 * Seed in the site's domain. Seed fills the static properties in dependency order: first the site
 * and content types, then the Approval template with its form properties, the lists and three
 * documents. After those come the associations, workflows, a modification and tasks, and last the
 * feature receiver. AddAssociation, AddItem and AddTask read those statics, so they work only once
 * the lists and template exist. Addresses turns the seeded ids into the page URLs that Program
 * prints.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;

namespace VALNOLIA.SharePoint.Workflow.Example
{
    /// <summary>The typed data the example forms save.</summary>
    [Serializable]
    public class ApprovalSettings
    {
        /// <summary>
        /// Seed stores instances of this class as association, start and modification data through
        /// CreateUsingTypedData.
        /// </summary>
        public string Approver { get; set; }

        public int Days { get; set; }
    }

    /// <summary>
    /// The in-memory site SharePoint would give, seeded when the application starts: lists, a workflow
    /// template naming the example forms, an association, a running workflow and its tasks.
    /// </summary>
    public static class ExampleSite
    {
        /// <summary>
        /// Fixed ids, so the template and the modification keep the same ids on every run.
        /// ModificationId also forms part of one template property key.
        /// </summary>
        public static readonly Guid TemplateId = new Guid("5f1c6c2e-3b7a-4c57-9a54-0d2b9e6f1a01");
        public static readonly Guid ModificationId = new Guid("9e0b8a61-7c2d-4f3e-8a1b-2c3d4e5f6a7b");
        public static readonly SPContentTypeId DocumentTypeId = new SPContentTypeId("0x0101");

        /// <summary>
        /// Set by Seed and then read by the helpers and by Addresses. Each stays null in a domain
        /// where Seed has not run.
        /// </summary>
        public static SPSite Site { get; private set; }
        public static SPWeb Web { get; private set; }
        public static SPList Documents { get; private set; }
        public static SPList Tasks { get; private set; }
        public static SPList History { get; private set; }
        public static SPWorkflowTemplate Approval { get; private set; }
        public static SPWorkflowAssociation Association { get; private set; }
        public static SPWorkflow Workflow { get; private set; }

        public static void Seed(string baseUrl)
        {
            Site = new SPSite(baseUrl);
            Web = Site.RootWeb;
            SPContext.HostSite = Site;

            // siteDocument is kept because the Documents list's own content type reuses its name.
            SPContentType siteDocument = Web.ContentTypes.Add(new SPContentType(DocumentTypeId, "Document"));
            Web.ContentTypes.Add(new SPContentType(new SPContentTypeId("0x0108"), "Task"));
            Web.ContentTypes.Add(new SPContentType(SPBuiltInContentTypeId.WorkflowTask, "Workflow Task"));

            // The template's properties name the form control and the texts for each kind of page.
            // A task type number or a modification id inside a key ties that value to that one
            // task type or modification.
            Approval = new SPWorkflowTemplate(TemplateId, "Approval");
            Approval["Association_FormUrl"] = "~/_controltemplates/AssociationForm.ascx";
            Approval["Association_New_HeaderText"] = "Add the Approval workflow";
            Approval["Association_HeaderText"] = "Change the Approval workflow";
            Approval["Association_ProgressText"] = "Saving the association...";
            Approval["Instantiation_FormUrl"] = "~/_controltemplates/StartForm.ascx";
            Approval["Instantiation_HeaderText"] = "Start the Approval workflow";
            Approval["Instantiation_ProgressText"] = "Starting the workflow...";
            Approval["Modification_FormUrl"] = "~/_controltemplates/ModificationForm.ascx";
            // The key holds the lowercase id as "Modification_" + id + "_HeaderText", so this
            // header text belongs to ModificationId alone.
            Approval["Modification_" + ModificationId.ToString().ToLower() + "_HeaderText"] = "Extend the approval";
            Approval["Task_FormUrl"] = "~/_controltemplates/TaskForm.ascx";
            // Carries task type 2, the type the Sign-off task gets from AddTask; Task_FormUrl
            // carries no number.
            Approval["Task_2_FormUrl"] = "~/_controltemplates/SignOffTaskForm.ascx";
            Approval["Task_HeaderText"] = "Edit the task";
            // Lists task types 1 and 2, which Task_1_NameText and Task_2_NameText name.
            Approval["Task_BulkIds"] = "1, 2";
            Approval["Task_1_NameText"] = "Review";
            Approval["Task_2_NameText"] = "Sign-off";
            Approval["BulkTask_FormUrl"] = "~/_controltemplates/BulkTaskForm.ascx";
            Approval["BulkTask_HeaderText"] = "Edit all open tasks";
            Web.WorkflowTemplates.Add(Approval);

            // Lists.Add returns the new list's id, and the indexer turns that id back into the
            // list.
            Documents = Web.Lists[Web.Lists.Add("Documents", "Documents of the site.", SPListTemplateType.DocumentLibrary)];
            Documents.ContentTypes.Add(new SPContentType(new SPContentTypeId("0x010100A1B2C3D4E5F60718293A4B5C6D7E8F90"), siteDocument.Name));
            Tasks = Web.Lists[Web.Lists.Add("Tasks", "Workflow tasks.", SPListTemplateType.Tasks)];
            Tasks.ContentTypes.Add(new SPContentType(new SPContentTypeId(SPBuiltInContentTypeId.WorkflowTask + "00B1C2D3E4F5061728394A5B6C7D8E9F0A"), "Workflow Task"));
            Tasks.ContentTypes.Add(new SPContentType(new SPContentTypeId("0x010800C1D2E3F405162738495A6B7C8D9E0F1A"), "Task"));
            History = Web.Lists[Web.Lists.Add("Workflow History", "Workflow history.", SPListTemplateType.WorkflowHistory)];
            // The announcements list is created but not kept.
            Web.Lists.Add("Announcements", "News of the site.", SPListTemplateType.GenericList);

            // Only the first document is kept, because every workflow below runs on it.
            SPListItem budget = AddItem(Documents, "Budget.xlsx", "Document");
            AddItem(Documents, "Plan.docx", "Document");
            AddItem(Documents, "Notes.txt", "Document");

            Association = AddAssociation("Approval", new ApprovalSettings { Approver = "manager", Days = 5 });
            Workflow = Site.WorkflowManager.StartWorkflow(budget, Association, ConfigurationData.CreateUsingTypedData(new ApprovalSettings { Approver = "manager", Days = 5 }).NativeData);
            // ModificationPage later finds this modification in the workflow's Modifications by
            // ModificationId.
            Workflow.Modifications.Add(new SPWorkflowModification(ModificationId, ModificationData.CreateUsingTypedData(new ApprovalSettings { Approver = "manager", Days = 5 }).NativeData));
            // Four tasks belong to Workflow: two open tasks of type 1, an open task of type 2 and
            // a completed task of type 1. The fifth uses the plain Task content type.
            AddTask("Review Budget.xlsx", Workflow, 1, "Workflow Task", false);
            AddTask("Check the figures of Budget.xlsx", Workflow, 1, "Workflow Task", false);
            AddTask("Sign off Budget.xlsx", Workflow, 2, "Workflow Task", false);
            AddTask("First review of Budget.xlsx", Workflow, 1, "Workflow Task", true);
            AddTask("Plain task on Budget.xlsx", Workflow, 1, "Task", false);

            // A second association on the same list is started with null data. Its one task
            // belongs to a different workflow of the same template.
            SPWorkflowAssociation other = AddAssociation("Second approval", new ApprovalSettings { Approver = "director", Days = 2 });
            AddTask("Review Budget.xlsx for the director", Site.WorkflowManager.StartWorkflow(budget, other, null), 1, "Workflow Task", false);

            // Activates the feature receiver last, with a feature scoped to the seeded site.
            new FeatureReceiver().FeatureActivated(new SPFeatureReceiverProperties { Feature = new SPFeature(Site) });
        }

        /// <summary>The address of each example page for the seeded data.</summary>
        public static string[] Addresses()
        {
            // Formats the list id in braces and upper case, as {XXXXXXXX-XXXX-...}. The task link
            // below uses Tasks.ID in the default format, without braces.
            string list = "List=" + Documents.ID.ToString("B").ToUpperInvariant();
            string root = Web.Url;
            return new[]
            {
                "Start page:                 " + root + "default.aspx",
                "Associate (add workflow):   " + root + "_layouts/AddWrkfl.aspx?" + list,
                "Start a workflow:           " + root + "_layouts/WSS3Workflow/InstantiationFormHost.aspx?" + list + "&ID=2&TemplateID=" + Association.Id,
                "Modify the running workflow:" + root + "_layouts/WSS3Workflow/ModificationFormHost.aspx?" + list + "&ID=1&WorkflowInstanceID=" + Workflow.InstanceId + "&ModificationID=" + ModificationId,
                "Edit a task:                " + root + "_layouts/WSS3Workflow/TaskFormHost.aspx?List=" + Tasks.ID + "&ID=1",
                "Bulk task list:             " + root + "_layouts/WSS3Workflow/BulkTaskList.aspx?" + list,
                "Edit all open Review tasks: " + root + "_layouts/WSS3Workflow/BulkTaskFormHost.aspx?" + list + "&AssocID=" + Association.Id + "&TaskType=1",
                "Documents (Edit Tasks menu):" + root + "Lists/Documents/AllItems.aspx"
            };
        }

        private static SPWorkflowAssociation AddAssociation(string name, ApprovalSettings settings)
        {
            // A list association of the Approval template that writes its tasks to Tasks and its
            // history to History. It allows manual starts and is attached to Documents.
            SPWorkflowAssociation association = SPWorkflowAssociation.CreateListAssociation(Approval, name, Tasks, History);
            association.AllowManual = true;
            association.AssociationData = ConfigurationData.CreateUsingTypedData(settings).NativeData;
            Documents.AddWorkflowAssociation(association);
            return association;
        }

        private static SPListItem AddItem(SPList list, string title, string contentType)
        {
            SPListItem item = list.AddItem();
            item["Title"] = title;
            item["ContentType"] = contentType;
            // Update stores the item once Title and ContentType are set.
            item.Update();
            return item;
        }

        private static void AddTask(string title, SPWorkflow workflow, int taskType, string contentType, bool completed)
        {
            // AddItem has already saved the item with its content type, so the task fields below
            // need a second Update.
            SPListItem task = AddItem(Tasks, title, contentType);
            task[SPBuiltInFieldId.TaskType] = taskType;
            // Stored as a string because TaskPage reads this field with a string cast and parses
            // it with new Guid.
            task[SPBuiltInFieldId.WorkflowInstanceID] = workflow.InstanceId.ToString();
            task[SPBuiltInFieldId.TaskDueDate] = new DateTime(2027, 1, 15);
            task[SPBuiltInFieldId.TaskStatus] = "Not Started";
            // These two fields are set by internal name, not by a built-in field id.
            task["WorkflowListId"] = Documents.ID;
            task["Completed"] = completed;
            task.Update();
        }
    }
}
