/*
 * Shows one playlist's items and lets the user remove or play the ones chosen. Page_Load finds the
 * customer id, takes the playlist id from list_id into LblListID, whose Text is kept in view state
 * across postbacks that carry no list_id. It then filters a view of the shared playlist_item table
 * by that playlist and, through the playlistplaylist_item relation, by the parent playlist's
 * cust_id, so another customer's list id shows no rows. Remove handlers delete rows, call
 * UpdatePlaylistItemTable, then rebind; play handlers pass song ids to Global.BuildPlaylist.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace MyTunesCS
{
	/// <summary>
	/// Summary description for PlaylistDetails.
	/// </summary>
	public class PlaylistDetails : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label LblPlaylistHeader;
		protected MusicDS db;
		protected System.Data.DataView PlaylistItemsView;
		protected System.Web.UI.WebControls.DataGrid PlaylistItemsGrid;
		protected System.Web.UI.WebControls.Button BtnRemoveSelected;
		protected System.Web.UI.WebControls.Label LblStatus;
		protected System.Web.UI.WebControls.Button BtnPlayAll;
		protected System.Web.UI.WebControls.Button BtnPlaySelected;
		protected System.Web.UI.WebControls.Label LblListID;

		private void Page_Load(object sender, System.EventArgs e)
		{
			Global global = (Global)HttpContext.Current.ApplicationInstance;
			// db becomes the application's shared MusicDS, so the grid and the helper methods read
			// the data the update calls write.
			db = global.MusicData;
			// Needed because InitializeComponent pointed the view at the empty MusicDS it created.
			PlaylistItemsView.Table = db.playlist_item;

			// Set CustId
			if (Session["CustID"] == null)
			{	// Get the Cust_ID from the database
				// Matches the login name against the email column; apostrophes are doubled so the
				// filter literal stays valid. With zero or several matches CustID stays unset and
				// Convert.ToInt32 turns that null into 0.
				MusicDS.customerRow[] rows= (MusicDS.customerRow[])db.customer.Select("email = '" + Page.User.Identity.Name.Replace("'", "''") + "'");
				if (rows.Length == 1)
					Session["CustID"] = rows[0].id;
			}

			// Find the list id
			if (Request.Params["list_id"] != null)
				LblListID.Text = Request.Params["list_id"];

			// Set up the playlist items
			PlaylistItemsView.RowFilter = "playlist_id = " + int.Parse(LblListID.Text) + " AND Parent(playlistplaylist_item).cust_id = " + Convert.ToInt32(Session["CustID"]);
			// Binding only on the first request keeps the rebuilt grid rows and their checkboxes
			// for the postback handlers; each handler rebinds after it changes data.
			if (!IsPostBack)
			{
				PlaylistItemsGrid.DataBind();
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
			this.PlaylistItemsView = new System.Data.DataView();
			((System.ComponentModel.ISupportInitialize)(this.db)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PlaylistItemsView)).BeginInit();
			this.PlaylistItemsGrid.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.PlaylistItemsGrid_DeleteCommand);
			this.BtnRemoveSelected.Click += new System.EventHandler(this.BtnRemoveSelected_Click);
			this.BtnPlayAll.Click += new System.EventHandler(this.BtnPlayAll_Click);
			this.BtnPlaySelected.Click += new System.EventHandler(this.BtnPlaySelected_Click);
			// 
			// db
			// 
			this.db.DataSetName = "MusicDS";
			this.db.Locale = new System.Globalization.CultureInfo("en-US");
			// 
			// PlaylistItemsView
			// 
			this.PlaylistItemsView.Table = this.db.playlist_item;
			this.Load += new System.EventHandler(this.Page_Load);
			((System.ComponentModel.ISupportInitialize)(this.db)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PlaylistItemsView)).EndInit();

		}
        
		#endregion

		private void PlaylistItemsGrid_DeleteCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			Global global = (Global)HttpContext.Current.ApplicationInstance;
			// The row id comes from the hidden LblItemID label, not the grid index, because the
			// index is a position in the filtered view.
			int itemid = int.Parse(((Label)e.Item.FindControl("LblItemID")).Text);
			MusicDS.playlist_itemRow item = global.MusicData.playlist_item.FindByid(itemid);
			if (item != null)
			{
				// The title is read before Delete, since a deleted row's current values can no
				// longer be read.
				MusicDS.songRow song = (MusicDS.songRow)item.GetParentRow("songplaylist_item");
				LblStatus.Text = "Removed " + song.title + "<BR>";
				item.Delete();
				// Delete only marks the DataRow; the Global update call follows it.
				global.UpdatePlaylistItemTable();				
				PlaylistItemsGrid.DataBind();
			}
			else
			{
				LblStatus.Text = "Error: Could not find item in database.";
			}

		}

		private void BtnRemoveSelected_Click(object sender, System.EventArgs e)
		{
			Global global = (Global)HttpContext.Current.ApplicationInstance;
			// Status text is appended with +=, giving one line per removed song.
			foreach (DataGridItem item in PlaylistItemsGrid.Items)
			{
				CheckBox Selected = (CheckBox)item.FindControl("chkSelected");
				if (Selected.Checked)
				{
					int itemid = int.Parse(((Label)item.FindControl("LblItemID")).Text);
					MusicDS.playlist_itemRow playlistitem = global.MusicData.playlist_item.FindByid(itemid);
					if (playlistitem != null)
					{
						MusicDS.songRow song = (MusicDS.songRow)playlistitem.GetParentRow("songplaylist_item");
						LblStatus.Text += "Removed " + song.title + "<BR>";
						playlistitem.Delete();
					}
					else
					{
						LblStatus.Text += "Failed to find playlist item with ID " + itemid + " in database.";
					}
					// Unchecks the box so the selection does not carry into the next action.
					Selected.Checked = false;
				}
			}
			// One update after the loop covers every row deleted in it, and it runs even when
			// nothing was checked.
			global.UpdatePlaylistItemTable();
			PlaylistItemsGrid.DataBind();
		}

		private void BtnPlayAll_Click(object sender, System.EventArgs e)
		{
			Global global = (Global)HttpContext.Current.ApplicationInstance;
			ArrayList tracklist = new ArrayList();
			foreach (DataGridItem item in PlaylistItemsGrid.Items)
			{
				int itemid = int.Parse(((Label)item.FindControl("LblItemID")).Text);
				MusicDS.playlist_itemRow playlistitem = global.MusicData.playlist_item.FindByid(itemid);
				// Rows that no longer exist are skipped; track order follows the grid's row order.
				if (playlistitem != null)
					tracklist.Add(playlistitem.song_id);
			}
			global.BuildPlaylist(tracklist);
		}

		private void BtnPlaySelected_Click(object sender, System.EventArgs e)
		{
			Global global = (Global)HttpContext.Current.ApplicationInstance;
			ArrayList tracklist = new ArrayList();
			foreach (DataGridItem item in PlaylistItemsGrid.Items)
			{
				CheckBox Selected = (CheckBox)item.FindControl("chkSelected");
				if (Selected.Checked)
				{
					int itemid = int.Parse(((Label)item.FindControl("LblItemID")).Text);
					MusicDS.playlist_itemRow playlistitem = global.MusicData.playlist_item.FindByid(itemid);
					if (playlistitem != null)
						tracklist.Add(playlistitem.song_id);
					Selected.Checked = false;
				}
			}
			// Passes an empty list when no box is checked.
			global.BuildPlaylist(tracklist);
		}

		/// <summary>
		/// Expects id to be a boxed int naming an existing song; the artistsong relation leads to
		/// the parent row holding the artist name.
		/// </summary>
		protected string ArtistNameForSong(object id)
		{
			MusicDS.songRow song = db.song.FindBysong_id((int)id);
			string artist = song.GetParentRow("artistsong")["artist"].ToString();
			return artist;
		}

		protected string AlbumNameForSong(object id)
		{
			MusicDS.songRow song = db.song.FindBysong_id((int)id);
			// Same lookup as ArtistNameForSong, following albumsong to the album column.
			string album = song.GetParentRow("albumsong")["album"].ToString();
			return album;
		}

		protected string SongTitle(object id)
		{
			MusicDS.songRow song = db.song.FindBysong_id((int)id);
			// Used by the grid's bindings like the two helpers above.
			return song.title;
		}
	}
}
