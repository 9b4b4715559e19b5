/*
 * Holds a fixed content type ID string for use by internal code.
 */
namespace VALNOLIA.SharePoint.Workflow
{
    internal static class ContentTypeID
    {
        internal static readonly string WorkflowTask = "0x010801004E4FD5D508784092AA20394584759B99";
    }
}
