using System.ComponentModel;
using System.Security.Permissions;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Class for adding configuration information to the Start Workflow page.
    /// </summary>
    ///  <demonstrates>
    /// DefiningYourOwnConfigurationControls
    /// </demonstrates>
    /// <publishes>
    /// ConfigurationControlPlaceHolder
    /// </publishes>
    [ToolboxItem(false)]
    public class ConfigurationControlPlaceHolder : WorkflowDataControlPlaceHolder<ConfigurationData, ConfigurationMetaData>
    {
    }
}
