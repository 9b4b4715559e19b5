/*
 * Control builder whose AllowWhitespaceLiterals returns false, so whitespace-only text between
 * tags is not turned into literal child controls when markup is parsed.
 */
using System.Security.Permissions;
using System.Web;
using System.Web.Compilation;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.Util;
using Microsoft.SharePoint.WebControls;

namespace VALNOLIA.SharePoint.Workflow.Controls
{
    public class InputFormBuilder : ControlBuilder
    {
        public override bool AllowWhitespaceLiterals()
        {
            return false;
        }
    }
}
