<%@ Page Language="C#" MasterPageFile="~/QMasterPage.master" AutoEventWireup="true" CodeBehind="QReport.aspx.cs" Inherits="QReport" Title="QReport" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:PlaceHolder ID="placeHolderExportButtons" runat="server" />
    <asp:PlaceHolder ID="placeHolderReportBody" runat="server" />
</asp:Content>
