<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="VALNOLIA.SharePoint.Workflow.InstantiationFormHost" %>
<%@ Register TagPrefix="wf" Namespace="VALNOLIA.SharePoint.Workflow" Assembly="VALNOLIA.SharePoint.Workflow" %>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">
  <wf:WorkflowControlPlaceHolder ID="TitlePlaceHolder" Location="Title" AllowedContent="Text" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">
  <wf:WorkflowControlPlaceHolder ID="HeaderPlaceHolder" Location="Header" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageDescription" runat="server">
  <wf:WorkflowControlPlaceHolder ID="PageDescriptionPlaceHolder" Location="PageDescription" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <wf:WorkflowControlPlaceHolder ID="ProgressPlaceHolder" Location="Progress" Visible="false" runat="server" />
  <wf:ConfigurationControlPlaceHolder ID="FormPlaceHolder" Location="Form" RequiredContent="true" runat="server" />
</asp:Content>
