<%@ Page language="c#" Codebehind="ScanSongs.aspx.cs" AutoEventWireup="false" Inherits="MyTunesCS.ScanSongs" %>
<%@ Register TagPrefix="uc1" TagName="Menu" Src="Menu.ascx" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>MyTunes - Scan Songs</title>
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<uc1:Menu id="Menu1" runat="server"></uc1:Menu>
			<asp:Panel id="PanelScan" runat="server">
				<h2>Scan songs</h2>
				<p>Adds the MP3 files of the music folder to the database and updates the changed ones.</p>
				<asp:Button id="BtnScanSongs" runat="server" Text="Scan songs"></asp:Button>
			</asp:Panel>
			<asp:Panel id="PanelUnauthorized" runat="server">
				<p>Sorry, only an administrator may scan songs.</p>
			</asp:Panel>
		</form>
	</body>
</HTML>
