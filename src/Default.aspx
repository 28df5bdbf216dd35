<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="eu.stork.sp._Default" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><asp:Localize ID="LblPageTitle" runat="server" Text="<%$ Resources:LblPageTitle %>" /></title>
</head>
<body>
    <h1><asp:Label ID="LblDefaultPageTitle" runat="server" Text="<%$ Resources:LblDefaultPageTitle %>" /></h1>
    <form id="form1" runat="server">
        <h2><asp:Label ID="LblTitle" runat="server" Text="<%$ Resources:LblTitle %>" /></h2>
        <table>
            <tr><td><asp:Label ID="LblSPEPSCountry" runat="server" Text="<%$ Resources:LblSPEPSCountry %>" /></td>
                <td><asp:DropDownList ID="countryList" runat="server" Visible="false" /></td></tr>
            <tr><td><asp:Label ID="LblCPEPSCountry" runat="server" Text="<%$ Resources:LblCPEPSCountry %>" /></td>
                <td><asp:DropDownList ID="DropDownListCPEPSCountry" runat="server" /></td></tr>
            <tr><td><asp:Label ID="LblProviderName" runat="server" Text="<%$ Resources:LblProviderName %>" /></td>
                <td><asp:TextBox ID="TextBoxProviderName" runat="server" Columns="50" /></td></tr>
            <tr><td><asp:Label ID="LabelQAALevel" runat="server" Text="<%$ Resources:LblQAALevel %>" /></td>
                <td><asp:TextBox ID="TextBoxQAALevel" runat="server" Columns="5" /></td></tr>
            <tr><td><asp:Label ID="LblIssuer" runat="server" Text="<%$ Resources:LblIssuer %>" /></td>
                <td><asp:TextBox ID="TextBoxSAMLIssuer" runat="server" Columns="50" /></td></tr>
            <tr><td><asp:Label ID="LblReturnURL" runat="server" Text="<%$ Resources:LblReturnURL %>" /></td>
                <td><asp:TextBox ID="TextBoxReturnURL" runat="server" Columns="50" /></td></tr>
        </table>
        <h3><asp:Label ID="LblAttrs" runat="server" Text="<%$ Resources:LblAttrs %>" /></h3>
        <table>
            <tr><th><%= GetLocalResourceObject("LblAttr") %></th><th><%= GetLocalResourceObject("LblRequired") %></th></tr>
            <tr><td><asp:CheckBox ID="CheckBoxAllAttr" runat="server" AutoPostBack="true" Text="<%$ Resources:LblAllAttr %>"
                        OnCheckedChanged="CheckBoxAllAttr_CheckedChanged" /></td>
                <td><asp:CheckBox ID="CheckBoxAllRequired" runat="server" AutoPostBack="true" Text="<%$ Resources:LblAllRequired %>"
                        OnCheckedChanged="CheckBoxAllRequired_CheckedChanged" /></td></tr>
            <tr><td><asp:CheckBoxList ID="cbListAttributes" runat="server" /></td>
                <td><asp:CheckBoxList ID="cbListRequired" runat="server" /></td></tr>
        </table>
        <asp:Table ID="TableSAMLTests" runat="server" Visible="false">
            <asp:TableRow><asp:TableCell>
                <asp:CheckBox ID="CheckBoxXMLMalFormed" runat="server" Text="XML mal formado" />
            </asp:TableCell></asp:TableRow>
            <asp:TableRow><asp:TableCell>
                <asp:CheckBox ID="CheckBoxSendTwice" runat="server" AutoPostBack="true" Text="Enviar duas vezes"
                    OnCheckedChanged="CheckBoxSendTwice_CkeckedChanged" />
                <asp:LinkButton ID="LinkButtonGenerateRequest" runat="server" Visible="false" Text="Gerar pedido" OnClick="GenerateRequest" /><br />
                <asp:TextBox ID="TextBoxSAMLrequest" runat="server" Visible="false" TextMode="MultiLine" Rows="4" Columns="80" />
            </asp:TableCell></asp:TableRow>
            <asp:TableRow><asp:TableCell>
                <asp:CheckBox ID="CheckBoxChangeDestination" runat="server" Text="Alterar o destino" />
            </asp:TableCell></asp:TableRow>
            <asp:TableRow><asp:TableCell>
                <asp:CheckBox ID="CheckBoxChangeSignedContent" runat="server" Text="Alterar o conteúdo assinado" />
            </asp:TableCell></asp:TableRow>
            <asp:TableRow><asp:TableCell>
                <asp:CheckBox ID="CheckBoxNoSAMLv2Schema" runat="server" AutoPostBack="true" Text="Pedido fora do esquema SAMLv2"
                    OnCheckedChanged="CheckBoxNoSAMLv2Schema_OnCheckedChanged" /><br />
                <asp:TextBox ID="TextBoxNotSAMLv2Schema" runat="server" Visible="false" TextMode="MultiLine" Rows="4" Columns="80" />
            </asp:TableCell></asp:TableRow>
            <asp:TableRow><asp:TableCell>
                <asp:CheckBox ID="CheckBoxInvalidAttributes" runat="server" AutoPostBack="true" Text="Atributos inválidos"
                    OnCheckedChanged="CheckBoxInvalidAttributes_OnCheckedChanged" /><br />
                <asp:TextBox ID="TextBoxInvalidAttributes" runat="server" Visible="false" TextMode="MultiLine" Rows="4" Columns="80" />
            </asp:TableCell></asp:TableRow>
        </asp:Table>
        <asp:Button ID="btnPOST" runat="server" Text="Submit" OnClick="do_POST" />
    </form>
</body>
</html>
