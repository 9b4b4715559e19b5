/*
 * Base class for a page that changes a running workflow. It reads the workflow from the
 * WorkflowInstanceID query value and the modification from ModificationID. The association,
 * template and metadata follow through the lazy LayoutWorkflowPage properties. A derived page
 * reads the current data with GetModificationData, then calls CommitModification or
 * CancelModification, each of which ends with a redirect.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Base class for pages that modify a running workflow. The workflow and the modification come
    /// from the WorkflowInstanceID and ModificationID query values.
    /// </summary>
    public abstract class ModificationPage : ListWorkflowPage
    {
        private SPWorkflow _workflow;

        protected SPWorkflow Workflow
        {
            // Loaded once a request. GetWorkflowAssociation depends on it, and through that so do
            // GetWorkflowTemplate and GetMetaData.
            get { return _workflow ?? (_workflow = new SPWorkflow(Web, QueryStringParser.GetParameter<Guid>("WorkflowInstanceID"))); }
        }

        protected SPWorkflowModification WorkflowModification
        {
            // Looked up again on each access, not cached.
            get { return Workflow.Modifications[QueryStringParser.GetParameter<Guid>("ModificationID")]; }
        }

        internal override SPWorkflowAssociation GetWorkflowAssociation()
        {
            return Workflow.ParentAssociation;
        }

        internal override SPWorkflowTemplate GetWorkflowTemplate()
        {
            return WorkflowAssociationInternal.BaseTemplate;
        }

        internal override WorkflowMetaData GetMetaData()
        {
            return new ModificationMetaData(WorkflowAssociationInternal.Name);
        }

        protected ModificationData GetModificationData()
        {
            return ModificationData.CreateUsingStringData(WorkflowModification.ContextData);
        }

        protected void CommitModification(ModificationData data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            // Shows GetProgressHtml while ModifyWorkflow runs. It then redirects to the Source
            // query value if one is present, otherwise to the list's default view.
            using (var longOperation = new SPLongOperation(this))
            {
                longOperation.LeadingHTML = GetProgressHtml();
                longOperation.Begin();

                Web.Site.WorkflowManager.ModifyWorkflow(Workflow, WorkflowModification, data.NativeData);

                longOperation.End(List.DefaultViewUrl, SPRedirectFlags.UseSource, Context, null);
            }
        }

        protected void CancelModification()
        {
            SPUtility.Redirect(List.DefaultViewUrl, SPRedirectFlags.UseSource, Context);
        }

        protected virtual string GetProgressHtml()
        {
            // Null by default; a derived page overrides this to show progress text.
            return null;
        }
    }
}
