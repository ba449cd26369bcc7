<%@ Control Language="c#" AutoEventWireup="false" Codebehind="Menu.cs" Inherits="MyTunesCS.Menu" %>
<table cellspacing="2" cellpadding="0">
	<tr>
		<td><asp:ImageButton id="ArtistBtn" runat="server" AlternateText="Artists" CausesValidation="False" CommandName="Search.aspx?field=Artists&amp;value="></asp:ImageButton></td>
		<td><asp:ImageButton id="AlbumBtn" runat="server" AlternateText="Albums" CausesValidation="False" CommandName="Search.aspx?field=Albums&amp;value="></asp:ImageButton></td>
		<td><asp:ImageButton id="SongBtn" runat="server" AlternateText="Songs" CausesValidation="False" CommandName="Songs.aspx"></asp:ImageButton></td>
		<td><asp:ImageButton id="PlaylistBtn" runat="server" AlternateText="Lists" CausesValidation="False" CommandName="Playlists.aspx"></asp:ImageButton></td>
		<td><asp:ImageButton id="AccountBtn" runat="server" AlternateText="Account" CausesValidation="False" CommandName="Login.aspx?mode=lostpassword"></asp:ImageButton></td>
		<td><asp:ImageButton id="AdminBtn" runat="server" AlternateText="Admin" CausesValidation="False" CommandName="ScanSongs.aspx"></asp:ImageButton></td>
	</tr>
</table>
