/*
 * Looks up a song by the song_id request parameter in the application's shared MusicDS, adds one
 * to its play count, turns its stored file URL into a local path and streams that file as MP3. An
 * exception message lands in LblError; the generic not-found text is used only when no such
 * message is already there.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace MyTunesCS
{
	/// <summary>
	/// Summary description for Play.
	/// </summary>
	public class Play : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label LblError;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Play the Song
			FileInfo file = null;
			try
			{	
				// The song table lives on the application instance, so the count change is seen by
				// every request.
				Global global = (Global)HttpContext.Current.ApplicationInstance;
				
				// Increment the number of times song has been played
				MusicDS.songRow song = global.MusicData.song.FindBysong_id(int.Parse(Request.Params["song_id"]));
				// FindBysong_id returns null for an unknown id, leaving file null. A missing or
				// non-numeric song_id makes int.Parse throw into the catch below.
				if (song != null)
				{
					song.nplays++;
					// The play is counted before the file's existence is checked.
					global.UpdateSongTable();

					// Get the full path of the song
					string filename = song.filename;
					// Decoding first turns escapes such as %20 into spaces before the text
					// replacements.
					filename = Server.UrlDecode(filename);
					filename = filename.Replace("file://","");
					filename = filename.Replace("/bigmusic/music",System.Configuration.ConfigurationSettings.AppSettings["SongPath"]);
					filename = filename.Replace("/","\\");
					file = new FileInfo(filename);
				}				
			}
			catch (System.Exception ex)
			{
				LblError.Text = ex.Message;
				System.Diagnostics.Debug.WriteLine("Play Error: " + ex.Message);
			}
            
			if (file != null && file.Exists)
			{
				// Open the song for reading
				Response.Clear();
				Response.ContentType="audio/mp3";
				Response.WriteFile(file.FullName);
				// Ends the response so no page markup follows the audio bytes.
				Response.End();				
			}
			else if (LblError.Text == "")
			{
				LblError.Text = "Unable to find song file.";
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
