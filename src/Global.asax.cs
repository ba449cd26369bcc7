using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace MyTunesCS
{
	/// <summary>
	/// The application: holds the site's music data and writes its changes back to the database.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		/// <summary>
		/// The one copy of the database's tables that the whole site shares.
		/// </summary>
		private static MusicDS musicData;

		public MusicDS MusicData
		{
			get { return musicData; }
		}

		public string ConnectionString
		{
			get { return ConfigurationSettings.AppSettings["ConnectionString"]; }
		}

		/// <summary>
		/// Links from A to Z to the songs whose titles start with that letter.
		/// </summary>
		public string SongQuickLinks
		{
			get
			{
				StringBuilder links = new StringBuilder();
				for (char letter = 'A'; letter <= 'Z'; letter++)
					links.Append("<a href=\"Songs.aspx?letter=" + letter + "\">" + letter + "</a> ");
				return links.ToString();
			}
		}

		protected void Application_Start(Object sender, EventArgs e)
		{
			LoadMusicData();
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{
			// ScanResults' LnkReloadDB asks for the scanned songs.
			if (Request.QueryString["reload"] != null)
				LoadMusicData();
		}

		/// <summary>
		/// Fills a new MusicData from the database, parent tables first.
		/// </summary>
		private void LoadMusicData()
		{
			MusicDS data = new MusicDS();
			foreach (DataTable table in data.Tables)
				new SqlDataAdapter("SELECT * FROM " + table.TableName, ConnectionString).Fill(table);
			musicData = data;
		}

		/// <summary>
		/// A one-way hash of a password, as stored in the customer table.
		/// </summary>
		public string PasswordHash(string password)
		{
			byte[] hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(password));
			return BitConverter.ToString(hash).Replace("-", "");
		}

		#region Table updates

		public void UpdateCustomerTable()
		{ UpdateTable(musicData.customer); }

		public void UpdateSongTable()
		{ UpdateTable(musicData.song); }

		public void UpdatePlaylistTable()
		{ UpdateTable(musicData.playlist); }

		public void UpdatePlaylistItemTable()
		{ UpdateTable(musicData.playlist_item); }

		/// <summary>
		/// Writes the added, changed and deleted rows of a table back to the database.
		/// An added row takes the id that the database gave it.
		/// </summary>
		private void UpdateTable(DataTable table)
		{
			SqlConnection conn = new SqlConnection(ConnectionString);
			SqlDataAdapter adapter = new SqlDataAdapter();
			adapter.InsertCommand = new SqlCommand("", conn);
			adapter.UpdateCommand = new SqlCommand("", conn);
			adapter.DeleteCommand = new SqlCommand("", conn);

			string key = table.PrimaryKey[0].ColumnName, columns = "", values = "", sets = "";
			foreach (DataColumn column in table.Columns)
			{
				if (column.ColumnName == key)
					continue;
				columns += (columns == "" ? "" : ", ") + column.ColumnName;
				values += (values == "" ? "@" : ", @") + column.ColumnName;
				sets += (sets == "" ? "" : ", ") + column.ColumnName + " = @" + column.ColumnName;
				SqlDbType type = column.DataType == typeof(int) ? SqlDbType.Int : column.DataType == typeof(bool) ? SqlDbType.Bit :
					column.DataType == typeof(DateTime) ? SqlDbType.DateTime : SqlDbType.VarChar;
				adapter.InsertCommand.Parameters.Add("@" + column.ColumnName, type, 0, column.ColumnName);
				adapter.UpdateCommand.Parameters.Add("@" + column.ColumnName, type, 0, column.ColumnName);
			}
			adapter.UpdateCommand.Parameters.Add("@" + key, SqlDbType.Int, 0, key).SourceVersion = DataRowVersion.Original;
			adapter.DeleteCommand.Parameters.Add("@" + key, SqlDbType.Int, 0, key).SourceVersion = DataRowVersion.Original;

			adapter.InsertCommand.CommandText = "INSERT INTO " + table.TableName + " (" + columns + ") VALUES (" + values + "); " +
				"SELECT SCOPE_IDENTITY() AS " + key;
			adapter.UpdateCommand.CommandText = "UPDATE " + table.TableName + " SET " + sets + " WHERE " + key + " = @" + key;
			adapter.DeleteCommand.CommandText = "DELETE FROM " + table.TableName + " WHERE " + key + " = @" + key;
			adapter.Update(table);
		}

		#endregion

		/// <summary>
		/// Answers the request with an M3U playlist of the Play.aspx address of each song.
		/// </summary>
		public void BuildPlaylist(ArrayList songIds)
		{
			string play = Request.Url.GetLeftPart(UriPartial.Authority) + Request.ApplicationPath + "/Play.aspx?song_id=";
			Response.Clear();
			Response.ContentType = "audio/x-mpegurl";
			foreach (int id in songIds)
				Response.Write(play + id + "\r\n");
			Response.End();
		}
	}
}
