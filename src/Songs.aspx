<%@ Page language="c#" Codebehind="Songs.aspx.cs" AutoEventWireup="false" Inherits="MyTunesCS.Songs" %>
<%@ Register TagPrefix="uc1" TagName="Menu" Src="Menu.ascx" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>MyTunes - Songs</title>
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<uc1:Menu id="Menu1" runat="server"></uc1:Menu>
			<p><asp:Label id="LblSongLinks" runat="server"></asp:Label></p>
			<asp:DataGrid id="SongGrid" runat="server" DataSource="<%# SongView %>" AutoGenerateColumns="False" AllowPaging="True" AllowSorting="True" PageSize="20" CellPadding="3">
				<Columns>
					<asp:TemplateColumn>
						<ItemTemplate>
							<asp:CheckBox id="chkSelected" runat="server"></asp:CheckBox>
							<asp:Label id="LblSongID" runat="server" Visible="False" Text='<%# DataBinder.Eval(Container, "DataItem.song_id") %>'></asp:Label>
						</ItemTemplate>
					</asp:TemplateColumn>
					<asp:TemplateColumn>
						<ItemTemplate>
							<img src='<%# FetchImage(Container) %>' width="50" height="50" alt="">
						</ItemTemplate>
					</asp:TemplateColumn>
					<asp:BoundColumn DataField="title" SortExpression="title" HeaderText="Title"></asp:BoundColumn>
					<asp:TemplateColumn SortExpression="artist_id" HeaderText="Artist">
						<ItemTemplate><%# ArtistName(DataBinder.Eval(Container, "DataItem.artist_id")) %></ItemTemplate>
					</asp:TemplateColumn>
					<asp:TemplateColumn SortExpression="album_id" HeaderText="Album">
						<ItemTemplate>
							<a href='Songs.aspx?album_id=<%# DataBinder.Eval(Container, "DataItem.album_id") %>'><%# AlbumName(DataBinder.Eval(Container, "DataItem.album_id")) %></a>
						</ItemTemplate>
					</asp:TemplateColumn>
					<asp:TemplateColumn SortExpression="song_len" HeaderText="Length">
						<ItemTemplate><%# TimeFromMilliseconds(DataBinder.Eval(Container, "DataItem.song_len")) %></ItemTemplate>
					</asp:TemplateColumn>
				</Columns>
				<PagerStyle Mode="NumericPages"></PagerStyle>
			</asp:DataGrid>
			<p>
				<asp:DropDownList id="ListPlaylists" runat="server" DataSource="<%# PlaylistView %>" DataTextField="title" DataValueField="id"></asp:DropDownList>
				<asp:Button id="BtnAddToPlaylist" runat="server" Text="Add to playlist"></asp:Button>
				<asp:Button id="BtnPlaySelected" runat="server" Text="Play selected"></asp:Button>
			</p>
			<asp:Label id="LblStatus" runat="server"></asp:Label>
		</form>
	</body>
</HTML>
