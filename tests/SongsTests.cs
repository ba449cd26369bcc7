/*
 * Checks the song list, adding songs to playlists, and the three ways of playing songs. The tests
 * use the shared administrator browser or new members, and they read ids and counters from the
 * database through Id. AlbumArt and Play touch files under the site root and the music folder.
 * Play restores the file it moves, so later tests still find the song.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace MyTunesCS.Tests
{
	/// <summary>
	/// Browse songs, add them to a playlist and play them (Songs.aspx, PlaySong.aspx, Play.aspx).
	/// </summary>
	[Collection("Site")]
	public class SongsTests
	{
		readonly Browser browser;

		public SongsTests(Site site)
		{
			browser = site.Administrator;
		}

		/// <summary>
		/// Casts the first value of the query to long, as SQLite returns integers as Int64.
		/// </summary>
		static long Id(string sql)
		{
			return (long)Site.Sql(sql);
		}

		[Fact]
		public void ListsEachSongAndFiltersByLetterAndAlbum()
		{
			browser.Get("Songs.aspx");
			// Alpha's tag has a length of 185000 ms, which is 185 s and shows as 3:05.
			Assert.Contains("Alpha Song Artist One Album One 3:05", browser.Text);
			Assert.Contains("Beta Song Artist Two Album Two 0:01", browser.Text);
			// Every letter link is shown, including Q, which starts no song.
			Assert.Contains("<a href=\"Songs.aspx?letter=Q\">Q</a>", browser.Html);

			// The letter filter keeps songs whose title starts with B.
			browser.Get("Songs.aspx?letter=B");
			Assert.Contains("Beta Song", browser.Text);
			Assert.DoesNotContain("Alpha Song", browser.Text);

			browser.Get("Songs.aspx?album_id=" + Id("SELECT album_id FROM album WHERE album = 'Album One'"));
			Assert.Contains("Alpha Song", browser.Text);
			Assert.DoesNotContain("Beta Song", browser.Text);
		}

		[Fact]
		public void SortingAColumnTwiceReversesItAndTheOrderStaysOnPostBack()
		{
			browser.Get("Songs.aspx");
			// The first Title click sorts descending, putting Beta before Alpha.
			browser.Click("Title");
			Assert.True(browser.Text.IndexOf("Beta Song") < browser.Text.IndexOf("Alpha Song"));
			// A postback without any ticked song keeps the chosen order.
			browser.Post("BtnAddToPlaylist");
			Assert.True(browser.Text.IndexOf("Beta Song") < browser.Text.IndexOf("Alpha Song"));
			browser.Click("Title");
			Assert.True(browser.Text.IndexOf("Alpha Song") < browser.Text.IndexOf("Beta Song"));
			browser.Post("BtnAddToPlaylist");
			Assert.True(browser.Text.IndexOf("Alpha Song") < browser.Text.IndexOf("Beta Song"));
		}

		[Fact]
		public void AMemberWithoutAPlaylistOrACustomerRowStillSeesTheSongs()
		{
			Browser member = new Browser();
			member.Register("Gus", "Gone", "gus@example.com", "gus1");
			member.SignIn("gus@example.com", "gus1");
			member.Get("Songs.aspx");
			// Adding a ticked song without owning a playlist still renders the songs.
			member.Post("BtnAddToPlaylist", member.Inputs("chkSelected")[0], "on");
			Assert.Contains("Alpha Song Artist One", member.Text);

			// Deletes this member's customer row, then reloads the site's data and starts a new
			// session, so the next pages run without that row.
			Site.Sql("DELETE FROM customer WHERE email = 'gus@example.com'");
			member.Get("Login.aspx?reload=1");
			member.NewSession();
			member.Get("Songs.aspx");
			Assert.Contains("Alpha Song Artist One", member.Text);
			member.Get("Playlists.aspx");
			// The playlists page still offers a new playlist.
			Assert.Contains("New playlist", member.Text);
		}

		[Fact]
		public void AlbumArtIsAThumbnailOfThePictureElseClearGif()
		{
			long withPicture = Id("SELECT album_id FROM album WHERE album = 'Album One'");
			long without = Id("SELECT album_id FROM album WHERE album = 'Album Two'");
			// Removes cached thumbnails so the page must make them again. File.Delete does nothing
			// when the file is absent.
			foreach (long album in new[] { withPicture, without })
				File.Delete(Path.Combine(Site.Root, "src/images/albumart/Thumbnails/" + album + ".jpg"));

			browser.Get("Songs.aspx");
			string thumbnail = "/MyTunesCS/images/albumart/Thumbnails/" + withPicture + ".jpg";
			Assert.Contains("src='" + thumbnail + "'", browser.Html);
			// Album One's tag carries a picture and Album Two's has none, so the second album
			// falls back to clear.gif.
			Assert.Contains("src='/MyTunesCS/images/clear.gif'", browser.Html);
			browser.Get(thumbnail);
			byte[] jpeg = browser.Response.Content.ReadAsByteArrayAsync().Result;
			// A JPEG starts with the bytes FF D8.
			Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
		}

		[Fact]
		public void AddingToAPlaylistSkipsASongAlreadyInIt()
		{
			browser.CreatePlaylist("Favourites");
			browser.AddToPlaylist("Favourites", 0, 1);
			Assert.Contains("Added Alpha Song to Favourites", browser.Text);
			Assert.Contains("Added Beta Song to Favourites", browser.Text);

			// Adding Alpha again is skipped, and the list keeps two items.
			browser.AddToPlaylist("Favourites", 0);
			Assert.Contains("The song Alpha Song is already in the list. Skipping...", browser.Text);
			Assert.Equal(2L, Site.Sql("SELECT count(*) FROM playlist_item JOIN playlist ON playlist.id = playlist_id WHERE title = 'Favourites'"));
		}

		[Fact]
		public void PlaySelectedAndPlaySongAnswerWithAPlaylistOfPlayAddresses()
		{
			long alpha = Id("SELECT song_id FROM song WHERE title = 'Alpha Song'");
			long beta = Id("SELECT song_id FROM song WHERE title = 'Beta Song'");
			browser.Get("Songs.aspx");
			// Only the second checkbox, Beta's, is ticked, so the playlist has one line.
			browser.Post("BtnPlaySelected", browser.Inputs("chkSelected")[1], "on");
			Assert.Equal("audio/x-mpegurl", browser.Response.Content.Headers.ContentType.MediaType);
			Assert.Equal("http://127.0.0.1:8080/MyTunesCS/Play.aspx?song_id=" + beta + "\r\n", browser.Html);

			// PlaySong answers the same one-line playlist for a single song.
			browser.Get("PlaySong.aspx?song_id=" + alpha);
			Assert.Equal("http://127.0.0.1:8080/MyTunesCS/Play.aspx?song_id=" + alpha + "\r\n", browser.Html);
		}

		[Fact]
		public void PlaySendsTheFileAndCountsThePlay()
		{
			long alpha = Id("SELECT song_id FROM song WHERE title = 'Alpha Song'");
			string path = Path.Combine(Site.Music, "alpha.mp3");
			// The play counter is read before the request so the increment can be checked.
			long plays = Id("SELECT nplays FROM song WHERE song_id = " + alpha);
			browser.Get("Play.aspx?song_id=" + alpha);
			Assert.Equal("audio/mp3", browser.Response.Content.Headers.ContentType.MediaType);
			Assert.Equal(File.ReadAllBytes(path), browser.Response.Content.ReadAsByteArrayAsync().Result);
			Assert.Equal(plays + 1, Id("SELECT nplays FROM song WHERE song_id = " + alpha));

			// With the file moved away, Play reports that it cannot find it. The finally block
			// moves it back even when the assert fails.
			File.Move(path, path + ".gone");
			try
			{
				browser.Get("Play.aspx?song_id=" + alpha);
				Assert.Contains("Unable to find song file.", browser.Text);
			}
			finally
			{
				File.Move(path + ".gone", path);
			}
		}
	}
}
