<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" %>
<%@ Import Namespace="VALNOLIA.SharePoint.Workflow.Example" %>
<%@ Import Namespace="System.Linq" %>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Example site</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">Example site</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <ul>
  <% foreach (string address in ExampleSite.Addresses()) { int split = address.IndexOf("http"); %>
    <li><a href="<%= Server.HtmlEncode(address.Substring(split)) %>"><%= Server.HtmlEncode(address.Substring(0, split).Trim().TrimEnd(':')) %></a></li>
  <% } %>
    <li><a href="_layouts/AddWrkfl.aspx?ctype=<%= ExampleSite.DocumentTypeId %>">Associate with the site content type Document</a></li>
    <li><a href="_layouts/AddWrkfl.aspx?List=<%= ExampleSite.Documents.ID %>&amp;ctype=<%= ExampleSite.Documents.ContentTypes.First().Id %>">Associate with the Documents list's content type Document</a></li>
    <li><a href="Lists/Tasks/AllItems.aspx">Tasks</a></li>
  </ul>
</asp:Content>
