<%@ Control Language="C#" Inherits="VALNOLIA.SharePoint.Workflow.Example.TaskForm" %>
<wf:InputForm CellPadding="0" runat="server">
  <wf:InputFormSection Title="Sign-off" runat="server">
    <DescriptionTemplate>Due on <asp:Literal ID="DueDate" runat="server" />.</DescriptionTemplate>
    <ContentTemplate>
      <wf:InputFormControl LabelText="Status" runat="server">
        <ControlTemplate><asp:TextBox ID="Status" runat="server" /></ControlTemplate>
      </wf:InputFormControl>
      <wf:InputFormControl LabelText="Comment" runat="server">
        <ControlTemplate><asp:TextBox ID="Comment" runat="server" /></ControlTemplate>
      </wf:InputFormControl>
    </ContentTemplate>
  </wf:InputFormSection>
  <wf:ButtonSection ShowStandardCancelButton="false" runat="server">
    <ButtonTemplate>
      <asp:Button ID="Commit" CommandName="Commit" Text="OK" CssClass="ms-ButtonHeightWidth" runat="server" />
      <asp:Button ID="Cancel" CommandName="Cancel" Text="Cancel" CausesValidation="false" CssClass="ms-ButtonHeightWidth" runat="server" />
    </ButtonTemplate>
  </wf:ButtonSection>
</wf:InputForm>
