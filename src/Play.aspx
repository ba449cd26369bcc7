<%@ Page language="c#" Codebehind="Play.aspx.cs" AutoEventWireup="false" Inherits="MyTunesCS.Play" %>
<HTML>
	<body>
		<asp:Label id="LblError" runat="server"></asp:Label>
	</body>
</HTML>
