using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.Utilities;

namespace VALNOLIA.SharePoint.Workflow {
    public class BulkTaskList : Page {
        protected Repeater Associations;
        protected override void OnLoad(EventArgs e) {

            SPList list = SPContext.Current.List;
            // A dictionary is used only as a set to drop associations that appear both on a
            // content type and on the list; the values are always null.
            Dictionary<SPWorkflowAssociation,string[]> bulkAssociations = new Dictionary<SPWorkflowAssociation,string[]>();

            foreach (SPContentType contentType in list.ContentTypes) {
                foreach (SPWorkflowAssociation association in contentType.WorkflowAssociations) {
                    // An association qualifies when its base template defines Task_BulkIds.
                    if (!bulkAssociations.ContainsKey(association) && association.BaseTemplate["Task_BulkIds"] != null) 
                        bulkAssociations.Add(association,null);
                }
            }

            foreach (SPWorkflowAssociation association in list.WorkflowAssociations) {                
                if (!bulkAssociations.ContainsKey(association) && association.BaseTemplate["Task_BulkIds"] != null) 
                    bulkAssociations.Add(association,null);
            }

            // Keys keeps no guaranteed order, so the repeater's association order is not defined.
            Associations.DataSource = bulkAssociations.Keys;
            Associations.DataBind();

            base.OnLoad(e);
        }

        protected string FormatUrl(Guid assocId, int taskType) {
            string url = null;
            // Trusted with UseSource lets a Source query value override the redirect target; url
            // stays null if no URL can be determined.
            SPUtility.DetermineRedirectUrl("WSS3Workflow/BulkTaskFormHost.aspx", SPRedirectFlags.UseSource | SPRedirectFlags.Trusted,
                Context, string.Format(System.Globalization.CultureInfo.InvariantCulture, "List={0}&AssocID={1}&TaskType={2}", SPContext.Current.List.ID,assocId,taskType),out url);
            return url;
        }

        protected void Associations_ItemDataBound(object sender, RepeaterItemEventArgs e) {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem) {
                SPWorkflowAssociation assoc = e.Item.DataItem as SPWorkflowAssociation;
                // The base template, which qualified the association, supplies the id list here,
                // e.g. "1, 3" becomes task types 1 and 3 after trimming; a non-numeric entry
                // throws a FormatException.
                string [] taskIds = (assoc.BaseTemplate["Task_BulkIds"] as string).Split(',');
                List<BulkTaskDefinition> taskDefinitions = new List<BulkTaskDefinition>();
                foreach (string id in taskIds) {
                    int taskType = int.Parse(id.Trim());
                    // Each task type number is used as the placeholder type, looking up its
                    // display name under Name/Text on task pages.
                    string name = WorkflowConfiguration.LookupMetadata(assoc.BaseTemplate,PageType.Task,taskType.ToString(),"Name",WorkflowConfiguration.DataTypeText,false);
                    taskDefinitions.Add( new BulkTaskDefinition(name, taskType, assoc.Id) );
                }
                // The item template must contain a Repeater with ID Tasks; otherwise tasks is null
                // and binding throws.
                Repeater tasks = e.Item.FindControl("Tasks") as Repeater;
                tasks.DataSource = taskDefinitions;
                tasks.DataBind();
            }
        }
    }
}
