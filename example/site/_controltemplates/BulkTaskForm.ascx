<%@ Control Language="C#" Inherits="VALNOLIA.SharePoint.Workflow.Example.BulkTaskForm" %>
<table class="ms-listviewtable">
  <tr><th>Document</th><th>Status</th><th>Comment</th></tr>
  <asp:Repeater ID="TaskItems" runat="server">
    <ItemTemplate>
      <tr>
        <td><asp:HiddenField ID="ListItemId" Value='<%# Eval("ListItemId") %>' runat="server" /><%# Server.HtmlEncode((string)Eval("DisplayName")) %></td>
        <td><asp:TextBox ID="Status" Text='<%# ((VALNOLIA.SharePoint.Workflow.TaskItem)Container.DataItem)[Microsoft.SharePoint.SPBuiltInFieldId.TaskStatus] %>' runat="server" /></td>
        <td><asp:TextBox ID="Comment" Text='<%# ((VALNOLIA.SharePoint.Workflow.TaskItem)Container.DataItem).ExtendedProperties["Comment"] %>' runat="server" /></td>
      </tr>
    </ItemTemplate>
  </asp:Repeater>
</table>
<asp:Button ID="Commit" CommandName="Commit" Text="OK" runat="server" />
<asp:Button ID="Cancel" CommandName="Cancel" Text="Cancel" CausesValidation="false" runat="server" />
