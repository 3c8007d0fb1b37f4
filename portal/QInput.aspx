<%@ Page Language="C#" MasterPageFile="~/QMasterPage.master" AutoEventWireup="true" CodeBehind="QInput.aspx.cs" Inherits="QInput" Title="QInput" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:PlaceHolder ID="placeHolderInput" runat="server" />
</asp:Content>
