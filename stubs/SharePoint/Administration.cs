// Stand-in for SharePoint's administration object model (namespace Microsoft.SharePoint.Administration), which no
// registry serves: a web application keeping its web.config as XML in memory, written from this project's callers.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace Microsoft.SharePoint.Administration
{
    public class SPWebApplication
    {
        private readonly Collection<SPWebConfigModification> _webConfigModifications = new Collection<SPWebConfigModification>();

        public SPWebApplication()
        {
            WebService = new SPWebService(this);
            WebConfig = new XmlDocument();
            WebConfig.LoadXml("<configuration><SharePoint><SafeControls /></SharePoint></configuration>");
        }

        public Collection<SPWebConfigModification> WebConfigModifications
        {
            get { return _webConfigModifications; }
        }

        public SPWebService WebService { get; private set; }

        /// <summary>The web application's web.config.</summary>
        public XmlDocument WebConfig { get; private set; }

        internal List<SPWebConfigModification> SavedModifications { get; private set; } = new List<SPWebConfigModification>();

        /// <summary>Saves the web application, its modifications included.</summary>
        public void Update()
        {
            SavedModifications = _webConfigModifications.ToList();
        }
    }

    public class SPWebService
    {
        private readonly SPWebApplication _webApplication;
        private List<SPWebConfigModification> _applied = new List<SPWebConfigModification>();

        internal SPWebService(SPWebApplication webApplication)
        {
            _webApplication = webApplication;
        }

        /// <summary>Applies the saved modifications to the web.config and takes out those removed since the last time.</summary>
        public void ApplyWebConfigModifications()
        {
            XmlDocument config = _webApplication.WebConfig;
            foreach (SPWebConfigModification removed in _applied.Except(_webApplication.SavedModifications))
            {
                XmlNode node = config.SelectSingleNode(removed.Path + "/" + removed.Name);
                if (node != null)
                    node.ParentNode.RemoveChild(node);
            }

            foreach (SPWebConfigModification modification in _webApplication.SavedModifications)
            {
                XmlNode parent = config.SelectSingleNode(modification.Path);
                // Only EnsureChildNode is written to the document in this stub; EnsureAttribute
                // and EnsureSection modifications are skipped, whereas SharePoint applies all
                // three types to the web application's web.config files.
                if (modification.Type == SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode && parent.SelectSingleNode(modification.Name) == null)
                {
                    XmlDocumentFragment fragment = config.CreateDocumentFragment();
                    fragment.InnerXml = modification.Value;
                    parent.AppendChild(fragment);
                }
            }
            _applied = _webApplication.SavedModifications.ToList();
        }
    }

    /// <summary>A change to web.config.</summary>
    public class SPWebConfigModification
    {
        public enum SPWebConfigModificationType
        {
            EnsureChildNode,
            EnsureAttribute,
            EnsureSection
        }

        public string Name { get; set; }

        public string Path { get; set; }

        public string Owner { get; set; }

        public SPWebConfigModificationType Type { get; set; }

        public string Value { get; set; }
    }
}
