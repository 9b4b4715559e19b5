using System;

namespace VALNOLIA.SharePoint.Workflow {
    /// <summary>
    /// Metadata about the workflow configuration
    /// </summary>
    public class ConfigurationMetaData : WorkflowMetaData {
        /// <summary>
        /// Gets the type of association.
        /// </summary>
        /// <value>The type of association.</value>
        public AssociationType AssociationType { get; private set; }
        /// <summary>
        /// Gets the name of the association target (list name, content type name, etc.).
        /// </summary>
        /// <value>The name of the AssociationTarget.</value>
        public string AssociationTargetName { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationMetaData"/> class.
        /// </summary>
        /// <param name="workflowName">Name of the workflow.</param>
        /// <param name="pageType">Type of the page.</param>
        /// <param name="associationType">Type of the association.</param>
        /// <param name="associationTargetName">Name of the AssociationTarget.</param>
        internal ConfigurationMetaData(string workflowName, PageType pageType, AssociationType associationType, string associationTargetName)
            : base(workflowName, pageType) {
            // Both values are set only here; the private setters keep them fixed for the controls
            // that receive the metadata.
            this.AssociationType = associationType;
            this.AssociationTargetName = associationTargetName;
        }
    }
}
