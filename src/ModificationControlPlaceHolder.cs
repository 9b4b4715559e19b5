using System.ComponentModel;
using System.Security.Permissions;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using System.Diagnostics.CodeAnalysis;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Class for adding modification information to the tasks list editting page.
    /// </summary>
    ///  <demonstrates>
    /// DefiningYourOwnConfigurationControls
    /// </demonstrates>
    /// <publishes>
    /// ModificationControlPlaceHolder
    /// </publishes>
    [ToolboxItem(false)]
    public class ModificationControlPlaceHolder : WorkflowDataControlPlaceHolder<ModificationData, ModificationMetaData>
    {
    }
}
