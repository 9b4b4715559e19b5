/*
 * Calls library code as a workflow author's code and the SharePoint runtime would, on objects
 * created in each test. Activation gives the typed association and start data to an activity. The
 * designer exposes that data as bindable properties. The feature receiver adds and removes its
 * SafeControl entry, and repeated calls leave no extra entries. The serialization mode lookup
 * reads template keys named by page type.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Xml;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using VALNOLIA.SharePoint.Workflow.Activities;
using VALNOLIA.SharePoint.Workflow.Activities.Design;
using VALNOLIA.SharePoint.Workflow.Example;
using Xunit;

namespace VALNOLIA.SharePoint.Workflow.Tests
{
    /// <summary>What a workflow author's code and SharePoint call outside the pages.</summary>
    public class WorkflowAuthorTests
    {
        /// <summary>
        /// Builds fresh Documents and Tasks lists and a template whose association pages use
        /// associationMode. It stores association data serialized in that same mode, adds one
        /// document and starts the workflow on it with startData.
        /// </summary>
        private static SPWorkflow StartApproval(SPSite site, string associationMode, string startData)
        {
            SPWeb web = site.RootWeb;
            SPWorkflowTemplate template = new SPWorkflowTemplate(Guid.NewGuid(), "Approval");
            template["Association_SerializationMode"] = associationMode;
            SPList documents = web.Lists[web.Lists.Add("Documents", "", SPListTemplateType.DocumentLibrary)];
            SPList tasks = web.Lists[web.Lists.Add("Tasks", "", SPListTemplateType.Tasks)];
            SPWorkflowAssociation association = SPWorkflowAssociation.CreateListAssociation(template, "Approval", tasks, tasks);
            association.AssociationData = ConfigurationData.CreateUsingTypedData(new ApprovalSettings { Approver = "ann", Days = 2 }, EnumUtils.SafeParseEnum<SerializationMode>(associationMode)).NativeData;
            documents.AddWorkflowAssociation(association);
            SPListItem item = documents.AddItem();
            item.Update();
            return site.WorkflowManager.StartWorkflow(item, association, startData);
        }

        [Fact]
        public void ActivatedWorkflowReceivesTypedAssociationAndStartData()
        {
            // Association data is binary while the start data uses the default mode. The activity
            // must decode each in its own mode, giving approver "ann" and 7 days.
            SPWorkflow workflow = StartApproval(new SPSite("http://127.0.0.1"), "Binary", ConfigurationData.CreateUsingTypedData(new ApprovalSettings { Approver = "bob", Days = 7 }).NativeData);
            OnWorkflowActivated activity = new OnWorkflowActivated { AssociationDataType = typeof(ApprovalSettings), InstantiationDataType = typeof(ApprovalSettings) };

            activity.RaiseEvent(new SPActivationEventArgs(new SPWorkflowActivationProperties(workflow)));

            Assert.Equal(workflow.InstanceId, activity.WorkflowId);
            Assert.Same(workflow, activity.WorkflowProperties.Workflow);
            Assert.Equal("ann", ((ApprovalSettings)activity.GetVirtualProperty(OnWorkflowActivated.AssociationDataProperty)).Approver);
            Assert.Equal(7, ((ApprovalSettings)activity.GetVirtualProperty(OnWorkflowActivated.InstantiationDataProperty)).Days);

            OnWorkflowActivated untyped = new OnWorkflowActivated();
            untyped.RaiseEvent(new SPActivationEventArgs(new SPWorkflowActivationProperties(workflow)));
            // With no data types set, activation adds no parameter bindings.
            Assert.Empty(untyped.ParameterBindings);
        }

        [Fact]
        public void DesignerOffersTheTypedDataAsBindableProperties()
        {
            OnWorkflowActivated activity = new OnWorkflowActivated { AssociationDataType = typeof(ApprovalSettings) };
            IDesigner designer = new OnWorkflowActivatedDesigner();
            designer.Initialize(activity);
            Hashtable properties = new Hashtable();

            ((IDesignerFilter)designer).PreFilterProperties(properties);

            PropertyDescriptor association = (PropertyDescriptor)properties[OnWorkflowActivated.AssociationDataProperty];
            // Only AssociationDataType is set, so only the association property is offered.
            Assert.False(properties.ContainsKey(OnWorkflowActivated.InstantiationDataProperty));
            Assert.Equal(typeof(ApprovalSettings), association.PropertyType);
            ActivityBind bind = new ActivityBind("Workflow1", "settings");
            // The property must hold an ActivityBind and return that same instance.
            association.SetValue(activity, bind);
            Assert.Same(bind, association.GetValue(activity));
        }

        [Fact]
        public void FeatureRegistersTheSafeControlOnceAndRemovesIt()
        {
            SPSite site = new SPSite("http://127.0.0.1");
            SPFeatureReceiverProperties properties = new SPFeatureReceiverProperties { Feature = new SPFeature(site) };
            XmlDocument config = site.WebApplication.WebConfig;

            new FeatureReceiver().FeatureActivated(properties);
            // The second activation must not add a second SafeControl.
            new FeatureReceiver().FeatureActivated(properties);

            XmlNodeList safeControls = config.SelectNodes("configuration/SharePoint/SafeControls/SafeControl");
            Assert.Equal(1, safeControls.Count);
            Assert.StartsWith("VALNOLIA.SharePoint.Workflow, Version=1.0.0.0", safeControls[0].Attributes["Assembly"].Value);

            new FeatureReceiver().FeatureDeactivating(properties);
            // Deactivating twice must leave no config modifications and no SafeControl entries.
            new FeatureReceiver().FeatureDeactivating(properties);
            Assert.Empty(site.WebApplication.WebConfigModifications);
            Assert.Equal(0, config.SelectNodes("configuration/SharePoint/SafeControls/SafeControl").Count);
        }

        [Fact]
        public void SerializationModeIsLookedUpByPageTypeAndRefusesUnknownNames()
        {
            SPWorkflowTemplate template = new SPWorkflowTemplate(Guid.NewGuid(), "Approval");
            // A missing key gives null.
            Assert.Null(WorkflowConfiguration.GetSerializationMode(template, PageType.Task));
            template["Task_SerializationMode"] = "Binary";
            Assert.Equal(SerializationMode.Binary, WorkflowConfiguration.GetSerializationMode(template, PageType.Task));
            template["Task_SerializationMode"] = "binary";
            // Name matching is case-sensitive, so "binary" is refused with this message.
            Assert.Equal("SerializationMode binary not defined", Assert.Throws<WorkflowException>(() => WorkflowConfiguration.GetSerializationMode(template, PageType.Task)).Message);
        }
    }
}
