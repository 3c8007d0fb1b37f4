<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="QLogout.aspx.cs" Inherits="QLogout" %>
