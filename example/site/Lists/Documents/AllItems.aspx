<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="ex" TagName="ListItems" Src="~/_controltemplates/ListItems.ascx" %>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Documents</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">Documents</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server"><ex:ListItems runat="server" /></asp:Content>
