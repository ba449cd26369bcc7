<%@ Page language="c#" Codebehind="PlaySong.aspx.cs" AutoEventWireup="false" Inherits="MyTunesCS.PlaySong" %>
<HTML>
	<body>
		<asp:Label id="LblError" runat="server"></asp:Label>
	</body>
</HTML>
