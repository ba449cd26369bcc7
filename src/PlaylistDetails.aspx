<%@ Page language="c#" Codebehind="PlaylistDetails.aspx.cs" AutoEventWireup="false" Inherits="MyTunesCS.PlaylistDetails" %>
<%@ Register TagPrefix="uc1" TagName="Menu" Src="Menu.ascx" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>MyTunes - Playlist</title>
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<uc1:Menu id="Menu1" runat="server"></uc1:Menu>
			<h2><asp:Label id="LblPlaylistHeader" runat="server">Playlist</asp:Label></h2>
			<asp:Label id="LblListID" runat="server" Visible="False"></asp:Label>
			<asp:DataGrid id="PlaylistItemsGrid" runat="server" DataSource="<%# PlaylistItemsView %>" AutoGenerateColumns="False" CellPadding="3">
				<Columns>
					<asp:TemplateColumn>
						<ItemTemplate>
							<asp:CheckBox id="chkSelected" runat="server"></asp:CheckBox>
							<asp:Label id="LblItemID" runat="server" Visible="False" Text='<%# DataBinder.Eval(Container, "DataItem.id") %>'></asp:Label>
						</ItemTemplate>
					</asp:TemplateColumn>
					<asp:TemplateColumn HeaderText="Title">
						<ItemTemplate><%# SongTitle(DataBinder.Eval(Container, "DataItem.song_id")) %></ItemTemplate>
					</asp:TemplateColumn>
					<asp:TemplateColumn HeaderText="Artist">
						<ItemTemplate><%# ArtistNameForSong(DataBinder.Eval(Container, "DataItem.song_id")) %></ItemTemplate>
					</asp:TemplateColumn>
					<asp:TemplateColumn HeaderText="Album">
						<ItemTemplate><%# AlbumNameForSong(DataBinder.Eval(Container, "DataItem.song_id")) %></ItemTemplate>
					</asp:TemplateColumn>
					<asp:ButtonColumn Text="Remove" CommandName="Delete"></asp:ButtonColumn>
				</Columns>
			</asp:DataGrid>
			<p>
				<asp:Button id="BtnRemoveSelected" runat="server" Text="Remove selected"></asp:Button>
				<asp:Button id="BtnPlayAll" runat="server" Text="Play all"></asp:Button>
				<asp:Button id="BtnPlaySelected" runat="server" Text="Play selected"></asp:Button>
			</p>
			<asp:Label id="LblStatus" runat="server"></asp:Label>
		</form>
	</body>
</HTML>
