/*
 * Base page for starting a workflow on a SharePoint list item; the template ID comes from the
 * query string and the item from the current SPContext. It resolves the workflow association for
 * that item and template, derives the names used for the page metadata, and gives derived pages
 * CommitInstantiation and CancelInstantiation. Both of these redirect with
 * SPRedirectFlags.UseSource, with the list's default view as the target URL. Derived pages may
 * override GetProgressHtml to show markup while the workflow is being started.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WebControls;

namespace VALNOLIA.SharePoint.Workflow
{
    public abstract class InstantiationPage : ListWorkflowPage
    {
        protected string WorkflowName
        {
            get { return WorkflowAssociationInternal.Name; }
        }

        protected AssociationType AssociationType
        {
            get
            {
                // A parent content type takes precedence; without one the association counts as a
                // list association.
                return WorkflowAssociationInternal.ParentContentType != null
                    ? AssociationType.ContentType
                    : AssociationType.List;
            }
        }

        protected string AssociationTargetName
        {
            get
            {
                var association = WorkflowAssociationInternal;
                // Uses the same rule as AssociationType: the content type name when present,
                // otherwise the list title.
                return association.ParentContentType != null
                    ? association.ParentContentType.Name
                    : association.ParentList.Title;
            }
        }

        protected string ListItemTitle
        {
            get { return ListItem.Title; }
        }

        private Guid TemplateID
        {
            get { return QueryStringParser.GetParameter<Guid>("TemplateID"); }
        }

        private Guid ListID
        {
            get { return QueryStringParser.GetParameter<Guid>("List"); }
        }

        private int ListItemID
        {
            get { return QueryStringParser.GetParameter<int>("ID"); }
        }

        private string Source
        {
            get { return QueryStringParser.GetParameter<string>("Source"); }
        }

        private SPListItem ListItem
        {
            get { return SPContext.Current.ListItem; }
        }

        internal override SPWorkflowAssociation GetWorkflowAssociation()
        {
            // Looks up the association on the current item by the TemplateID query parameter.
            return SPWorkflowAssociationCollection.GetAssociationForListItemById(ListItem, TemplateID);
        }

        internal override SPWorkflowTemplate GetWorkflowTemplate()
        {
            return WorkflowAssociationInternal.BaseTemplate;
        }

        internal override WorkflowMetaData GetMetaData()
        {
            // The title of the current item becomes the instantiation target name.
            return new InstantiationMetaData(
                WorkflowName,
                AssociationType,
                AssociationTargetName,
                ListItemTitle);
        }

        protected void CommitInstantiation(ConfigurationData data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            // SPLongOperation shows a progress page while StartWorkflow runs; Begin has to come
            // before the work, and End redirects when it finishes.
            using (var longOperation = new SPLongOperation(this))
            {
                // The default GetProgressHtml returns null, so derived pages supply the progress
                // markup.
                longOperation.LeadingHTML = GetProgressHtml();
                longOperation.Begin();

                // The native string of the data is passed to the workflow as its start data.
                Web.Site.WorkflowManager.StartWorkflow(
                    ListItem,
                    WorkflowAssociationInternal,
                    data.NativeData);

                // With UseSource, a Source query parameter takes precedence over the default view
                // URL.
                longOperation.End(
                    List.DefaultViewUrl,
                    SPRedirectFlags.UseSource,
                    Context,
                    null);
            }
        }

        protected void CancelInstantiation()
        {
            SPUtility.Redirect(List.DefaultViewUrl, SPRedirectFlags.UseSource, Context);
        }

        protected ConfigurationData GetAssociationData()
        {
            // Wraps the association's stored data string without parsing it.
            return ConfigurationData.CreateUsingStringData(WorkflowAssociationInternal.AssociationData);
        }

        protected object GetWorkflowTemplateData(string name)
        {
            return WorkflowTemplateInternal[name];
        }

        protected virtual string GetProgressHtml()
        {
            return null;
        }
    }
}
