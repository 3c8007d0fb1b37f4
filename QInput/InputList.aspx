<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="InputList.aspx.cs" Inherits="QInput.InputList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>填报列表</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Table ID="Table1" runat="server" />
    </form>
</body>
</html>
