using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;
using System.Globalization;
using Microsoft.SharePoint;
using System.Web.UI;
using System.Security.Permissions;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary> 
    /// Provides basic functionality for an association page
    /// </summary> 
    public abstract class AssociationPage : LayoutWorkflowPage
    {

        #region Private Fields

        /// <summary>
        /// Part of the hacky method for stopping validation on the first load of the page.
        /// </summary>
        private bool? _isInitialLoad = null;

        /// <summary>
        /// The SPContentType used by the association
        /// </summary>
        private SPContentType _contentType;

        /// <summary>
        /// The SPContentType used by the association on a list
        /// </summary>
        private SPContentType _listContentType;

        #endregion

        #region Rights

        /// <summary>
        /// Gets a value indicating whether this instance is initial load.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is initial load; otherwise, <c>false</c>.
        /// </value>
        public sealed override bool IsInitialLoad
        {
            get
            {
                // This stays null until LoadControlState runs, which happens only on a postback
                // that carries saved control state. A first GET therefore reads true, and any
                // later postback reads false.
                return this._isInitialLoad ?? true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a new association.
        /// </summary>
        /// <value><c>true</c> if this instance is for a new Association; otherwise, <c>false</c>.</value>
        public bool IsNewAssociation
        {
            get
            {
                // An association is new exactly when the query string has no GuidAssoc.
                return !this.ExistingAssociationID.HasValue;
            }
        }

        /// <summary>
        /// Gets the rights the user will require while performing the operations on this page.
        /// </summary>
        /// <value>The rights required.</value>
        protected override SPBasePermissions RightsRequired
        {
            get
            {
                SPBasePermissions rights;

                // List and list content type associations need ManageLists. A site content type
                // association needs AddAndCustomizePages.
                if (this.WorkflowAssociationType == AssociationType.List ||
                    this.WorkflowAssociationType == AssociationType.ListContentType)
                {
                    rights = SPBasePermissions.ManageLists;
                }
                else
                {
                    rights = SPBasePermissions.AddAndCustomizePages;
                }

                return rights;
            }
        }

        #endregion

        #region Page Properties

        /// <summary>
        /// Gets the name of the workflow.
        /// </summary>
        /// <value>The name of the workflow.</value>
        protected string WorkflowName
        {
            get
            {
                return QueryStringParser.GetParameter<string>("WorkflowName");
            }
        }

        /// <summary>
        /// Gets the type of the workflow association.
        /// </summary>
        /// <value>The type of the workflow association.</value>
        protected AssociationType WorkflowAssociationType
        {
            get
            {
                // The type follows from which parameters are present. List and ctype give
                // ListContentType, List alone gives List, and ctype alone gives ContentType. With
                // neither present, it throws.
                var listGuid = this.ListID;
                var contentTypeId = this.ContentTypeID;

                var associationType = AssociationType.List;

                if (!String.IsNullOrEmpty(contentTypeId) && listGuid.HasValue)
                {
                    associationType = AssociationType.ListContentType;
                }
                else if (String.IsNullOrEmpty(contentTypeId) && listGuid.HasValue)
                {
                    associationType = AssociationType.List;
                }
                else if (!String.IsNullOrEmpty(contentTypeId) && !listGuid.HasValue)
                {
                    associationType = AssociationType.ContentType;
                }
                else
                {
                    throw new SPException("Association type could not be determined");
                }

                return associationType;
            }
        }

        /// <summary>
        /// Gets the name of the association target.
        /// </summary>
        /// <value>The name of the Association Target.</value>
        protected string AssociationTargetName
        {
            get
            {
                // The name comes from the list title, the site content type, or the list content
                // type, chosen by association type.
                return
                    this.WorkflowAssociationType == AssociationType.List ? List.Title :
                    this.WorkflowAssociationType == AssociationType.ContentType ? this.SiteContentType.Name :
                    this.ListContentType.Name;
            }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Gets the workflow template id.
        /// </summary>
        /// <value>The workflow template id.</value>
        private Guid WorkflowTemplateID
        {
            get
            {
                return QueryStringParser.GetParameter<Guid>("WorkflowDefinition");
            }
        }

        /// <summary>
        /// Gets the existing association id.
        /// </summary>
        /// <value>The existing association id.</value>
        private Guid? ExistingAssociationID
        {
            get
            {
                // GuidAssoc is optional; its absence is what makes the association new.
                return QueryStringParser.GetParameterAllowNull<Guid?>("GuidAssoc");
            }
        }

        /// <summary>
        /// Gets the list id.
        /// </summary>
        /// <value>The list ID.</value>
        private Guid? ListID
        {
            get
            {
                return QueryStringParser.GetParameterAllowNull<Guid?>("List");
            }
        }

        /// <summary>
        /// Gets the SPContentType id.
        /// </summary>
        /// <value>The SPContentType id.</value>
        private string ContentTypeID
        {
            get
            {
                return QueryStringParser.GetParameterAllowNull<string>("ctype");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [auto start workflow on create].
        /// </summary>
        /// <value>
        /// <c>true</c> if [auto start workflow on create]; otherwise, <c>false</c>.
        /// </value>
        private bool AutoStartWorkflowOnCreate
        {
            get
            {
                return QueryStringParser.GetParameter<bool>("AutoStartCreate", true, new OnOffConverter());
            }
        }

        /// <summary>
        /// Gets a value indicating whether [auto start workflow on change].
        /// </summary>
        /// <value>
        /// <c>true</c> if [auto start workflow on change]; otherwise, <c>false</c>.
        /// </value>
        private bool AutoStartWorkflowOnChange
        {
            get
            {
                return QueryStringParser.GetParameter<bool>("AutoStartChange", true, new OnOffConverter());
            }
        }

        /// <summary>
        /// Gets a value indicating whether [manual start workflow].
        /// </summary>
        /// <value><c>true</c> if [manual start workflow]; otherwise, <c>false</c>.</value>
        private bool ManualStartWorkflow
        {
            get
            {
                return QueryStringParser.GetParameter<bool>("AllowManual", true, new OnOffConverter());
            }
        }

        /// <summary>
        /// Gets the task list id.
        /// </summary>
        /// <value>The task list id.</value>
        private string TaskListID
        {
            get
            {
                // The value is either a list GUID or "z" followed by the name for a new list; see
                // EnsureList. For site content type associations it is used as the list title
                // instead.
                return QueryStringParser.GetParameter<string>("TaskList");
            }
        }

        /// <summary>
        /// Gets the history list id.
        /// </summary>
        /// <value>The history list id.</value>
        private string HistoryListID
        {
            get
            {
                return QueryStringParser.GetParameter<string>("HistoryList");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [cascade content type to list].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [cascade content type to list]; otherwise, <c>false</c>.
        /// </value>
        private bool CascadeContentTypeToList
        {
            get
            {
                return QueryStringParser.GetParameter<bool>("UpdateLists");
            }
        }

        /// <summary>
        /// Gets the content type the association is on, only valid if the association type is content type.
        /// </summary>
        /// <value>The content type.</value>
        private SPContentType SiteContentType
        {
            get
            {
                // The content type is looked up once and cached. It stays null for other
                // association types. It comes from the web's own content types, because those
                // from AvailableContentTypes are read-only and take no association.
                if (this._contentType == null && this.WorkflowAssociationType == AssociationType.ContentType)
                {
                    var contentTypeId = new SPContentTypeId(this.ContentTypeID);
                    this._contentType = this.Web.ContentTypes[contentTypeId];
                }

                return this._contentType;
            }
        }

        /// <summary>
        /// Gets the content type the association is on, valid when the association type is on a content type on a list.
        /// </summary>
        /// <value>The content type.</value>
        private SPContentType ListContentType
        {
            get
            {
                if (this._listContentType == null && this.WorkflowAssociationType == AssociationType.ListContentType)
                {
                    // ListID has a value here, because a ListContentType association requires the
                    // List parameter.
                    var associationList = this.Web.Lists[ListID.Value];
                    var impliedContentTypeId = new SPContentTypeId(this.ContentTypeID);
                    this._listContentType = associationList.ContentTypes[impliedContentTypeId];
                }
                return this._listContentType;
            }
        }

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <value>The list.</value>
        private SPList List
        {
            get
            {
                return SPContext.Current.List;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="AssociationPage"/> class.
        /// </summary>
        protected AssociationPage()
        {

        }

        /// <summary>
        /// When overridden in a derived class, executes server-side validation of the control.
        /// </summary>
        public override void Validate()
        {
            // this prevents validation on the first load of the page. The validator control on this page use the _viewState control.
            // This is horrible.
            if (!this.IsInitialLoad) base.Validate();
        }

        /// <summary>
        /// When overridden in a derived class, executes server-side validation of the controls assigned to the specified validation group.
        /// </summary>
        /// <param name="validationGroup">A string that indicates which validation group that the validation code runs under.</param>
        public override void Validate(string validationGroup)
        {
            // this prevents validation on the first load of the page. The validator control on this page use the _viewState control.
            // This is horrible.
            if (!this.IsInitialLoad) base.Validate(validationGroup);
        }

        /// <summary>
        /// Gets the workflow template (read only).
        /// </summary>
        /// <value>The workflow template.</value>
        internal override SPWorkflowTemplate GetWorkflowTemplate()
        {
            return this.Web.WorkflowTemplates[this.WorkflowTemplateID];
        }

        /// <summary>
        /// Gets the workflow association (read only).
        /// </summary>
        /// <value>The workflow association.</value>
        internal override SPWorkflowAssociation GetWorkflowAssociation()
        {
            SPWorkflowAssociation association = null;

            if (ExistingAssociationID != null)
            {
                association = GetExistingAssociation();
            }

            return association;
        }

        /// <summary>
        /// Gets the data support element to be added by the UserContol.
        /// </summary>
        /// <value>The support control element (read only).</value>
        internal override WorkflowMetaData GetMetaData()
        {
            return new AssociationMetaData(this.WorkflowName, this.WorkflowAssociationType, this.AssociationTargetName, this.IsNewAssociation);
        }

        /// <summary>
        /// Handles the Init event of the Page control.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void OnInit(EventArgs e)
        {
            // Registering makes ASP.NET call SaveControlState and LoadControlState, which drive
            // IsInitialLoad.
            this.RegisterRequiresControlState(this);
            base.OnInit(e);
        }

        /// <summary>
        /// Loads the state of the control.
        /// </summary>
        /// <param name="savedState">State of the saved.</param>
        protected override void LoadControlState(object savedState)
        {
            // Any saved state marks a postback. The state is only null when nothing was saved.
            this._isInitialLoad = savedState == null;
        }

        /// <summary>
        /// Saves the control state.
        /// </summary>
        /// <returns></returns>
        protected override object SaveControlState()
        {
            // The value is never read back. It only has to be non-null so LoadControlState runs on
            // the next postback.
            return false;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.PreRender"></see> event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs" /> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // These query string values are re-posted as hidden fields under the same names, so
            // the form post still carries them.
            string[] fields = new string[] {
				"WorkflowName",
				"AddToStatusMenu",
				"AllowManual",
				"RoleSelect",
				"AutoStartCreate",
				"AutoStartChange",
				"GuidAssoc",
				"SetDefault",
				"HistoryList",
				"TaskList",
				"UpdateLists",
				"WorkflowDefinition"
			};

            foreach (string field in fields)
            {
                Page.ClientScript.RegisterHiddenField(field, QueryStringParser.GetParameterAllowNull<string>(field));
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// Commits the association.
        /// </summary>
        /// <param name="data">The data.</param>
        protected void CommitAssociation(ConfigurationData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The long operation shows progress while lists and the association are written. End
            // then redirects to the workflow settings page.
            using (SPLongOperation operation = new SPLongOperation(this))
            {
                // This is the 'Progress' bit on the UI.
                operation.LeadingHTML = this.GetProgressHtml();

                operation.Begin();

                // Create our task/history lists if required
                SPList taskList = null;
                SPList historyList = null;

                // Site content type associations name their lists by title, so no lists are
                // created or resolved here, and taskList and historyList stay null.
                if (this.WorkflowAssociationType != AssociationType.ContentType)
                {
                    taskList = EnsureList(this.TaskListID, SPListTemplateType.Tasks);
                    historyList = EnsureList(this.HistoryListID, SPListTemplateType.WorkflowHistory);
                }

                // Associate the new config data to the workflow                    
                if (this.IsNewAssociation)
                {
                    CreateAssociation(data.NativeData, taskList, historyList);
                }
                else
                {
                    UpdateAssociation(this.WorkflowAssociationInternal, data.NativeData, taskList, historyList);
                }

                // UseSource prefers a Source query parameter. RelativeToLayoutsPage resolves
                // "WrkSetng.aspx" under the layouts folder.
                operation.End(BuildRedirectString("WrkSetng.aspx"), SPRedirectFlags.UseSource | SPRedirectFlags.RelativeToLayoutsPage, Context, null);
            }
        }

        /// <summary>
        /// Cancels the association.
        /// </summary>
        protected void CancelAssociation()
        {
            string redirectLocation = BuildRedirectString("AddWrkfl.aspx");

            // When editing, the existing association ID is passed back, URL-encoded, as
            // TemplateID.
            if (!IsNewAssociation)
                redirectLocation += string.Format(CultureInfo.InvariantCulture, "&TemplateID={0}", SPHttpUtility.UrlKeyValueEncode(ExistingAssociationID.Value));
            SPUtility.Redirect(redirectLocation, SPRedirectFlags.UseSource | SPRedirectFlags.RelativeToLayoutsPage, Context);
        }

        /// <summary>
        /// Gets association data (read only).
        /// </summary>
        protected ConfigurationData GetAssociationData()
        {
            String data = null;

            if (!this.IsNewAssociation)
            {
                data = this.WorkflowAssociationInternal.AssociationData;
            }

            // A new association passes null data to CreateUsingStringData.
            return ConfigurationData.CreateUsingStringData(data);
        }

        /// <summary>
        /// Gets data from the workflow template.
        /// </summary>
        /// <param name="name">The name of the property to retrieve</param>
        /// <returns>
        /// The stored value of the property. (read only)
        /// </returns>
        protected object GetWorkflowTemplateData(string name)
        {
            return this.WorkflowTemplateInternal[name];
        }

        /// <summary>
        /// Gets useful progress information to display in the UI.
        /// </summary>
        /// <returns>A <see cref="String"/> representation of the progress HTML to display.</returns>
        protected virtual string GetProgressHtml()
        {
            // OK, this is nearly always useful... but a pain to implement in some cases.
            // We could get more interesting details as work progresses on the page (e.g. array of actions)-- but the same 
            // method is required throughout progress.

            return null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the existing association.
        /// </summary>
        /// <returns></returns>
        private SPWorkflowAssociation GetExistingAssociation()
        {
            SPWorkflowAssociation association = null;

            switch (this.WorkflowAssociationType)
            {
                case AssociationType.List:
                    association = List.WorkflowAssociations[this.ExistingAssociationID.Value];
                    break;
                case AssociationType.ContentType:
                    association = this.SiteContentType.WorkflowAssociations[this.ExistingAssociationID.Value];
                    break;
                case AssociationType.ListContentType:
                    association = this.ListContentType.WorkflowAssociations[this.ExistingAssociationID.Value];
                    break;
            }
            return association;
        }

        /// <summary>
        /// Creates the association.
        /// </summary>
        /// <param name="data">The data.</param>
        private void CreateAssociation(string data, SPList taskList, SPList historyList)
        {
            SPWorkflowTemplate template = this.WorkflowTemplateInternal;
            SPWorkflowAssociation association = null;

            switch (this.WorkflowAssociationType)
            {
                case AssociationType.List:
                    // Properties are set before the association is added, so it is added complete.
                    association = SPWorkflowAssociation.CreateListAssociation(template, this.WorkflowName, taskList, historyList);
                    UpdateAssociationProperties(association, data, taskList, historyList);
                    List.AddWorkflowAssociation(association);
                    break;

                case AssociationType.ContentType:
                    // Site content type associations take the raw TaskList and HistoryList values
                    // as list titles.
                    association = SPWorkflowAssociation.CreateSiteContentTypeAssociation(template, this.WorkflowName, this.TaskListID, this.HistoryListID);
                    UpdateAssociationProperties(association, data, taskList, historyList);
                    SiteContentType.AddWorkflowAssociation(association);

                    if (this.CascadeContentTypeToList)
                    {
                        // When UpdateLists is set, the association is pushed down from the site
                        // content type to the content types and lists that use it.
                        SiteContentType.UpdateWorkflowAssociationsOnChildren(true, true, true);
                    }
                    break;

                case AssociationType.ListContentType:
                    association = SPWorkflowAssociation.CreateListContentTypeAssociation(template, this.WorkflowName, taskList, historyList);
                    UpdateAssociationProperties(association, data, taskList, historyList);
                    ListContentType.AddWorkflowAssociation(association);
                    break;
            }
        }

        /// <summary>
        /// Updates the existing association.
        /// </summary>
        /// <param name="association">The association.</param>
        /// <param name="data">The data.</param>
        private void UpdateAssociation(SPWorkflowAssociation association, string data, SPList taskList, SPList historyList)
        {
            // Properties are applied first; the owner's UpdateWorkflowAssociation call is what
            // persists them.
            UpdateAssociationProperties(association, data, taskList, historyList);

            switch (this.WorkflowAssociationType)
            {
                case AssociationType.List:
                    List.UpdateWorkflowAssociation(association);
                    break;

                case AssociationType.ContentType:
                    this.SiteContentType.UpdateWorkflowAssociation(association);

                    if (this.CascadeContentTypeToList)
                    {
                        SiteContentType.UpdateWorkflowAssociationsOnChildren(true, true, true);
                    }
                    break;
                case AssociationType.ListContentType:
                    this.ListContentType.UpdateWorkflowAssociation(association);
                    break;
            }
        }

        /// <summary>
        /// Updates the properties of a <see cref="SPWorkflowAssociation"/>.
        /// </summary>
        /// <param name="association">The association to update.</param>
        /// <param name="data">The data.</param>
        private void UpdateAssociationProperties(SPWorkflowAssociation association, string data, SPList taskList, SPList historyList)
        {
            association.Name = this.WorkflowName;
            association.AutoStartCreate = this.AutoStartWorkflowOnCreate;
            association.AutoStartChange = this.AutoStartWorkflowOnChange;
            association.AllowManual = this.ManualStartWorkflow;

            // EnsureList has already supplied taskList and historyList for every type except a
            // site content type.
            if (this.WorkflowAssociationType != AssociationType.ContentType)
            {

                // The task list is reassigned only when its ID differs from the current one.
                if (association.TaskListId != taskList.ID)
                {
                    association.SetTaskList(taskList);
                }

                if (association.HistoryListId != historyList.ID)
                {
                    association.SetHistoryList(historyList);
                }
            }
            else
            {
                // For site content types, only the titles are compared and set; no list objects
                // are involved.
                if (association.TaskListTitle != this.TaskListID)
                {
                    association.TaskListTitle = this.TaskListID;
                }

                if (association.HistoryListTitle != this.HistoryListID)
                {
                    association.HistoryListTitle = this.HistoryListID;
                }
            }

            association.AssociationData = data;
        }

        /// <summary>
        /// Ensures the list.
        /// </summary>
        /// <param name="listIdentifier">The list identifier.</param>
        /// <param name="listTemplateType">Type of the list template.</param>
        /// <returns></returns>
        private SPList EnsureList(string listIdentifier, SPListTemplateType listTemplateType)
        {
            SPList associatedList = null;
            // A leading 'z' means the rest of the value names a list to create. For example,
            // "zWorkflow Tasks" gives a list named "Workflow Tasks". Any other value is parsed as
            // a list GUID. The value must be non-empty, because indexing an empty string throws.
            if (listIdentifier[0] != 'z')
            {
                associatedList = this.GetListByID(listIdentifier);
            }
            else
            {
                associatedList = this.EnsureNewNamedList(listIdentifier.Substring(1), listTemplateType);
            }

            return associatedList;
        }

        /// <summary>
        /// Ensures the new named list.
        /// </summary>
        /// <param name="listIdentifier">The list identifier.</param>
        /// <param name="listTemplateType">Type of the list template.</param>
        /// <returns></returns>
        private SPList EnsureNewNamedList(string listIdentifier, SPListTemplateType listTemplateType)
        {
            SPList associatedList = null;

            // If the name is taken, numbered suffixes are tried until a free one is found, and
            // that list is created. For example, with "Tasks" taken, it tries "Tasks0", then
            // "Tasks1", and so on.
            if (TryGetList(listIdentifier, out associatedList))
            {
                const int maxListCreationRetry = 1000;          //should be more than enough Workflow Lists.
                var listCreationComplete = false;
                var numberAttempted = 0;

                while (!listCreationComplete && (numberAttempted < maxListCreationRetry))
                {
                    // The post-increment makes the first suffix 0.
                    var testListIdentifier = listIdentifier + (numberAttempted++);
                    SPList testList;

                    if (!TryGetList(testListIdentifier, out testList))
                    {
                        associatedList = CreateList(testListIdentifier, listTemplateType);
                        break;
                    }
                }

                if (associatedList == null)
                {
                    throw new WorkflowException(string.Format("{0} list could not be created", listTemplateType));
                }
            }
            else
            {
                associatedList = CreateList(listIdentifier, listTemplateType);
            }

            return associatedList;
        }

        /// <summary>
        /// Gets a <see cref="SPList"/> by ID.
        /// </summary>
        /// <param name="listIdentifier">The list identifier.</param>
        /// <returns></returns>
        private SPList GetListByID(string listIdentifier)
        {
            // The Guid constructor throws FormatException on text that is not a GUID.
            Guid taskListId = new Guid(listIdentifier);

            return this.Web.Lists[taskListId];
        }

        /// <summary>
        /// Creates a list of <see cref="SPListTemplateType"/>.
        /// </summary>
        /// <param name="listIdentifier">The list identifier.</param>
        /// <param name="listTemplateType">Type of the list template.</param>
        /// <returns></returns>
        private SPList CreateList(string listIdentifier, SPListTemplateType listTemplateType)
        {
            // The description uses the enum name and the workflow name, for example "Tasks list
            // for the Expense workflow.".
            string description = string.Format(CultureInfo.CurrentCulture, "{0} list for the {1} workflow.", listTemplateType, this.WorkflowName);
            // Lists.Add returns the new list's ID, which is then used to fetch the SPList.
            var associatedListId = this.Web.Lists.Add(listIdentifier, description, listTemplateType);

            return this.Web.Lists[associatedListId];
        }

        /// <summary>
        /// Tries to get a list.
        /// </summary>
        /// <param name="listIdentifier">The list identifier.</param>
        /// <param name="list">The list.</param>
        private bool TryGetList(string listIdentifier, out SPList list)
        {
            try
            {
                // The collection is indexed by title. An ArgumentException from the lookup is
                // taken as "no such list" and turned into false.
                list = this.Web.Lists[listIdentifier];

                return true;
            }
            catch (ArgumentException)
            {
                list = null;
                return false;
            }
        }

        /// <summary>
        /// Builds the redirect string.
        /// </summary>
        /// <param name="pageUrl">The page URL.</param>
        private string BuildRedirectString(string pageUrl)
        {
            string redirectString = null;

            switch (this.WorkflowAssociationType)
            {
                case AssociationType.List:
                    // List and ctype are copied from the query string so the target page opens on
                    // the same association target.
                    redirectString = pageUrl + "?List=" + QueryStringParser.GetParameter<string>("List");
                    break;
                case AssociationType.ContentType:
                    redirectString = pageUrl + "?ctype=" + QueryStringParser.GetParameter<string>("ctype");
                    break;
                case AssociationType.ListContentType:
                    redirectString = pageUrl + "?List=" + QueryStringParser.GetParameter<string>("List") + "&ctype=" + QueryStringParser.GetParameter<string>("ctype");
                    break;
            }
            return redirectString;
        }


        /// <summary>
        /// Provides conversion from On or Off strings to a Boolean wherease On resolves to True and Off resolves to false
        /// </summary>
        private class OnOffConverter : BooleanConverter
        {
            /// <summary>
            /// Converts from.
            /// </summary>
            /// <param name="context">The context.</param>
            /// <param name="culture">The culture.</param>
            /// <param name="value">The value.</param>
            /// <returns></returns>
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                string onOff = value as string;

                if (onOff != null)
                {
                    // An empty string means off. "on" and "off" match case-insensitively. Any
                    // other value goes to BooleanConverter, which accepts "true" or "false".
                    if (string.IsNullOrEmpty(onOff))
                    {
                        return false;
                    }

                    if (string.Equals(onOff, "on", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    else if (string.Equals(onOff, "off", StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }

                return base.ConvertFrom(context, culture, value);
            }
        }

        #endregion


    }
}
