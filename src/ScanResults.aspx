<%@ Page language="c#" Codebehind="ScanResults.aspx.cs" AutoEventWireup="false" Inherits="MyTunesCS.ScanResults" %>
<%@ Register TagPrefix="uc1" TagName="Menu" Src="Menu.ascx" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>MyTunes - Scan Results</title>
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<uc1:Menu id="Menu1" runat="server"></uc1:Menu>
			<h2>Scan results</h2>
			<asp:Label id="LblResults" runat="server"></asp:Label>
			<p><asp:HyperLink id="LnkReloadDB" runat="server" NavigateUrl="Songs.aspx?reload=1">Reload the database and show the songs</asp:HyperLink><br>
				<asp:HyperLink id="LnkAdminPage" runat="server" NavigateUrl="ScanSongs.aspx">Back to the admin page</asp:HyperLink></p>
		</form>
	</body>
</HTML>
