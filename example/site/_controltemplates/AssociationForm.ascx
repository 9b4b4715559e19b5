<%@ Control Language="C#" Inherits="VALNOLIA.SharePoint.Workflow.Example.ApprovalSettingsForm" %>
<wf:InputForm CellPadding="0" runat="server">
  <wf:InputFormSection Title="Approver" Description="Who approves the documents, and in how many days." runat="server">
    <ContentTemplate>
      <wf:InputFormControl LabelText="Approver" ExampleText="For example: manager" runat="server">
        <ControlTemplate><asp:TextBox ID="Approver" runat="server" /></ControlTemplate>
      </wf:InputFormControl>
      <wf:InputFormControl LabelText="Days to approve" SmallIndent="true" runat="server">
        <ControlTemplate><asp:TextBox ID="Days" runat="server" /></ControlTemplate>
      </wf:InputFormControl>
    </ContentTemplate>
  </wf:InputFormSection>
  <wf:ButtonSection runat="server">
    <ButtonTemplate>
      <asp:Button ID="Commit" CommandName="Commit" Text="OK" CssClass="ms-ButtonHeightWidth" runat="server" />
      <asp:Button ID="Cancel" CommandName="Cancel" Text="Back" CausesValidation="false" CssClass="ms-ButtonHeightWidth" runat="server" />
    </ButtonTemplate>
  </wf:ButtonSection>
</wf:InputForm>
