using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SongInfo;

namespace MyTunesCS
{
	/// <summary>
	/// Summary description for Songs.
	/// </summary>
	public class Songs : System.Web.UI.Page
	{

		protected System.Web.UI.WebControls.Label LblSongLinks;

		protected MusicDS db ;
		protected System.Data.DataView SongView;
		protected System.Web.UI.WebControls.DataGrid SongGrid;
		protected System.Data.DataView PlaylistView;
		protected System.Web.UI.WebControls.DropDownList ListPlaylists;
		protected System.Web.UI.WebControls.Button BtnAddToPlaylist;
		protected System.Web.UI.WebControls.Button BtnPlaySelected;
		protected System.Web.UI.WebControls.Label LblStatus;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Get the DataSet.
			Global g = (Global) HttpContext.Current.ApplicationInstance;
			db = g.MusicData;

			// InitializeComponent bound these views to a page-local MusicDS, so they must be
			// pointed at the shared DataSet's tables instead.
			SongView.Table = db.song;
			PlaylistView.Table = db.playlist;

			// Get the id of the current customer.
			// Must be there even if it's an emtpy list -- we'll need it to add playlists
			if (Session["CustID"]==null)
			{
				MusicDS.customerRow[] custs = (MusicDS.customerRow[]) db.customer.Select("email = '" + this.Page.User.Identity.Name.Replace("'", "''") + "'");
				if (custs.Length==1)
				{
					Session["CustID"]  = custs[0].id;
				} 
			}
			// CustID is set only when exactly one customer matches. With no match, Convert.ToInt32
			// of a null session value gives 0, so the filter becomes cust_id = 0.
			PlaylistView.RowFilter = "cust_id = " + Convert.ToInt32(Session["CustID"]);

			// Filter By Category
			if ( Request.Params["letter"] == null && Request.Params["album_id"] == null )
				SongView.RowFilter = "";		
			else
			{ 
				// A new filter can have fewer pages than the old one, so paging restarts at the
				// first page.
				SongGrid.CurrentPageIndex = 0;
				if ( Request.Params["letter"] != null)
					SongView.RowFilter = "title LIKE '" + Request.Params["letter"].Replace("'", "''") + "%'";
				else
					SongView.RowFilter = "album_id = " + Int32.Parse(Request.Params["album_id"]);

			}
			// We don't care about the postback for the first load -- we want to show all products
			if (!IsPostBack)
			{
				LblSongLinks.Text = g.SongQuickLinks;
				SongView.Sort="title";
				Session["lastSort"] = SongView.Sort;
				SongGrid.DataBind();
				ListPlaylists.DataBind();
			}
			else
				SongView.Sort = (string)Session["lastSort"];
			
			LblStatus.Text = "";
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
			this.SongView = new System.Data.DataView();
			this.PlaylistView = new System.Data.DataView();
			((System.ComponentModel.ISupportInitialize)(this.db)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.SongView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PlaylistView)).BeginInit();
			this.SongGrid.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.SongGrid_PageIndexChanged);
			this.SongGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.SongGrid_SortCommand);
			this.BtnAddToPlaylist.Click += new System.EventHandler(this.BtnAddToPlaylist_Click);
			this.BtnPlaySelected.Click += new System.EventHandler(this.BtnPlaySelected_Click);
			// 
			// db
			// 
			this.db.DataSetName = "MusicDS";
			this.db.Locale = new System.Globalization.CultureInfo("en-US");
			// 
			// SongView
			// 
			this.SongView.Sort = "title";
			this.SongView.Table = this.db.song;
			// 
			// PlaylistView
			// 
			this.PlaylistView.Table = this.db.playlist;
			this.Load += new System.EventHandler(this.Page_Load);
			((System.ComponentModel.ISupportInitialize)(this.db)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.SongView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PlaylistView)).EndInit();

		}
		#endregion

		
		private void SongGrid_PageIndexChanged(object source, 
			System.Web.UI.WebControls.DataGridPageChangedEventArgs e) 
		{
			SongGrid.CurrentPageIndex = e.NewPageIndex;
			SongGrid.DataBind();    
		}    

		private void SongGrid_SortCommand(object source, 
			System.Web.UI.WebControls.DataGridSortCommandEventArgs e) 
		{
			// Clicking the same column twice sorts it descending. A third click compares "title
			// DESC" with "title", which differ, so the sort goes back to ascending.
			if ( Session["lastSort"].ToString() == e.SortExpression) 
				SongView.Sort = e.SortExpression + " DESC";
			else 
				SongView.Sort = e.SortExpression;

			Session["lastSort"] = SongView.Sort;
			SongGrid.DataBind();    
		}   
  
		public static bool ThumbnailAbortCallback() 
		{ return false; }


		// Define the image callback method.
		System.Drawing.Image.GetThumbnailImageAbort dummyCallback = 
			new System.Drawing.Image.GetThumbnailImageAbort(ThumbnailAbortCallback);

		/// <summary>
		/// Fetchs the album art
		/// </summary>
		/// <param name="item">The song which art will be fetched for</param>
		/// <returns>A URL to the album art file</returns>
		protected string FetchImage(DataGridItem item)
		{
			// The album id names both files, so all songs of one album share one image and one
			// thumbnail.
			int aid = (int) DataBinder.Eval(item, "DataItem.album_id");
			FileInfo art = new FileInfo(Server.MapPath("images\\albumart\\" + aid + ".jpg"));
			FileInfo stAlbumArt = new FileInfo ( Server.MapPath("images\\albumart\\Thumbnails\\" + aid + ".jpg") );

			// The thumbnail will be unset if the file was retrieved before the program was run
			if (!stAlbumArt.Exists)
			{
				// Get the full pathname of the MP3 for this artist/album/thumbnail
				string stMP3 = (string) DataBinder.Eval(item, "DataItem.filename");
				stMP3 = System.Web.HttpUtility.UrlDecode(stMP3);
				stMP3 = stMP3.Replace("file://", "");
				stMP3 = stMP3.Replace("/bigmusic/music", ConfigurationSettings.AppSettings["SongPath"]);
				stMP3 = stMP3.Replace("/", "\\");

				// Grab the album art and a thumbnail for it
				ID3 id = new ID3(stMP3);
				if ( id != null && id.Art != null )
				{
					id.Art.Save(art.FullName, System.Drawing.Imaging.ImageFormat.Jpeg);
					// The thumbnail is always 50x50 whatever the art's aspect ratio. The abort
					// callback is required by the API and never aborts.
					Bitmap bm1 = (Bitmap) id.Art.GetThumbnailImage(50, 50, dummyCallback, new System.IntPtr());
					bm1.Save(stAlbumArt.FullName, System.Drawing.Imaging.ImageFormat.Jpeg);
					bm1.Dispose();
					id.Art.Dispose();
				}
				// Use a placeholder if no art was found
				else
				{
					// The placeholder is written to both art paths, so later calls find the
					// thumbnail and return its URL instead of clear.gif.
					Bitmap bm = new Bitmap(Server.MapPath("images\\clear.gif"));
					bm.Save(stAlbumArt.FullName, System.Drawing.Imaging.ImageFormat.Jpeg);
					bm.Save(art.FullName, System.Drawing.Imaging.ImageFormat.Jpeg);
					bm.Dispose();

					// Return the clear.gif URL
					return Request.ApplicationPath + "/images/clear.gif";
				}

			}
			return Request.ApplicationPath + "/images/albumart/Thumbnails/" + aid + ".jpg";

		}

		/// <summary>
		/// Returns the time m:s where column is total time in miliseconds.  
		/// If the time is already formatted (as in the case of a second instance of itself),
		/// nothing is done
		/// </summary>
		/// <param name="column">a string giving the total song time in miliseconds</param>
		/// <returns>A formatted string minutes:seconds</returns>
		protected string TimeFromMilliseconds(object column)
		{
			string t = ((string)column).Trim();
		
			if ( t.Length != 0)
			{
				if (t.IndexOf(':') == -1)
				{
					try
					{
						int mlSeconds = Int32.Parse(t);
						// Blank values show as 0:00, and 61000 gives 1:01. Values containing ':'
						// or that fail to parse pass through unchanged.
						t= String.Format("{0}:{1:D2}", mlSeconds / 60000, ((mlSeconds % 60000) / 1000));  
					}
					catch (Exception)
					{
						System.Diagnostics.Debug.WriteLine ( "Malformed song.song_len: " + t );
					}
				}
			}
			else
				t = "0:00";


			return t;
		}

		private void BtnAddToPlaylist_Click(object sender, System.EventArgs e)
		{
			// Get the DataSet.
			Global g = (Global) HttpContext.Current.ApplicationInstance;

			// Grab the row data from the data source. 
			int playlistID = ListPlaylists.SelectedValue == "" ? 0 : Int32.Parse(ListPlaylists.SelectedValue);
			MusicDS.playlistRow thisPlaylist = null;

			// Only the current customer's playlists may be chosen
			foreach ( DataRowView playlistRowView in PlaylistView )
			{
				MusicDS.playlistRow candidate = (MusicDS.playlistRow) playlistRowView.Row;
				// PlaylistView is filtered to this customer, so a posted id for another customer's
				// playlist matches nothing and no songs are added.
				if ( candidate.id == playlistID )
				{
					thisPlaylist = candidate;
					break;
				}
			}

			// Check preconditions
			if ( thisPlaylist != null )
			{
				foreach ( DataGridItem gridRow in SongGrid.Items )
				{
					CheckBox addBox = (CheckBox) gridRow.FindControl("chkSelected");

					// Only look if this row is selected
					if (addBox.Checked == true)
					{
						// Extract the song id and look it up in the database
						int songID = Int32.Parse(((Label)gridRow.FindControl("LblSongID")).Text);
						MusicDS.songRow[] dbSongs =  (MusicDS.songRow[]) db.song.Select("song_id = " + songID);
						if ( dbSongs.Length > 0 )
						{

							// Check that the song isn't already in here (very easy)
							MusicDS.songRow dbSong = dbSongs[0];
							MusicDS.playlist_itemRow[] pitems = (MusicDS.playlist_itemRow[])  
								db.playlist_item.Select("playlist_id = " + playlistID + " AND song_id = " + songID);
							// Skipping existing pairs keeps each song at most once per playlist.
							if ( pitems.Length == 0 )
							{
								// Build the Datarow
								MusicDS.playlist_itemRow newRow = 
									(MusicDS.playlist_itemRow) db.playlist_item.NewRow();
								newRow.playlist_id = thisPlaylist.id;
								newRow.song_id = songID;
								db.playlist_item.Rows.Add(newRow);
								LblStatus.Text += "Added " + dbSong.title + " to " + thisPlaylist.title + "<BR>";
							}
							else
								LblStatus.Text += "The song " + dbSong.title + " is already in the list.  Skipping...<BR>";
						}
						else
							LblStatus.Text += "Failed to find song with ID " + songID + " in the database.<BR>";

						// Clear the checkbox
						addBox.Checked = false;

					}

				}
			}

			// Update and reload the server and playlist
			g.UpdatePlaylistItemTable();
			SongGrid.DataBind();
		}

		private void BtnPlaySelected_Click(object sender, System.EventArgs e)
		{
			// Get the DataSet.
			Global g = (Global) HttpContext.Current.ApplicationInstance;

			ArrayList songs = new ArrayList();

			// SongGrid.Items holds only the rows of the current page, so selections on other pages
			// are not collected. Ids are passed in grid order.
			foreach ( DataGridItem gridRow in SongGrid.Items )
			{
				CheckBox addBox = (CheckBox) gridRow.FindControl("chkSelected");

				// Only look if this row is selected
				if (addBox.Checked == true)		
					songs.Add(Int32.Parse(((Label)gridRow.FindControl("LblSongID")).Text));
			}

			g.BuildPlaylist(songs);


		}

		protected string ArtistName(object id)
		{	return db.artist.FindByartist_id((int)id).artist; }

		protected string AlbumName(object id)
		{ return db.album.FindByalbum_id((int)id).album; }

	}
}
