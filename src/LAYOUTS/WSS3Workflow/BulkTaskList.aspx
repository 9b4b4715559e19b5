<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="VALNOLIA.SharePoint.Workflow.BulkTaskList" %>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Edit Tasks</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">Edit Tasks</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageDescription" runat="server">Pick the workflow and the kind of task to edit all its open tasks at once.</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:Repeater ID="Associations" OnItemDataBound="Associations_ItemDataBound" runat="server">
    <HeaderTemplate><ul class="ms-bulktasklist"></HeaderTemplate>
    <ItemTemplate>
      <li><%# Server.HtmlEncode((string)Eval("Name")) %>
        <asp:Repeater ID="Tasks" runat="server">
          <HeaderTemplate><ul></HeaderTemplate>
          <ItemTemplate><li><a href="<%# Server.HtmlEncode(FormatUrl((Guid)Eval("AssocId"), (int)Eval("TaskType"))) %>"><%# Server.HtmlEncode((string)Eval("Name")) %></a></li></ItemTemplate>
          <FooterTemplate></ul></FooterTemplate>
        </asp:Repeater>
      </li>
    </ItemTemplate>
    <FooterTemplate></ul></FooterTemplate>
  </asp:Repeater>
</asp:Content>
