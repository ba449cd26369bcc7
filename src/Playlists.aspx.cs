/*
 * Lists the signed-in customer's playlists from the shared MusicDS and lets them create, rename,
 * delete and sort them. Page_Load filters the playlist view by the session's CustID and, when that
 * leaves no rows, swaps PanelMain for the new-playlist panel. Create and rename first look for a
 * playlist of the same customer with the same title. Delete removes the child playlist_item rows
 * first and writes the item table before the playlist table. Sorting flips between ascending and
 * descending by comparing with Session["lastSort"], which the first load seeds.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace MyTunesCS
{
	/// <summary>
	/// Summary description for Playlists.
	/// </summary>
	public class Playlists : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Panel PanelMain;
		protected System.Web.UI.WebControls.Label LblPlaylistTitle;
		protected MusicDS db;
		protected System.Data.DataView PlaylistView;
		protected System.Web.UI.WebControls.DataGrid PlaylistGrid;
		protected System.Web.UI.WebControls.Button BtnCreateNew;
		protected System.Web.UI.WebControls.Panel PanelNewPlaylist;
		protected System.Web.UI.WebControls.TextBox TxtPlaylistTitle;
		protected System.Web.UI.WebControls.Button BtnCreatePlaylist;
		protected System.Web.UI.WebControls.Button BtnCancel;
		protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldPlaylistTitle;
		protected System.Web.UI.WebControls.Label LblError;

		private void Page_Load(object sender, System.EventArgs e)
		{
			Global global = (Global)HttpContext.Current.ApplicationInstance;
			db = global.MusicData;
			// Repoints the view from the empty MusicDS made in InitializeComponent to the shared
			// table.
			PlaylistView.Table = db.playlist;

			// Get the customer name for the title
			MusicDS.customerRow customerRow = db.customer.FindByid(Convert.ToInt32(Session["CustID"]));
			// A missing CustID becomes 0 through Convert.ToInt32, finds no customer and shows the
			// unknown-user title.
			if (customerRow != null)
				LblPlaylistTitle.Text = customerRow.first_name + " " + customerRow.last_name + "'s Playlists";
			else
				LblPlaylistTitle.Text = "Unknown User's Playlist";

			// List playlists for customer
			PlaylistView.RowFilter = "cust_id = " + Convert.ToInt32(Session["CustID"]);

			// Checked on postbacks too, so with no playlists the create panel is set before any
			// button handler runs; BtnCancel can still switch back to the empty main panel.
			if (PlaylistView.Count == 0)
			{	// Show new playlist controls
				PanelMain.Visible = false;
				PanelNewPlaylist.Visible = true;
			}
			else if (!IsPostBack)
			{	// Show the playlists
				PlaylistView.Sort = "title";
				// PlaylistGrid_SortCommand compares the next sort expression against this value.
				Session["lastSort"] = PlaylistView.Sort;
				PlaylistGrid.DataBind();				
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.db = new MusicDS();
			this.PlaylistView = new System.Data.DataView();
			((System.ComponentModel.ISupportInitialize)(this.db)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PlaylistView)).BeginInit();
			this.PlaylistGrid.CancelCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.PlaylistGrid_CancelCommand);
			this.PlaylistGrid.EditCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.PlaylistGrid_EditCommand);
			this.PlaylistGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.PlaylistGrid_SortCommand);
			this.PlaylistGrid.UpdateCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.PlaylistGrid_UpdateCommand);
			this.PlaylistGrid.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.PlaylistGrid_DeleteCommand);
			this.BtnCreateNew.Click += new System.EventHandler(this.BtnCreateNew_Click);
			this.BtnCreatePlaylist.Click += new System.EventHandler(this.BtnCreatePlaylist_Click);
			this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
			// 
			// db
			// 
			this.db.DataSetName = "MusicDS";
			this.db.Locale = new System.Globalization.CultureInfo("en-US");
			// 
			// PlaylistView
			// 
			this.PlaylistView.Table = this.db.playlist;
			this.Load += new System.EventHandler(this.Page_Load);
			((System.ComponentModel.ISupportInitialize)(this.db)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PlaylistView)).EndInit();

		}
		#endregion

		private void BtnCreateNew_Click(object sender, System.EventArgs e)
		{
			PanelMain.Visible = false;
			PanelNewPlaylist.Visible = true;
		}

		private void BtnCreatePlaylist_Click(object sender, System.EventArgs e)
		{
			// Runs RequiredFieldPlaylistTitle, so an empty title creates nothing.
			Page.Validate();
			if (Page.IsValid)
			{
				Global global = (Global)HttpContext.Current.ApplicationInstance;

				// Make sure a playlist with that title doesn't already exist
				MusicDS.playlistRow[] rows = (MusicDS.playlistRow[])global.MusicData.playlist.Select("cust_id = " + Session["CustID"] + " AND title = '"+TxtPlaylistTitle.Text.Replace("'", "''")+"'");
				// The filter matches cust_id and the title with apostrophes doubled; any match
				// blocks creation.
				if (rows.Length == 0)
				{
					// Create new playlist
					MusicDS.playlistRow row = global.MusicData.playlist.NewplaylistRow();
					// Requires CustID in the session as a boxed int; the direct cast throws
					// otherwise.
					row.cust_id = (int)Session["CustID"];
					row.title = TxtPlaylistTitle.Text;
					global.MusicData.playlist.AddplaylistRow(row);
					// The new row is written right after it is added to the table.
					global.UpdatePlaylistTable();
				
					// Show the playlist grid
					PanelMain.Visible = true;
					PanelNewPlaylist.Visible = false;
					// Rebinding shows the new playlist in the grid.
					PlaylistGrid.DataBind();
				}
				else
				{
					LblError.Text = "You already have a playlist with that title.  Please try again.";
				}
			}
		}

		private void BtnCancel_Click(object sender, System.EventArgs e)
		{
			// Show main panel again
			PanelMain.Visible = true;
			PanelNewPlaylist.Visible = false;
		}

		private void PlaylistGrid_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			// Toggle example: with lastSort "title", clicking title sorts "title DESC"; clicking
			// again compares "title DESC" with "title", finds no match and returns to "title".
			if (Session["lastSort"].ToString() == e.SortExpression)
				PlaylistView.Sort = e.SortExpression + " DESC";
			else
				PlaylistView.Sort = e.SortExpression;
			Session["lastSort"] = PlaylistView.Sort;
			PlaylistGrid.DataBind();
		}

		private void PlaylistGrid_EditCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// Switches that row to its edit template; the rebind draws it.
			PlaylistGrid.EditItemIndex = e.Item.ItemIndex;
			PlaylistGrid.DataBind();
		}

		private void PlaylistGrid_DeleteCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			Global global = (Global)HttpContext.Current.ApplicationInstance;
			// The delete button's row carries the playlist id in LblListID.
			int id = int.Parse(((Label)e.Item.FindControl("LblListID")).Text);
			MusicDS.playlistRow playlist = global.MusicData.playlist.FindByid(id);
			if (playlist != null)
			{
				// Kept before Delete so the message can still name the playlist.
				string title = playlist.title;
                
				// Delete the children in playlist_items		
				MusicDS.playlist_itemRow[] rows = playlist.Getplaylist_itemRows();
				// Each child item row is marked deleted before its parent playlist.
				foreach (MusicDS.playlist_itemRow row in rows)
					row.Delete();
				
				// Delete the playlist entry
				playlist.Delete();
				// The item table is written before the playlist table, so item rows go out before
				// the playlist row they point to.
				global.UpdatePlaylistItemTable();
				global.UpdatePlaylistTable();
				PlaylistGrid.DataBind();
				LblError.Text = "Playlist " + title + " has been deleted.";
			}
			else
				LblError.Text = "Unable to find playlist in database.";		
		}

		private void PlaylistGrid_UpdateCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			Global global = (Global)HttpContext.Current.ApplicationInstance;
			// The edit template holds the id in LblEditID, not the LblListID of the display row.
			int id = int.Parse(((Label)e.Item.FindControl("LblEditID")).Text);
			string title = ((TextBox)e.Item.FindControl("TxtListTitle")).Text;
			MusicDS.playlistRow playlist = global.MusicData.playlist.FindByid(id);
			if (playlist != null)
			{
				// Make sure no playlist with that title
				MusicDS.playlistRow[] rows = (MusicDS.playlistRow[])global.MusicData.playlist.Select("cust_id = " + Session["CustID"] + " AND title = '" + title.Replace("'", "''") + "'");
				// The new title is written only when no playlist of this customer already has it;
				// otherwise the row keeps its old title.
				if (rows.Length == 0)
				{
					playlist.title = title;
					global.UpdatePlaylistTable();
				}
				else
					LblError.Text = "You already have a playlist with that title.";				
			}
			else
				LblError.Text = "Database error.  Cannot find playlist to update.";
			// Leaves edit mode on every outcome, success or error.
			PlaylistGrid.EditItemIndex = -1;
			PlaylistGrid.DataBind();
		}

		private void PlaylistGrid_CancelCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// Drops the edit row without saving anything.
			PlaylistGrid.EditItemIndex = -1;
			PlaylistGrid.DataBind();
		}
	}
}
