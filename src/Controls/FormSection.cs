using System.Web.UI.WebControls;

namespace VALNOLIA.SharePoint.Workflow.Controls
{
    /// <summary>
    /// A section of an <see cref="InputForm"/>: the only kind of child the form accepts.
    /// </summary>
    public abstract class FormSection : CompositeControl
    {
    }
}
