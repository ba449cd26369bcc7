using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace MyTunesCS
{
	/// <summary>
	/// Summary description for Search.
	/// </summary>
	public class Search : System.Web.UI.Page
	{
		protected MyTunesCS.MusicDS db;
		protected System.Data.DataView ArtistView;
		protected System.Data.DataView AlbumView;
		protected System.Web.UI.WebControls.Panel PanelAlbums;
		protected System.Web.UI.WebControls.Panel PanelSongs;
		protected System.Web.UI.WebControls.DataGrid ArtistGrid;
		protected System.Web.UI.WebControls.DataGrid AlbumGrid;
		protected System.Web.UI.WebControls.HyperLink LnkBack;
		protected System.Web.UI.WebControls.DataGrid SongGrid;
		protected System.Web.UI.WebControls.Panel PanelArtists;
		protected System.Data.DataView SongView;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Get the DataSet.
			Global g = (Global) HttpContext.Current.ApplicationInstance;
			// InitializeComponent bound the views to this page's own MusicDS. After db is swapped
			// for the shared DataSet, each case below re-points its view at the shared table.
			db = g.MusicData;

			// Set up the back link
			if (Request.UrlReferrer != null)
				LnkBack.NavigateUrl= Request.UrlReferrer.PathAndQuery;
		
			string what = Request.Params["field"];
			string stxt = Request.Params["value"];
			// Doubling single quotes keeps the value inside the RowFilter string literal, so
			// O'Brien becomes O''Brien.
			stxt = stxt.Replace("'", "''");

			// Hide all elements
			PanelArtists.Visible = false;
			PanelAlbums.Visible = false;
			PanelSongs.Visible = false;
		
			// Only the exact, case-sensitive values Artists, Albums and Songs show a panel. Any
			// other field leaves the page empty.
			switch ( what )
			{
				case "Artists":
					PanelArtists.Visible = true;
					ArtistView.Table = db.artist;
					ArtistView.RowFilter = "artist LIKE '%" + stxt + "%'";
					ArtistGrid.DataBind();
					break;

				case "Albums":
					PanelAlbums.Visible = true;
					AlbumView.Table = db.album;
					AlbumView.RowFilter = "album LIKE '%" + stxt + "%'";
					AlbumGrid.DataBind();
					break;

				case "Songs":
					PanelSongs.Visible = true;
					SongView.Table = db.song;
					SongView.RowFilter = "title LIKE '%" + stxt + "%'";
					SongGrid.DataBind();
					break;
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
			db = new MusicDS();
			ArtistView = new System.Data.DataView();
			AlbumView = new System.Data.DataView();
			SongView = new System.Data.DataView();
			((System.ComponentModel.ISupportInitialize)(db)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(ArtistView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(AlbumView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(SongView)).BeginInit();
			// 
			// db
			// 
			db.DataSetName = "MusicDS";
			db.Locale = new System.Globalization.CultureInfo("en-US");
			// 
			// ArtistView
			// 
			this.ArtistView.Table = db.artist;
			// 
			// AlbumView
			// 
			this.AlbumView.Table = db.album;
			// 
			// SongView
			// 
			this.SongView.Table = db.song;
			this.Load += new System.EventHandler(this.Page_Load);
			((System.ComponentModel.ISupportInitialize)(db)).EndInit();
			((System.ComponentModel.ISupportInitialize)(ArtistView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(AlbumView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(SongView)).EndInit();

		}
		#endregion

		/// <summary>
		/// Returns the time m:s where column is total time in miliseconds.  
		/// If the time is already formatted (as in the case of a second instance of itself),
		/// nothing is done
		/// </summary>
		/// <param name="column">a string giving the total song time in miliseconds</param>
		/// <returns>A formatted string minutes:seconds</returns>
		protected string TimeFromMilliseconds(object column)
		{
			string t = (string) column;
			if (t.IndexOf(':') == -1)
			{
				try
				{
					int mlSeconds = Int32.Parse(t);
					// Seconds are truncated: 245999 gives 4 minutes and 5999 / 1000 = 5 seconds,
					// so "4:05". A value containing ':' or that fails to parse is returned
					// unchanged.
					t= String.Format("{0}:{1:D2}", mlSeconds / 60000, ((mlSeconds % 60000) / 1000));  
				}
				catch (Exception)
				{
					System.Diagnostics.Debug.WriteLine ( "Malformed song.song_len: " + t );
				}
			}
			return t;
		}
	}
}
