<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="QLogin.aspx.cs" Inherits="QLogin" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>登录</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Login ID="Login1" runat="server" OnAuthenticate="Login1_Authenticate"
            TitleText="登录" UserNameLabelText="帐号:" PasswordLabelText="密码:" LoginButtonText="登录"
            DisplayRememberMe="false" />
    </form>
</body>
</html>
