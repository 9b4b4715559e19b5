using System;
using System.Workflow.Activities;

namespace VALNOLIA.SharePoint.Workflow {
    /// <summary>
    /// Stores metadata about the association, including values suited for post data validation
    /// </summary>
    public class AssociationMetaData : ConfigurationMetaData {
        /// <summary>
        /// Gets a value indicating whether this association is a new Association.
        /// </summary>
        /// <value><c>true</c> if this instance is for a new Association; otherwise, <c>false</c>.</value>
        public Boolean IsNewAssociation { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssociationMetaData"/> class.
        /// </summary>
        /// <param name="workflowName">Name of the workflow.</param>
        /// <param name="associationType">Type of the association.</param>
        /// <param name="associationTargetName">Name of the AssociationTarget.</param>
        /// <param name="isNewAssociation">Is the assocation a new assocation</param>
        internal AssociationMetaData(String workflowName, AssociationType associationType, String associationTargetName, Boolean isNewAssociation)
            : base(workflowName, PageType.Association, associationType, associationTargetName) {
            // The page type is always Association. This flag lets a form tell a new association
            // from an edit of an existing one.
            this.IsNewAssociation = isNewAssociation;
        }

    }
}
