/*
 * Builds the typed DataSet that Global fills from the database and writes back through its Update
 * methods. Each table derives from MusicTable, which gives it an int identity key and makes the
 * table create its own typed row class. The constructor adds the tables and then four relations,
 * which tie songs to artists and albums and tie playlist items to songs and playlists. Pages read
 * and change rows through the typed row properties and the FindBy methods.
 */
using System;
using System.Data;

namespace MyTunesCS
{
	/// <summary>
	/// The typed DataSet of the music database: customers, artists, albums, songs and playlists.
	/// </summary>
	public class MusicDS : DataSet
	{
		/// <summary>
		/// Each table is created once with its DataSet and never replaced, so every holder of a
		/// MusicDS sees these same table objects.
		/// </summary>
		public customerDataTable customer { get; } = new customerDataTable();
		public artistDataTable artist { get; } = new artistDataTable();
		public albumDataTable album { get; } = new albumDataTable();
		public songDataTable song { get; } = new songDataTable();
		public playlistDataTable playlist { get; } = new playlistDataTable();
		public playlist_itemDataTable playlist_item { get; } = new playlist_itemDataTable();

		/// <summary>
		/// Adds the tables, parents first, and the relations between them.
		/// </summary>
		public MusicDS()
		{
			DataSetName = "MusicDS";
			// Global.LoadMusicData fills the tables in this order. The relations below enforce
			// foreign keys, so a child row loaded before its parent table would fail its
			// constraint; song must come after artist and album, and playlist_item after song and
			// playlist.
			Tables.AddRange(new DataTable[] { customer, artist, album, song, playlist, playlist_item });
			Relations.Add("artistsong", artist.Columns["artist_id"], song.Columns["artist_id"]);
			Relations.Add("albumsong", album.Columns["album_id"], song.Columns["album_id"]);
			// A relation made this way has a foreign key constraint whose delete and update rules
			// cascade by default. Deleting a song row therefore also deletes its playlist items,
			// and deleting a playlist deletes its items.
			Relations.Add("songplaylist_item", song.Columns["song_id"], playlist_item.Columns["song_id"]);
			Relations.Add("playlistplaylist_item", playlist.Columns["id"], playlist_item.Columns["playlist_id"]);
		}

		#region Tables

		/// <summary>
		/// A table whose rows are of the typed class TRow and whose key is an identity column.
		/// </summary>
		public class MusicTable<TRow> : DataTable where TRow : DataRow
		{
			/// <summary>
			/// The key counts down from -1, so rows added here get -1, -2, -3 and so on.
			/// Global.UpdateTable then writes back the id that SCOPE_IDENTITY returns in place of
			/// that temporary id, and the cascading update rule carries the new id into child rows.
			/// For example, a new playlist -1 becomes 7, and its items change playlist_id from -1
			/// to 7.
			/// </summary>
			internal MusicTable(string name, string key) : base(name)
			{
				DataColumn id = Columns.Add(key, typeof(int));
				id.AutoIncrement = true;
				id.AutoIncrementSeed = -1;
				id.AutoIncrementStep = -1;
				PrimaryKey = new DataColumn[] { id };
			}

			/// <summary>
			/// Searches by primary key and gives null when no row has that id.
			/// </summary>
			protected TRow Find(int id)
			{ return (TRow)Rows.Find(id); }

			/// <summary>
			/// Fill and NewRow then build TRow objects. Every row class therefore needs a public
			/// constructor that takes a DataRowBuilder; without one, Activator throws when the
			/// first row is made.
			/// </summary>
			protected override Type GetRowType()
			{ return typeof(TRow); }

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{ return (TRow)Activator.CreateInstance(typeof(TRow), builder); }
		}

		public class customerDataTable : MusicTable<customerRow>
		{
			internal customerDataTable() : base("customer", "id")
			{
				Columns.Add("first_name", typeof(string));
				Columns.Add("last_name", typeof(string));
				Columns.Add("email", typeof(string));
				Columns.Add("password", typeof(string));
				Columns.Add("expires", typeof(DateTime));
				Columns.Add("is_admin", typeof(bool));
				Columns.Add("secret", typeof(string));
				Columns.Add("secret_expires", typeof(DateTime));
			}

			public customerRow FindByid(int id)
			{ return Find(id); }

			public void AddcustomerRow(customerRow row)
			{ Rows.Add(row); }
		}

		public class artistDataTable : MusicTable<artistRow>
		{
			internal artistDataTable() : base("artist", "artist_id")
			{
				Columns.Add("artist", typeof(string));
			}

			public artistRow FindByartist_id(int artist_id)
			{ return Find(artist_id); }
		}

		public class albumDataTable : MusicTable<albumRow>
		{
			internal albumDataTable() : base("album", "album_id")
			{
				Columns.Add("artist_id", typeof(int));
				Columns.Add("album", typeof(string));
			}

			public albumRow FindByalbum_id(int album_id)
			{ return Find(album_id); }
		}

		public class songDataTable : MusicTable<songRow>
		{
			internal songDataTable() : base("song", "song_id")
			{
				Columns.Add("artist_id", typeof(int));
				Columns.Add("album_id", typeof(int));
				Columns.Add("title", typeof(string));
				Columns.Add("filename", typeof(string));
				Columns.Add("genre", typeof(string));
				Columns.Add("track", typeof(string));
				Columns.Add("song_len", typeof(string));
				Columns.Add("nplays", typeof(int));
				Columns.Add("date_added", typeof(DateTime));
				Columns.Add("date_changed", typeof(DateTime));
				Columns.Add("date_filemod", typeof(DateTime));
			}

			public songRow FindBysong_id(int song_id)
			{ return Find(song_id); }
		}

		public class playlistDataTable : MusicTable<playlistRow>
		{
			internal playlistDataTable() : base("playlist", "id")
			{
				Columns.Add("cust_id", typeof(int));
				Columns.Add("title", typeof(string));
			}

			public playlistRow FindByid(int id)
			{ return Find(id); }

			public playlistRow NewplaylistRow()
			{ return (playlistRow)NewRow(); }

			public void AddplaylistRow(playlistRow row)
			{ Rows.Add(row); }
		}

		public class playlist_itemDataTable : MusicTable<playlist_itemRow>
		{
			internal playlist_itemDataTable() : base("playlist_item", "id")
			{
				Columns.Add("playlist_id", typeof(int));
				Columns.Add("song_id", typeof(int));
			}

			public playlist_itemRow FindByid(int id)
			{ return Find(id); }
		}

		#endregion

		#region Rows

		public class customerRow : DataRow
		{
			public customerRow(DataRowBuilder builder) : base(builder) { }

			/// <summary>
			/// These getters cast the stored value directly. A column holding DBNull throws
			/// InvalidCastException; for example, reading expires on a customer whose expires is
			/// NULL throws rather than giving a default date.
			/// </summary>
			public int id { get { return (int)this["id"]; } }
			public string first_name { get { return (string)this["first_name"]; } set { this["first_name"] = value; } }
			public string last_name { get { return (string)this["last_name"]; } set { this["last_name"] = value; } }
			public string email { get { return (string)this["email"]; } set { this["email"] = value; } }
			public string password { get { return (string)this["password"]; } set { this["password"] = value; } }
			public DateTime expires { get { return (DateTime)this["expires"]; } set { this["expires"] = value; } }
			public bool is_admin { get { return (bool)this["is_admin"]; } set { this["is_admin"] = value; } }
			public string secret { get { return (string)this["secret"]; } set { this["secret"] = value; } }
			public DateTime secret_expires { get { return (DateTime)this["secret_expires"]; } set { this["secret_expires"] = value; } }
		}

		public class artistRow : DataRow
		{
			public artistRow(DataRowBuilder builder) : base(builder) { }

			public string artist { get { return (string)this["artist"]; } }
		}

		public class albumRow : DataRow
		{
			public albumRow(DataRowBuilder builder) : base(builder) { }

			public string album { get { return (string)this["album"]; } }
		}

		public class songRow : DataRow
		{
			public songRow(DataRowBuilder builder) : base(builder) { }

			public string title { get { return (string)this["title"]; } }
			public string filename { get { return (string)this["filename"]; } }
			/// <summary>
			/// nplays has a setter so that the count can be changed in memory. The change reaches
			/// the database only after Global.UpdateSongTable.
			/// </summary>
			public int nplays { get { return (int)this["nplays"]; } set { this["nplays"] = value; } }
		}

		public class playlistRow : DataRow
		{
			public playlistRow(DataRowBuilder builder) : base(builder) { }

			public int id { get { return (int)this["id"]; } }
			public int cust_id { get { return (int)this["cust_id"]; } set { this["cust_id"] = value; } }
			public string title { get { return (string)this["title"]; } set { this["title"] = value; } }

			/// <summary>
			/// Follows the playlistplaylist_item relation to the items whose playlist_id equals
			/// this row's id, and gives an empty array when the playlist has none.
			/// </summary>
			public playlist_itemRow[] Getplaylist_itemRows()
			{ return (playlist_itemRow[])GetChildRows("playlistplaylist_item"); }
		}

		public class playlist_itemRow : DataRow
		{
			public playlist_itemRow(DataRowBuilder builder) : base(builder) { }

			public int playlist_id { get { return (int)this["playlist_id"]; } set { this["playlist_id"] = value; } }
			public int song_id { get { return (int)this["song_id"]; } set { this["song_id"] = value; } }
		}

		#endregion
	}
}
