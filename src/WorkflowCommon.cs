/*
 * Holds the shared enums and page interfaces that workflow pages use to describe their page kind,
 * association target, serialization and master page choices, and to expose workflow metadata,
 * template, association and load state.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Workflow;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI;
using Microsoft.SharePoint.Utilities;
using System.Web.UI.WebControls;
using VALNOLIA.SharePoint.Workflow.Controls;

namespace VALNOLIA.SharePoint.Workflow
{
    public enum PageType
    {
        Association = 0,
        Instantiation = 1,
        Modification = 2,
        Task = 3,
        BulkTask = 4
    }

    public enum AssociationType
    {
        NotSet = 0,
        List = 1,
        ContentType = 2,
        ListContentType = 3,
    }

    public enum SerializationMode
    {
        Xml,
        Binary
    }

    public enum MasterPageMode
    {
        None,
        Site,
        Application
    }

    /// <summary>
    /// Values are single bits, so Text and Control can be combined as 3 to mean both.
    /// </summary>
    [Flags]
    public enum WorkflowControlPlaceHolderType
    {
        Text = 1,
        Control = 2,
    }

    public interface IWorkflowPage
    {
        WorkflowMetaData WorkflowMetaData { get; }

        SPWorkflowTemplate WorkflowTemplate { get; }

        SPWorkflowAssociation WorkflowAssociation { get; }

        bool IsInitialLoad { get; }

        MasterPageMode MasterPageMode { get; set; }
    }

    /// <typeparam name="TData">Workflow serialized data type</typeparam>
    interface IWorkflowDataPage<TData> : IWorkflowPage where TData : class
    {
        TData GetData();
    }
}
