<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SuccessPage.aspx.cs" Inherits="eu.stork.sp.WebForm1" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><asp:Localize ID="LblPageTitle" runat="server" Text="<%$ Resources:LblPageTitle %>" /></title>
</head>
<body>
    <h1><asp:Label ID="LblSuccessTitle" runat="server" Text="<%$ Resources:LblSuccessTitle %>" /></h1>
    <form id="form1" runat="server">
        <asp:PlaceHolder ID="attributeList" runat="server" />
        <p><a href="Default.aspx"><asp:Localize ID="Localize1" runat="server" Text="<%$ Resources:LblBack %>" /></a></p>
    </form>
</body>
</html>
