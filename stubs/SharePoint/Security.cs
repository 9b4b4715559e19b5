// Stand-in for SharePoint's security attribute (namespace Microsoft.SharePoint.Security), which no registry serves:
// an attribute that checks nothing.
using System;
using System.Security;
using System.Security.Permissions;

namespace Microsoft.SharePoint.Security
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public sealed class SharePointPermissionAttribute : CodeAccessSecurityAttribute
    {
        public SharePointPermissionAttribute(SecurityAction action) : base(action)
        {
        }

        public bool ObjectModel { get; set; }

        public override IPermission CreatePermission()
        {
            return null;
        }
    }
}
