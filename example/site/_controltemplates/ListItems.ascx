<%@ Control Language="C#" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="System.Collections" %>
<%-- A list's view as SharePoint would give it: the toolbar's menu and the items with their values. --%>
<div class="ms-menutoolbar"><wf:BulkTaskProcessingButton ID="EditTasks" runat="server" /></div>
<table border="1" cellpadding="3" class="ms-listviewtable">
<%
    SPList list = SPContext.Current.List;
    for (int id = 1; ; id++) {
        SPListItem item;
        try { item = list.GetItemById(id); } catch (ArgumentException) { break; }
%>
  <tr><td><%= item.ID %></td><td><%= Server.HtmlEncode(item.Title) %></td>
    <td><%= Server.HtmlEncode(Convert.ToString(item[SPBuiltInFieldId.TaskStatus])) %></td>
    <td><% foreach (DictionaryEntry e in Microsoft.SharePoint.Workflow.SPWorkflowTask.GetExtendedPropertiesAsHashtable(item)) { %><%= Server.HtmlEncode(e.Key + "=" + e.Value) %> <% } %></td></tr>
<% } %>
</table>
