/*
 * Adds a SafeControl entry to web.config for the web application of the site where the feature is
 * activated, and removes it when the feature is deactivated. Both events go through
 * HandleConfigChange. It builds the modification, passes it with the web application's
 * modification collection to a delegate that adds or removes it, then saves and applies the
 * change. Install and uninstall do nothing.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System;
using System.Collections.ObjectModel;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// Represents the receiver for the main workflow feature.
    /// </summary>
    public class FeatureReceiver : SPFeatureReceiver
    {
        /// <summary>
        /// Takes the web application's stored modification collection and the freshly built
        /// modification, so each caller decides how to change the collection.
        /// </summary>
        private delegate void ConfigActionHandler(Collection<SPWebConfigModification> collection, SPWebConfigModification item);

        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            HandleConfigChange(properties, delegate(Collection<SPWebConfigModification> collection, SPWebConfigModification item)
                                            {
                                                // Each activation adds a new entry, and
                                                // deactivation's backward loop removes every entry
                                                // with this name and owner, so repeated adds are all
                                                // cleared.
                                                collection.Add(item);
                                            });
        }

        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            HandleConfigChange(properties, delegate(Collection<SPWebConfigModification> collection, SPWebConfigModification item)
                                            {
                                                // The stored entries are other objects than the one built here, so
                                                // they are found by name and owner.
                                                for (int i = collection.Count - 1; i >= 0; i--)
                                                    if (collection[i].Name == item.Name && collection[i].Owner == item.Owner)
                                                        collection.RemoveAt(i);
                                            });
        }

        /// <summary>
        /// Only activation and deactivation touch web.config.
        /// </summary>
        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
        }

        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
        }

        private void HandleConfigChange(SPFeatureReceiverProperties properties, ConfigActionHandler handler)
        {
            // The cast requires a site-scoped feature; any other parent type throws
            // InvalidCastException here.
            SPSite site = (SPSite) properties.Feature.Parent;
            SPWebApplication app = site.WebApplication;
            // Activation and deactivation build modifications with the same name and owner, by
            // which deactivation finds the entries that activation stored.
            handler(app.WebConfigModifications, CreateModification(properties));
            // Persists the changed collection, then the next line writes the stored modifications
            // into the web.config files.
            app.Update();
            app.WebService.ApplyWebConfigModifications();
        }

        private static SPWebConfigModification CreateModification(SPFeatureReceiverProperties properties)
        {
            // Name is an XPath relative to Path that EnsureChildNode uses to find an existing
            // node, and Value is the node inserted when none matches.
            return new SPWebConfigModification() {Name = "SafeControl[@Assembly='VALNOLIA.SharePoint.Workflow, Version=1.0.0.0, Culture=neutral, PublicKeyToken=d3a33f5f62ef53ef'][@Namespace='VALNOLIA.SharePoint.Workflow'][@TypeName='*'][@Safe='True']", Path = "configuration/SharePoint/SafeControls", Owner = "VALNOLIA.SharePoint.Workflow", Type = SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode, Value = "<SafeControl Assembly=\"VALNOLIA.SharePoint.Workflow, Version=1.0.0.0, Culture=neutral, PublicKeyToken=d3a33f5f62ef53ef\" Namespace=\"VALNOLIA.SharePoint.Workflow\" TypeName=\"*\" Safe=\"True\" />"};
        }
    }
}
