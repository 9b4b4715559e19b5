<%@ Page Language="C#" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.Workflow" %>
<%-- The add-workflow form SharePoint would give: it posts its fields to the association form. --%>
<%
    SPWeb web = SPContext.Current.Web;
    string target = "WSS3Workflow/AssociationFormHost.aspx?List=" + Server.UrlEncode(Request.QueryString["List"]) + "&ctype=" + Server.UrlEncode(Request.QueryString["ctype"]);
    string existing = Request.QueryString["TemplateID"];
%>
<!DOCTYPE html>
<html>
<head><title>Add a Workflow</title></head>
<body style="font-family: tahoma, sans-serif; font-size: 8pt">
  <h2>Add a Workflow</h2>
  <form method="post" action="<%= Server.HtmlEncode(target) %>" id="AddWorkflow">
    <p>Workflow: <select name="WorkflowDefinition"><% foreach (SPWorkflowTemplate template in web.WorkflowTemplates) { %><option value="<%= template.Id %>"><%= Server.HtmlEncode(template.Name) %></option><% } %></select></p>
    <p>Name: <input name="WorkflowName" value="New approval" /></p>
    <p>Task list: <select name="TaskList"><option value="zApproval Tasks">New task list "Approval Tasks"</option><% foreach (SPList list in web.Lists) { %><option value="<%= list.ID %>"><%= Server.HtmlEncode(list.Title) %></option><% } %></select></p>
    <p>History list: <select name="HistoryList"><% foreach (SPList list in web.Lists) { %><option value="<%= list.ID %>"><%= Server.HtmlEncode(list.Title) %></option><% } %></select></p>
    <p><label><input type="checkbox" name="AllowManual" checked="checked" /> Allow manual start</label>
       <label><input type="checkbox" name="AutoStartCreate" /> Start on create</label>
       <label><input type="checkbox" name="AutoStartChange" /> Start on change</label></p>
    <p>Update the lists' content types: <select name="UpdateLists"><option>false</option><option>true</option></select></p>
    <% if (!string.IsNullOrEmpty(existing)) { %><input type="hidden" name="GuidAssoc" value="<%= Server.HtmlEncode(existing) %>" /><% } %>
    <p><input type="submit" value="Next" /></p>
  </form>
</body>
</html>
