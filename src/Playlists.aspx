<%@ Page language="c#" Codebehind="Playlists.aspx.cs" AutoEventWireup="false" Inherits="MyTunesCS.Playlists" %>
<%@ Register TagPrefix="uc1" TagName="Menu" Src="Menu.ascx" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>MyTunes - Playlists</title>
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<uc1:Menu id="Menu1" runat="server"></uc1:Menu>
			<asp:ValidationSummary id="ValidationSummary1" runat="server"></asp:ValidationSummary>
			<asp:Label id="LblError" runat="server" ForeColor="Red" EnableViewState="False"></asp:Label>
			<asp:Panel id="PanelMain" runat="server">
				<h2><asp:Label id="LblPlaylistTitle" runat="server"></asp:Label></h2>
				<asp:DataGrid id="PlaylistGrid" runat="server" DataSource="<%# PlaylistView %>" AutoGenerateColumns="False" AllowSorting="True" CellPadding="3">
					<Columns>
						<asp:TemplateColumn SortExpression="title" HeaderText="Title">
							<ItemTemplate>
								<asp:Label id="LblListID" runat="server" Visible="False" Text='<%# DataBinder.Eval(Container, "DataItem.id") %>'></asp:Label>
								<a href='PlaylistDetails.aspx?list_id=<%# DataBinder.Eval(Container, "DataItem.id") %>'><%# DataBinder.Eval(Container, "DataItem.title") %></a>
							</ItemTemplate>
							<EditItemTemplate>
								<asp:Label id="LblEditID" runat="server" Visible="False" Text='<%# DataBinder.Eval(Container, "DataItem.id") %>'></asp:Label>
								<asp:TextBox id="TxtListTitle" runat="server" Text='<%# DataBinder.Eval(Container, "DataItem.title") %>'></asp:TextBox>
							</EditItemTemplate>
						</asp:TemplateColumn>
						<asp:EditCommandColumn EditText="Rename" UpdateText="Update" CancelText="Cancel"></asp:EditCommandColumn>
						<asp:ButtonColumn Text="Delete" CommandName="Delete"></asp:ButtonColumn>
					</Columns>
				</asp:DataGrid>
				<p><asp:Button id="BtnCreateNew" runat="server" Text="New playlist" CausesValidation="False"></asp:Button></p>
			</asp:Panel>
			<asp:Panel id="PanelNewPlaylist" runat="server" Visible="False">
				<h2>New playlist</h2>
				Title:
				<asp:TextBox id="TxtPlaylistTitle" runat="server"></asp:TextBox>
				<asp:RequiredFieldValidator id="RequiredFieldPlaylistTitle" runat="server" ControlToValidate="TxtPlaylistTitle" ErrorMessage="Please enter a title for the playlist.">*</asp:RequiredFieldValidator>
				<asp:Button id="BtnCreatePlaylist" runat="server" Text="Create"></asp:Button>
				<asp:Button id="BtnCancel" runat="server" Text="Cancel" CausesValidation="False"></asp:Button>
			</asp:Panel>
		</form>
	</body>
</HTML>
