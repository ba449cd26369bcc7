/*
 * Scans the SongPath folder tree for MP3 files and brings the song, artist and album tables in
 * line with them, for admin users only. The button starts DoScan on a thread-pool thread through a
 * delegate's BeginInvoke, puts the IAsyncResult in the session and redirects to Wait.aspx.
 * ScanStatus and ScanResults then read progress from Session["scanStatus"] and the summary from
 * Session["scanResult"]. DoScan gathers files into mp3Files keyed by full path, FilterSongs drops
 * those whose stored date_filemod matches, and each remaining file is updated, inserted or counted
 * as skipped.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.IO;
using System.Configuration;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Runtime.Remoting.Messaging;
using SongInfo;

namespace MyTunesCS
{
	/// <summary>
	/// Summary description for ScanSongs.
	/// </summary>
	public class ScanSongs : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button BtnScanSongs;
		protected System.Web.UI.WebControls.Panel PanelScan;
		protected System.Web.UI.WebControls.Panel PanelUnauthorized;

		/// <summary>
		/// songsFiltered is raised in FilterSongs; the other counters are raised in DoScan's loop,
		/// and all feed the status and result strings.
		/// </summary>
		int songsModified = 0;
		int songsAdded = 0;
		int songsFailed = 0;
		int songsSkipped = 0;
		int songsFiltered = 0;

		// List of MP3 Files
		private Hashtable mp3Files = null;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Expects IsAdmin in the session as a boxed bool; the cast throws if it is missing.
			bool adminUser = (bool)Session["IsAdmin"];
			PanelScan.Visible = adminUser;
			PanelUnauthorized.Visible = !adminUser;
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
			this.BtnScanSongs.Click += new System.EventHandler(this.BtnScanSongs_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void BtnScanSongs_Click(object sender, System.EventArgs e)
		{
			// BeginInvoke returns at once, so the redirect happens while the scan keeps running.
			IAsyncResult result = ScanSongsProcess();
			Session["result"] = result;
			Response.Redirect("Wait.aspx");
		}

		// Spawn a thread to do the scanning
		private IAsyncResult ScanSongsProcess()
		{
			Global global = (Global)HttpContext.Current.ApplicationInstance;
			// Global and the path are read on the request thread and handed to DoScan as
			// arguments.
			string path = ConfigurationSettings.AppSettings["SongPath"];

			// Start the thread from a delegate async with a return value
			ScanSongsDelegate del = new ScanSongsDelegate(this.DoScan);
			// The callback runs when DoScan returns; no state object is passed.
			return del.BeginInvoke(global, path, new AsyncCallback(ScanCallback), null);
		}

		delegate void ScanSongsDelegate(Global global, string path);

		private void ScanCallback(IAsyncResult ar)
		{
			AsyncResult result = (AsyncResult)ar;
			
			// Invoke the delegate that was used to spawn the async thread.
			ScanSongsDelegate del = (ScanSongsDelegate)result.AsyncDelegate;
			// EndInvoke completes the BeginInvoke pair; an exception escaping DoScan would come
			// out here.
			del.EndInvoke(ar);
		}

		private void DoScan(Global global, string path)
		{
			SqlConnection conn = null;
			try
			{
				songsModified = 0;
				songsAdded = 0;
				songsFailed = 0;
				songsSkipped = 0;
				songsFiltered = 0;
				
				Session["scanStatus"] = "Finding MP3 Files...";
				DirectoryInfo _rootDir = new DirectoryInfo(path);
				// mp3Files is rebuilt for this scan; FilterSongs must run after FindMP3Files
				// because it removes entries from this table.
				mp3Files = new Hashtable();
				FindMP3Files(_rootDir);
				FilterSongs(global.ConnectionString);

				Session["scanStatus"] = "Opening database connection.";
				// A second connection; FilterSongs opened and closed its own before this.
				conn = new SqlConnection(global.ConnectionString);
				conn.Open();

				SqlCommand recordDate = conn.CreateCommand();
				// The three commands are built once and reused for every file with fresh parameter
				// values.
				recordDate.CommandText = "SELECT date_filemod FROM song WHERE filename = @filename";
				recordDate.Parameters.Add("@filename",SqlDbType.VarChar);

				SqlCommand updateSong = conn.CreateCommand();
				updateSong.CommandText = "UPDATE song SET title = @title, genre = @genre, track = @track, song_len = @song_len, date_changed = @date_changed,  date_filemod = @date_filemod WHERE filename = @filename";
				updateSong.Parameters.Add("@title",SqlDbType.VarChar);
				updateSong.Parameters.Add("@genre",SqlDbType.VarChar);
				updateSong.Parameters.Add("@track",SqlDbType.VarChar);
				updateSong.Parameters.Add("@song_len",SqlDbType.VarChar);
				updateSong.Parameters.Add("@date_changed",SqlDbType.DateTime);
				updateSong.Parameters.Add("@date_filemod",SqlDbType.DateTime);
				updateSong.Parameters.Add("@filename",SqlDbType.VarChar);

				SqlCommand insertSong = conn.CreateCommand();
				insertSong.CommandText = "INSERT song (artist_id, album_id, title, filename, genre, track, song_len, nplays, date_added, date_changed, date_filemod) VALUES (@artist_id, @album_id, @title, @filename, @genre, @track, @song_len, @nplays, @date_added, @date_changed, @date_filemod)";
				insertSong.Parameters.Add("@artist_id",SqlDbType.Int);
				insertSong.Parameters.Add("@album_id",SqlDbType.Int);
				insertSong.Parameters.Add("@title",SqlDbType.VarChar);
				insertSong.Parameters.Add("@filename",SqlDbType.Text);
				insertSong.Parameters.Add("@genre",SqlDbType.VarChar);
				insertSong.Parameters.Add("@track",SqlDbType.VarChar);
				insertSong.Parameters.Add("@song_len",SqlDbType.VarChar);
				insertSong.Parameters.Add("@nplays",SqlDbType.Int);
				insertSong.Parameters.Add("@date_added",SqlDbType.DateTime);
				insertSong.Parameters.Add("@date_changed",SqlDbType.DateTime);
				insertSong.Parameters.Add("@date_filemod",SqlDbType.DateTime);

				// Process the song list
				int i = 0;
				foreach (FileInfo file in mp3Files.Values)
				{
					// ++i counts from 1, so the third of ten files reads "Examining file 3 of 10."
					Session["scanStatus"] = string.Format("Examining file {0} of {1}.  Filtered:{2}, Modified:{3}, Added:{4}, Failed:{5}, Skipped:{6}.",++i,mp3Files.Count,songsFiltered,songsModified,songsAdded,songsFailed,songsSkipped);

					// Get the last mod date
					recordDate.Parameters["@filename"].Value = file.FullName;
					SqlDataReader dateRead = recordDate.ExecuteReader();
					// With no matching row lastmod stays at DateTime.Now, which ordinarily differs
					// from the write time, so the file takes the insert path.
					DateTime lastmod = DateTime.Now;
					bool songFound = false;
					if (dateRead.Read())
					{
						songFound = true;
						lastmod = dateRead.GetDateTime(0);
					}
					dateRead.Close();
					// SqlDateTime rounds the write time to the 1/300-second steps (.000, .003,
					// .007) a datetime column stores, so an unchanged file compares equal to its
					// stored value.
					if (lastmod != new SqlDateTime(file.LastWriteTime).Value)
					{
						// Tags are read only for files that will be written.
						ID3 song = new ID3(file.FullName);

						if (songFound)
						{
							// Update the song
							updateSong.Parameters["@title"].Value = song.Title;
							updateSong.Parameters["@genre"].Value = song.Genre;
							updateSong.Parameters["@track"].Value = song.Track;
							updateSong.Parameters["@song_len"].Value = song.SongLength;
							updateSong.Parameters["@date_changed"].Value = DateTime.Now;
							updateSong.Parameters["@date_filemod"].Value = file.LastWriteTime;
							updateSong.Parameters["@filename"].Value = file.FullName;
							// ExecuteNonQuery returns the affected row count; anything other than
							// 1, such as 0 or 2, counts as a failure.
							if (updateSong.ExecuteNonQuery() == 1)
								songsModified++;
							else
								songsFailed++;
						}
						else
						{
							// GetArtistID and GetAlbumID return -1 when no id could be found or
							// created; either case counts as a failure and nothing is inserted.
							int artist_id = GetArtistID(conn,song.Artist);
							if (artist_id != -1)
							{
								int album_id = GetAlbumID(conn,artist_id,song.Album);
								if (album_id != -1)
								{
									insertSong.Parameters["@artist_id"].Value = artist_id;
									insertSong.Parameters["@album_id"].Value = album_id;
									insertSong.Parameters["@title"].Value = song.Title;
									insertSong.Parameters["@filename"].Value = file.FullName;
									insertSong.Parameters["@genre"].Value = song.Genre;
									insertSong.Parameters["@track"].Value = song.Track;
									insertSong.Parameters["@song_len"].Value = song.SongLength;
									// New songs start with no plays.
									insertSong.Parameters["@nplays"].Value = 0;
									insertSong.Parameters["@date_added"].Value = DateTime.Now;
									insertSong.Parameters["@date_changed"].Value = DateTime.Now;
									insertSong.Parameters["@date_filemod"].Value = file.LastWriteTime;
									if (insertSong.ExecuteNonQuery() == 1)
										songsAdded++;
									else
										songsFailed++;
								}
								else
									songsFailed++;
							}
							else
								songsFailed++;
						}
					}
					else
						songsSkipped++;
				}
				conn.Close();
				// Filtered files are not part of this summary, only the live status.
				Session["scanResult"] = string.Format("Scan Completed.  Added: {0}, Updated: {1}, Skipped: {2}, Errors: {3}",songsAdded,songsModified,songsSkipped,songsFailed);
			}
			catch (System.Exception ex)
			{
				// On any exception the connection is closed and scanResult holds only the error
				// message, not the counts so far.
				if (conn != null)
					conn.Close();
				Session["scanResult"] = "Error: " + ex.Message;
			}
		}

		private void FindMP3Files(DirectoryInfo dir)
		{
			// Find mp3 files in this dir
			FileInfo[] files = dir.GetFiles("*.mp3");
			// Keys are full paths, which are distinct within one walk, so Hashtable.Add finds no
			// duplicates.
			foreach (FileInfo file in files)
			{
				// Add file to play list
				mp3Files.Add(file.FullName,file);
				// Progress is updated per file found, for ScanStatus to show.
				Session["scanStatus"] = "Finding MP3 Files..." + mp3Files.Count;
			}
			
			// Have to check subdirs to find mp3 files
			DirectoryInfo[] subDirs = dir.GetDirectories();
			// Depth-first: a folder's own files are added before its subfolders are walked.
			foreach (DirectoryInfo subDir in subDirs)
				FindMP3Files(subDir);
		}

		private int GetArtistID(SqlConnection conn, string artistName)
		{
			// -1 means not found; it stays -1 if creation also fails.
			int artist_id = -1;
			SqlCommand cmdSelect = null;
			SqlDataReader readerSelect = null;
			cmdSelect = conn.CreateCommand();
			cmdSelect.CommandText = "SELECT artist_id FROM artist WHERE artist = @artist";
			// This overload sets the parameter value directly from artistName.
			cmdSelect.Parameters.Add("@artist",artistName);
			readerSelect = cmdSelect.ExecuteReader();
			if (readerSelect.Read())
				artist_id = readerSelect.GetInt32(0);
			readerSelect.Close();
			if (artist_id == -1)
			{	// Artist was not found, create it
				// The same command is reused, so @artist is still bound for the insert.
				cmdSelect.CommandText = "INSERT artist (artist) VALUES (@artist)";
				if (cmdSelect.ExecuteNonQuery() == 1)
				{
					// Parameters are cleared before SELECT @@IDENTITY, which returns the last
					// identity value created on this connection.
					cmdSelect.Parameters.Clear();
					cmdSelect.CommandText = "SELECT @@IDENTITY";
					artist_id = int.Parse(cmdSelect.ExecuteScalar().ToString());
				}
			}
			return artist_id;
		}

		private int GetAlbumID(SqlConnection conn, int artistID, string albumName)
		{
			// Same find-or-create pattern as GetArtistID, keyed by the artist and album pair, so
			// one album name under two artists gives two rows.
			int album_id = -1;

			SqlCommand cmdSelect = null;
			SqlDataReader readerSelect = null;
			cmdSelect = conn.CreateCommand();
			cmdSelect.CommandText = "SELECT album_id FROM album WHERE artist_id = @artist_id AND album = @album";
			cmdSelect.Parameters.Add("@artist_id",artistID);
			cmdSelect.Parameters.Add("@album",albumName);
			readerSelect = cmdSelect.ExecuteReader();
			if (readerSelect.Read())
				album_id = readerSelect.GetInt32(0);
			readerSelect.Close();
			if (album_id == -1)
			{	// Album was not found, create it
				cmdSelect.CommandText = "INSERT album (artist_id,album) VALUES (@artist_id,@album)";
				if (cmdSelect.ExecuteNonQuery() == 1)
				{
					cmdSelect.Parameters.Clear();
					cmdSelect.CommandText = "SELECT @@IDENTITY";
					album_id = int.Parse(cmdSelect.ExecuteScalar().ToString());
				}
			}
			return album_id;
		}

		private void FilterSongs(string ConnectionString)
		{
			Session["scanStatus"] = "Filtering...";
			// Uses its own connection, opened and closed within this method.
			SqlConnection conn = new SqlConnection(ConnectionString);
			conn.Open();
			SqlCommand cmdSelect = conn.CreateCommand();
			cmdSelect.CommandText = "SELECT filename,date_filemod FROM song";
			SqlDataReader readerSelect = cmdSelect.ExecuteReader();
			while (readerSelect.Read())
			{
				string filename = readerSelect.GetString(0);
				DateTime date_filemod = readerSelect.GetDateTime(1);
				// A file is dropped only when it is on disk and its stored time equals the rounded
				// write time; rows whose file is gone are left alone.
				if (mp3Files.Contains(filename) && new SqlDateTime(((FileInfo)mp3Files[filename]).LastWriteTime).Value == date_filemod)
				{
					// Already in the database, and hasn't changed, remove from processing
					songsFiltered++;
					// Removal works on the Hashtable while rows are read from the database reader,
					// not while the Hashtable is being enumerated.
					mp3Files.Remove(filename);
				}
			}
			readerSelect.Close();
			conn.Close();
		}
	}
}
