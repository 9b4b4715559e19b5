<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.Workflow" %>
<%-- The workflow settings page SharePoint would give: the associations of a list or content type. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Workflow Settings</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">Workflow Settings</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
<%
    SPWeb web = SPContext.Current.Web;
    string ctype = Request.QueryString["ctype"];
    SPList list = SPContext.Current.List;
    SPWorkflowAssociationCollection associations = string.IsNullOrEmpty(ctype) ? list.WorkflowAssociations
        : (list != null ? list.ContentTypes : web.AvailableContentTypes)[new SPContentTypeId(ctype)].WorkflowAssociations;
%>
  <table border="1" cellpadding="3" id="Associations">
    <tr><th>Name</th><th>Task list</th><th>History list</th><th>Manual</th><th>On create</th><th>On change</th><th>Data</th></tr>
  <% foreach (SPWorkflowAssociation a in associations) { %>
    <tr><td><a href="AddWrkfl.aspx?<%= Server.HtmlEncode(Request.QueryString.ToString()) %>&amp;TemplateID=<%= a.Id %>"><%= Server.HtmlEncode(a.Name) %></a></td>
      <td><%= Server.HtmlEncode(a.TaskListTitle) %></td><td><%= Server.HtmlEncode(a.HistoryListTitle) %></td>
      <td><%= a.AllowManual %></td><td><%= a.AutoStartCreate %></td><td><%= a.AutoStartChange %></td>
      <td><%= Server.HtmlEncode(a.AssociationData) %></td></tr>
  <% } %>
  </table>
</asp:Content>
