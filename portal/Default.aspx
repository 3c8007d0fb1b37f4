<%@ Page Language="C#" MasterPageFile="~/QMasterPage.master" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="Default" Title="QReport" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
</asp:Content>
