<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="VALNOLIA.SharePoint.Workflow.BulkTaskFormHost" %>
<%@ Register TagPrefix="wf" Namespace="VALNOLIA.SharePoint.Workflow" Assembly="VALNOLIA.SharePoint.Workflow" %>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">
  <wf:WorkflowControlPlaceHolder ID="TitlePlaceHolder" Location="Title" AllowedContent="Text" OnCreatingControl="PlaceHolder_CreatingControl" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">
  <wf:WorkflowControlPlaceHolder ID="HeaderPlaceHolder" Location="Header" OnCreatingControl="PlaceHolder_CreatingControl" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageDescription" runat="server">
  <wf:WorkflowControlPlaceHolder ID="PageDescriptionPlaceHolder" Location="PageDescription" OnCreatingControl="PlaceHolder_CreatingControl" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <wf:WorkflowControlPlaceHolder ID="ProgressPlaceHolder" Location="Progress" Visible="false" OnCreatingControl="PlaceHolder_CreatingControl" runat="server" />
  <wf:BulkTaskControlPlaceHolder ID="FormPlaceHolder" Location="Form" RequiredContent="true" OnCreatingControl="PlaceHolder_CreatingControl" OnCreatedControl="BulkTaskControlPlaceHolder_CreatedControl" runat="server" />
</asp:Content>
