// Stand-in for SharePoint's object model (namespace Microsoft.SharePoint), which no registry serves:
// an in-memory site, written from this project's callers, holding only the members they use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint
{
    [Serializable]
    public class SPException : Exception
    {
        public SPException(string message) : base(message)
        {
        }
    }

    [Flags]
    public enum SPBasePermissions : ulong
    {
        EmptyMask = 0,
        /// <summary>
        /// ManageLists and AddAndCustomizePages have other bit values in SharePoint, so a mask
        /// stored here as a raw number means different rights there.
        /// </summary>
        ManageLists = 1,
        AddAndCustomizePages = 2,
        FullMask = ulong.MaxValue
    }

    public enum SPListTemplateType
    {
        GenericList,
        DocumentLibrary,
        Tasks,
        WorkflowHistory
    }

    public class SPSite
    {
        public SPSite(string url)
        {
            // Any URL gives a new, empty site with its own lists and web application. SharePoint
            // opens an existing site and throws when there is none, and two SPSite objects for one
            // URL see the same data.
            RootWeb = new SPWeb(this, url.TrimEnd('/') + "/");
            WorkflowManager = new SPWorkflowManager();
            WebApplication = new SPWebApplication();
        }

        public SPWeb RootWeb { get; private set; }

        public SPWorkflowManager WorkflowManager { get; private set; }

        public SPWebApplication WebApplication { get; private set; }
    }

    public class SPWeb
    {
        internal SPWeb(SPSite site, string url)
        {
            Site = site;
            Url = url;
            // ServerRelativeUrl is / whatever path the URL has, where SharePoint follows the web's
            // own path, so list and redirect URLs built from it always start at the root.
            ServerRelativeUrl = "/";
            MasterUrl = "~/_layouts/application.master";
            Lists = new SPListCollection(this);
            ContentTypes = new SPContentTypeCollection(this);
            WorkflowTemplates = new SPWorkflowTemplateCollection();
            // The current user starts with every right, and the property can be set. In SharePoint
            // it is read-only and comes from the user's roles.
            CurrentUserPermissions = SPBasePermissions.FullMask;
        }

        public SPSite Site { get; private set; }

        public string Url { get; private set; }

        public string ServerRelativeUrl { get; private set; }

        public string MasterUrl { get; set; }

        public SPListCollection Lists { get; private set; }

        /// <summary>The content types defined on this web.</summary>
        public SPContentTypeCollection ContentTypes { get; private set; }

        /// <summary>The content types this web can use, read-only: one taken from here can't be changed.</summary>
        public SPContentTypeCollection AvailableContentTypes
        {
            get { return ContentTypes.AsReadOnly(); }
        }

        public SPWorkflowTemplateCollection WorkflowTemplates { get; private set; }

        /// <summary>The rights of the current user, as the host grants them.</summary>
        public SPBasePermissions CurrentUserPermissions { get; set; }

        public bool DoesUserHavePermissions(SPBasePermissions permissionMask)
        {
            return (CurrentUserPermissions & permissionMask) == permissionMask;
        }
    }

    /// <summary>
    /// The context of a request: the host's site, and the list and item named by the request's List and ID parameters
    /// (the list also by a view's path, /Lists/Title/...).
    /// </summary>
    public class SPContext
    {
        private const string ItemsKey = "Microsoft.SharePoint.SPContext";

        private SPContext(SPWeb web, HttpRequest request)
        {
            Web = web;
            Guid listId;
            string[] path = request.Path.Split('/');
            if (Guid.TryParse(request.QueryString["List"], out listId))
                List = web.Lists[listId];
            else if (path.Length > 3 && path[1] == "Lists")
                List = web.Lists[path[2]];
            if (List != null)
            {
                ListId = List.ID;
                int itemId;
                if (int.TryParse(request.QueryString["ID"], NumberStyles.Integer, CultureInfo.InvariantCulture, out itemId))
                    ListItem = List.GetItemById(itemId);
            }
        }

        /// <summary>The site the host serves.</summary>
        public static SPSite HostSite { get; set; }

        public static SPContext Current
        {
            get
            {
                HttpContext http = HttpContext.Current;
                if (http == null || HostSite == null)
                    return null;
                SPContext context = http.Items[ItemsKey] as SPContext;
                if (context == null)
                    http.Items[ItemsKey] = context = new SPContext(HostSite.RootWeb, http.Request);
                return context;
            }
        }

        public SPWeb Web { get; private set; }

        public Guid ListId { get; private set; }

        public SPList List { get; private set; }

        public SPListItem ListItem { get; private set; }
    }

    public class SPListCollection : IEnumerable<SPList>
    {
        private readonly List<SPList> _lists = new List<SPList>();
        private readonly SPWeb _web;

        internal SPListCollection(SPWeb web)
        {
            _web = web;
        }

        public SPList this[Guid uniqueID]
        {
            get { return Find(l => l.ID == uniqueID, uniqueID.ToString("B")); }
        }

        public SPList this[string strListName]
        {
            get { return Find(l => string.Equals(l.Title, strListName, StringComparison.OrdinalIgnoreCase), strListName); }
        }

        /// <summary>
        /// The description and template type are ignored, so every list is the same plain list with
        /// no content types. SharePoint builds the list from its template and throws SPException
        /// for a title already in use, which this stub accepts.
        /// </summary>
        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            SPList list = new SPList(_web, title);
            _lists.Add(list);
            return list.ID;
        }

        private SPList Find(Predicate<SPList> match, string name)
        {
            SPList list = _lists.Find(match);
            if (list == null)
                throw new ArgumentException("List '" + name + "' does not exist.");
            return list;
        }

        public IEnumerator<SPList> GetEnumerator()
        {
            return _lists.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A list: it stores its items, and hands out copies that are written back by their Update.
    /// </summary>
    public class SPList
    {
        private readonly List<SPListItem> _items = new List<SPListItem>();
        private int _lastId;

        internal SPList(SPWeb web, string title)
        {
            ID = Guid.NewGuid();
            Title = title;
            DefaultViewUrl = web.ServerRelativeUrl + "Lists/" + title + "/AllItems.aspx";
            ContentTypes = new SPContentTypeCollection(web);
            WorkflowAssociations = new SPWorkflowAssociationCollection();
        }

        public Guid ID { get; private set; }

        public string Title { get; private set; }

        public string DefaultViewUrl { get; private set; }

        public SPContentTypeCollection ContentTypes { get; private set; }

        public SPWorkflowAssociationCollection WorkflowAssociations { get; private set; }

        public void AddWorkflowAssociation(SPWorkflowAssociation association)
        {
            association.ParentList = this;
            WorkflowAssociations.Add(association);
        }

        public void UpdateWorkflowAssociation(SPWorkflowAssociation association)
        {
            WorkflowAssociations.Update(association);
        }

        /// <summary>A new item, stored by its Update.</summary>
        public SPListItem AddItem()
        {
            return new SPListItem(this, 0, new Dictionary<string, object>());
        }

        public SPListItem GetItemById(int id)
        {
            SPListItem item = _items.Find(i => i.ID == id);
            if (item == null)
                throw new ArgumentException("Item " + id + " does not exist in list '" + Title + "'.");
            return item.Copy();
        }

        /// <summary>The items matching the query's CAML Where clause (Eq and And over FieldRef and Value).</summary>
        public SPListItemCollection GetItems(SPQuery query)
        {
            // Only a root holding a single Eq or And, nested freely, is understood, and anything
            // else throws NotSupportedException. SharePoint reads the full CAML set, such as Neq,
            // Or, Lt and Contains, and SPQuery also carries settings like row limit and view
            // fields.
            XElement condition = XElement.Parse(query.Query).Elements().Single();
            return new SPListItemCollection(_items.Where(i => Matches(condition, i)).Select(i => i.Copy()).ToList());
        }

        internal void Store(SPListItem item)
        {
            if (item.ID == 0)
                item.ID = ++_lastId;
            _items.RemoveAll(i => i.ID == item.ID);
            _items.Add(item.Copy());
        }

        private static bool Matches(XElement condition, SPListItem item)
        {
            switch (condition.Name.LocalName)
            {
                case "And":
                    return condition.Elements().All(c => Matches(c, item));
                case "Eq":
                    return FieldEquals(item[condition.Element("FieldRef").Attribute("Name").Value], condition.Element("Value").Value);
                default:
                    throw new NotSupportedException("CAML element " + condition.Name.LocalName + " is not supported.");
            }
        }

        private static bool FieldEquals(object actual, string expected)
        {
            // A bool matches Value 1 or true in any case, and 0 or false. Two GUIDs match in any
            // format, braced or not. Everything else is compared as invariant text, without the
            // typed comparison that SharePoint takes from the Value's Type attribute.
            if (actual is bool)
                return expected == ((bool)actual ? "1" : "0") || string.Equals(expected, actual.ToString(), StringComparison.OrdinalIgnoreCase);
            string text = Convert.ToString(actual, CultureInfo.InvariantCulture);
            Guid actualGuid, expectedGuid;
            if (Guid.TryParse(text, out actualGuid) && Guid.TryParse(expected, out expectedGuid))
                return actualGuid == expectedGuid;
            return string.Equals(text, expected, StringComparison.Ordinal);
        }
    }

    /// <summary>An item's values, by internal field name or by field id.</summary>
    public class SPListItem
    {
        private readonly Dictionary<string, object> _values;

        internal SPListItem(SPList list, int id, Dictionary<string, object> values)
        {
            ParentList = list;
            ID = id;
            _values = values;
        }

        public SPList ParentList { get; private set; }

        public int ID { get; internal set; }

        public string Title
        {
            get { return this["Title"] as string; }
        }

        public string DisplayName
        {
            get { return Title; }
        }

        /// <summary>The content type of the list whose name the item's ContentType field holds.</summary>
        public SPContentType ContentType
        {
            get { return ParentList.ContentTypes.FirstOrDefault(c => c.Name == this["ContentType"] as string); }
        }

        public object this[string fieldName]
        {
            get
            {
                object value;
                // A field that was never set gives null in this stub. SharePoint throws
                // ArgumentException for a name that is not a field of the list.
                return _values.TryGetValue(fieldName, out value) ? value : null;
            }
            set { _values[fieldName] = value; }
        }

        public object this[Guid fieldId]
        {
            get { return this[SPBuiltInFieldId.GetInternalName(fieldId)]; }
            set { this[SPBuiltInFieldId.GetInternalName(fieldId)] = value; }
        }

        public void Update()
        {
            ParentList.Store(this);
        }

        internal SPListItem Copy()
        {
            return new SPListItem(ParentList, ID, new Dictionary<string, object>(_values));
        }
    }

    public class SPListItemCollection : IEnumerable<SPListItem>
    {
        private readonly List<SPListItem> _items;

        internal SPListItemCollection(List<SPListItem> items)
        {
            _items = items;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public IEnumerator<SPListItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SPQuery
    {
        public string Query { get; set; }
    }

    public static class SPBuiltInFieldId
    {
        public static readonly Guid TaskType = new Guid("1d266332-6d09-4fab-a208-6721d7c8d844");
        public static readonly Guid WorkflowInstanceID = new Guid("9c224077-e4a3-43ae-a960-c1b5582ae351");
        public static readonly Guid TaskDueDate = new Guid("3d319639-3b75-4e77-9ad9-8bce4af9799d");
        public static readonly Guid TaskStatus = new Guid("572ed583-adc0-40b8-95da-97da0918e0eb");

        private static readonly Dictionary<Guid, string> InternalNames = new Dictionary<Guid, string>
        {
            { TaskType, "TaskType" },
            { WorkflowInstanceID, "WorkflowInstanceID" },
            { TaskDueDate, "DueDate" },
            { TaskStatus, "Status" }
        };

        internal static string GetInternalName(Guid fieldId)
        {
            string name;
            return InternalNames.TryGetValue(fieldId, out name) ? name : fieldId.ToString();
        }
    }

    /// <summary>A content type id: hex text starting with 0x, a child's id starting with its parent's.</summary>
    public struct SPContentTypeId
    {
        private readonly string _id;

        public SPContentTypeId(string id)
        {
            if (id == null || !id.StartsWith("0x", StringComparison.OrdinalIgnoreCase) || !id.Substring(2).All(Uri.IsHexDigit))
                throw new ArgumentException("Invalid content type id '" + id + "'.");
            _id = "0x" + id.Substring(2).ToUpperInvariant();
        }

        public bool IsChildOf(SPContentTypeId id)
        {
            return _id.Length > id._id.Length && _id.StartsWith(id._id, StringComparison.Ordinal);
        }

        public static bool operator ==(SPContentTypeId left, SPContentTypeId right)
        {
            return left._id == right._id;
        }

        public static bool operator !=(SPContentTypeId left, SPContentTypeId right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return obj is SPContentTypeId && this == (SPContentTypeId)obj;
        }

        public override int GetHashCode()
        {
            return (_id ?? string.Empty).GetHashCode();
        }

        public override string ToString()
        {
            return _id;
        }
    }

    public static class SPBuiltInContentTypeId
    {
        public static readonly SPContentTypeId WorkflowTask = new SPContentTypeId("0x010801004E4FD5D508784092AA20394584759B99");
    }

    public class SPContentType
    {
        public SPContentType(SPContentTypeId id, string name)
        {
            Id = id;
            Name = name;
            WorkflowAssociations = new SPWorkflowAssociationCollection();
        }

        public SPContentTypeId Id { get; private set; }

        public string Name { get; private set; }

        public SPWorkflowAssociationCollection WorkflowAssociations { get; private set; }

        internal SPWeb ParentWeb { get; set; }

        /// <summary>Whether it was taken from a read-only collection.</summary>
        internal bool ReadOnlyCopy { get; private set; }

        internal SPContentType AsReadOnly()
        {
            return new SPContentType(Id, Name) { WorkflowAssociations = WorkflowAssociations, ParentWeb = ParentWeb, ReadOnlyCopy = true };
        }

        private void EnsureWritable()
        {
            if (ReadOnlyCopy)
                throw new SPException("The collection cannot be modified.");
        }

        public void AddWorkflowAssociation(SPWorkflowAssociation association)
        {
            EnsureWritable();
            association.ParentContentType = this;
            WorkflowAssociations.Add(association);
        }

        public void UpdateWorkflowAssociation(SPWorkflowAssociation association)
        {
            EnsureWritable();
            WorkflowAssociations.Update(association);
        }

        /// <summary>Pushes this content type's associations to the list content types that derive from it.</summary>
        public void UpdateWorkflowAssociationsOnChildren(bool generateFullChangeList, bool pushDownToContentTypes, bool pushDownToLists)
        {
            EnsureWritable();
            // generateFullChangeList and pushDownToContentTypes are ignored here: only list
            // content types whose id extends this one get the associations. SharePoint, given
            // pushDownToContentTypes, also updates the child content types of the site.
            if (!pushDownToLists)
                return;
            foreach (SPList list in ParentWeb.Lists)
                foreach (SPContentType child in list.ContentTypes.Where(c => c.Id.IsChildOf(Id)))
                    foreach (SPWorkflowAssociation association in WorkflowAssociations)
                        child.WorkflowAssociations.Update(association);
        }
    }

    public class SPContentTypeCollection : IEnumerable<SPContentType>
    {
        private readonly List<SPContentType> _contentTypes;
        private readonly SPWeb _web;
        private readonly bool _readOnly;

        internal SPContentTypeCollection(SPWeb web) : this(web, new List<SPContentType>(), false)
        {
        }

        private SPContentTypeCollection(SPWeb web, List<SPContentType> contentTypes, bool readOnly)
        {
            _web = web;
            _contentTypes = contentTypes;
            _readOnly = readOnly;
        }

        /// <summary>The content type with that id, or null.</summary>
        public SPContentType this[SPContentTypeId id]
        {
            get { return this.FirstOrDefault(c => c.Id == id); }
        }

        internal SPContentTypeCollection AsReadOnly()
        {
            return new SPContentTypeCollection(_web, _contentTypes, true);
        }

        public SPContentType Add(SPContentType contentType)
        {
            if (_readOnly)
                throw new SPException("The collection cannot be modified.");
            contentType.ParentWeb = _web;
            _contentTypes.Add(contentType);
            return contentType;
        }

        public IEnumerator<SPContentType> GetEnumerator()
        {
            return (_readOnly ? _contentTypes.Select(c => c.AsReadOnly()) : _contentTypes).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public abstract class SPFeatureReceiver
    {
        public abstract void FeatureActivated(SPFeatureReceiverProperties properties);

        public abstract void FeatureDeactivating(SPFeatureReceiverProperties properties);

        public abstract void FeatureInstalled(SPFeatureReceiverProperties properties);

        public abstract void FeatureUninstalling(SPFeatureReceiverProperties properties);
    }

    public class SPFeatureReceiverProperties
    {
        public SPFeature Feature { get; set; }
    }

    public class SPFeature
    {
        public SPFeature(object parent)
        {
            Parent = parent;
        }

        /// <summary>What the feature is activated on, a site for a site-scoped feature.</summary>
        public object Parent { get; private set; }
    }
}
