using System;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Base class of the workflow pages served from the layouts folder. The derived page tells which
    /// template, association and metadata it works on; each is read once a request.
    /// </summary>
    public abstract class LayoutWorkflowPage : LayoutsPageBase, IWorkflowPage
    {
        private SPWorkflowTemplate _workflowTemplate;
        private SPWorkflowAssociation _workflowAssociation;
        private WorkflowMetaData _workflowMetaData;

        internal abstract SPWorkflowTemplate GetWorkflowTemplate();

        internal abstract SPWorkflowAssociation GetWorkflowAssociation();

        internal abstract WorkflowMetaData GetMetaData();

        protected SPWorkflowTemplate WorkflowTemplateInternal
        {
            get { return _workflowTemplate ?? (_workflowTemplate = GetWorkflowTemplate()); }
        }

        protected SPWorkflowAssociation WorkflowAssociationInternal
        {
            get { return _workflowAssociation ?? (_workflowAssociation = GetWorkflowAssociation()); }
        }

        public WorkflowMetaData WorkflowMetaData
        {
            get { return _workflowMetaData ?? (_workflowMetaData = GetMetaData()); }
        }

        public SPWorkflowTemplate WorkflowTemplate
        {
            get { return WorkflowTemplateInternal; }
        }

        public SPWorkflowAssociation WorkflowAssociation
        {
            get { return WorkflowAssociationInternal; }
        }

        /// <summary>
        /// True on the first request of the page, false on a postback.
        /// </summary>
        public virtual bool IsInitialLoad
        {
            get { return !IsPostBack; }
        }

        /// <summary>
        /// Gets or sets which master page the page uses; None keeps the one the markup names.
        /// </summary>
        public MasterPageMode MasterPageMode { get; set; }

        protected override void OnPreInit(EventArgs e)
        {
            if (MasterPageMode == MasterPageMode.Site)
                MasterPageFile = Web.MasterUrl;
            else if (MasterPageMode == MasterPageMode.Application)
                MasterPageFile = "~/_layouts/application.master";

            base.OnPreInit(e);
        }
    }
}
