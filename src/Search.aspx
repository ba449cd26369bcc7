<%@ Page language="c#" Codebehind="Search.aspx.cs" AutoEventWireup="false" Inherits="MyTunesCS.Search" %>
<%@ Register TagPrefix="uc1" TagName="Menu" Src="Menu.ascx" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>MyTunes - Search</title>
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<uc1:Menu id="Menu1" runat="server"></uc1:Menu>
			<asp:Panel id="PanelArtists" runat="server">
				<asp:DataGrid id="ArtistGrid" runat="server" DataSource="<%# ArtistView %>" AutoGenerateColumns="False" CellPadding="3">
					<Columns>
						<asp:BoundColumn DataField="artist" HeaderText="Artist"></asp:BoundColumn>
					</Columns>
				</asp:DataGrid>
			</asp:Panel>
			<asp:Panel id="PanelAlbums" runat="server">
				<asp:DataGrid id="AlbumGrid" runat="server" DataSource="<%# AlbumView %>" AutoGenerateColumns="False" CellPadding="3">
					<Columns>
						<asp:HyperLinkColumn DataTextField="album" DataNavigateUrlField="album_id" DataNavigateUrlFormatString="Songs.aspx?album_id={0}" HeaderText="Album"></asp:HyperLinkColumn>
					</Columns>
				</asp:DataGrid>
			</asp:Panel>
			<asp:Panel id="PanelSongs" runat="server">
				<asp:DataGrid id="SongGrid" runat="server" DataSource="<%# SongView %>" AutoGenerateColumns="False" CellPadding="3">
					<Columns>
						<asp:BoundColumn DataField="title" HeaderText="Title"></asp:BoundColumn>
						<asp:TemplateColumn HeaderText="Length">
							<ItemTemplate><%# TimeFromMilliseconds(DataBinder.Eval(Container, "DataItem.song_len")) %></ItemTemplate>
						</asp:TemplateColumn>
						<asp:HyperLinkColumn Text="Play" DataNavigateUrlField="song_id" DataNavigateUrlFormatString="PlaySong.aspx?song_id={0}"></asp:HyperLinkColumn>
					</Columns>
				</asp:DataGrid>
			</asp:Panel>
			<p><asp:HyperLink id="LnkBack" runat="server">Back</asp:HyperLink></p>
		</form>
		<form method="get" action="Search.aspx">
			<select name="field">
				<option>Artists</option>
				<option>Albums</option>
				<option>Songs</option>
			</select>
			<input type="text" name="value">
			<input type="submit" value="Search">
		</form>
	</body>
</HTML>
