using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// SharePoint MenuItemTemplate for bulk-processing tasks.
    /// </summary>
    /// <remarks>
    /// The menu item is shown only when the current list, or one of its content types, has a workflow
    /// association whose template defines a Task_BulkIds parameter. It opens the bulk task list page
    /// (BulkTaskList.aspx) for the current list.
    /// </remarks>
    ///  <demonstrates>
    /// DefiningYourOwnConfigurationControls
    /// </demonstrates>
    /// <publishes>
    /// BulkTaskProcessingButton
    /// </publishes>
    [ToolboxItem(false)]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [SharePointPermission(SecurityAction.LinkDemand, ObjectModel=true)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel=true)]
    public class BulkTaskProcessingButton : MenuItemTemplate
    {
        /// <summary>
        /// Raises the Init event. Also sets the properties that define the appearance of the menu itself.
        /// </summary>
        protected override void OnInit(EventArgs eventArgs)
        {
            SPList list = SPContext.Current.List;

            // Used as a set of distinct associations; the values are never used.
            Dictionary<SPWorkflowAssociation, string[]> bulkAssociations = new Dictionary<SPWorkflowAssociation, string[]>();

            // Content type associations are scanned first and then list associations. ContainsKey
            // skips an association seen through both.
            foreach (SPContentType contentType in list.ContentTypes)
                foreach (SPWorkflowAssociation association in contentType.WorkflowAssociations)
                    if (!bulkAssociations.ContainsKey(association) && association.BaseTemplate["Task_BulkIds"] != null)
                        bulkAssociations.Add(association, null);
            foreach (SPWorkflowAssociation association in list.WorkflowAssociations)
                if (!bulkAssociations.ContainsKey(association) && association.BaseTemplate["Task_BulkIds"] != null)
                    bulkAssociations.Add(association, null);

            // The item is hidden unless some template declares Task_BulkIds.
            this.Visible = bulkAssociations.Count != 0;

            if (this.Visible) {
                this.MenuGroupId = 500;
                Text = "Edit Tasks";
                Description = "Bulk-edit workflow tasks assigned to you.";

                string url = SPContext.Current.Web.ServerRelativeUrl;
                // The web URL ends with "/" only at the root, so a slash is added to avoid
                // "//_layouts" or a missing separator.
                if (!url.EndsWith("/", StringComparison.Ordinal))
                    url += "/";
                string relurl = url + "_layouts/WSS3Workflow/BulkTaskList.aspx?List=";

                // Formatted as an upper-case braced GUID before URL encoding.
                string listId = SPContext.Current.ListId.ToString("B").ToUpperInvariant();

                ClientOnClickNavigateUrl = "javascript:GoToPage('" + SPHttpUtility.UrlPathEncode(relurl, true) +
                    SPHttpUtility.UrlKeyValueEncode(listId) + "');";

                ImageUrl = "/_layouts/images/CompleteAllWFTasks.gif";
            }

            base.OnInit(eventArgs);
        }
    }
}
