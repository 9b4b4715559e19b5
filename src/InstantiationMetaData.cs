/*
 * Metadata for an instantiation page: extends the configuration metadata with the name of the item
 * the workflow is started on and fixes the page type to Instantiation.
 */
namespace VALNOLIA.SharePoint.Workflow
{
    public class InstantiationMetaData : ConfigurationMetaData
    {
        public string InstantiationTargetName { get; private set; }

        internal InstantiationMetaData(
            string workflowName,
            AssociationType associationType,
            string associationTargetName,
            string instantiationTargetName)
            : base(workflowName, PageType.Instantiation, associationType, associationTargetName)
        {
            // Set only here, because the setter is private.
            InstantiationTargetName = instantiationTargetName;
        }
    }
}
