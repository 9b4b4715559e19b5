<%@ Control Language="C#" Inherits="VALNOLIA.SharePoint.Workflow.Example.ModificationForm" %>
<wf:InputForm CellPadding="0" runat="server">
  <wf:InputFormSection Title="Deadline" Description="Give the approvers more days." runat="server">
    <ContentTemplate>
      <wf:InputFormControl LabelText="Days to approve" runat="server">
        <ControlTemplate><asp:TextBox ID="Days" runat="server" /></ControlTemplate>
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
