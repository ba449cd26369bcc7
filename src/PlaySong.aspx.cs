/*
 * Plays a single song by wrapping the song_id request parameter in a one-item list for
 * Global.BuildPlaylist, the call PlaylistDetails uses for several songs. A bad id or a failure
 * inside BuildPlaylist shows its message in LblError.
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
	/// Summary description for PlaySong.
	/// </summary>
	public class PlaySong : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label LblError;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			try
			{	
				Global global = (Global)HttpContext.Current.ApplicationInstance;
				
				int songID = int.Parse(Request.Params["song_id"]);
				// BuildPlaylist takes an ArrayList of song ids, so the one id is put in a list of
				// one.
				ArrayList songs = new ArrayList();
				songs.Add(songID);
				
				// Build a temporary play list with the one song
				global.BuildPlaylist(songs);
			}
			catch (System.Exception ex)
			{
				LblError.Text = ex.Message;
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
