<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="WebForm2.aspx.cs" Inherits="eu.stork.sp.WebForm2" %>
<asp:Literal ID="SPVersionControl" runat="server" />
