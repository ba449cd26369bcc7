/*
 * Checks the page that lists one playlist's songs, using the fixture's shared administrator
 * browser. Each test first calls Details with its own title. Details creates the list, fills it,
 * reads its id from the database and opens its page, so every later post acts on a freshly loaded
 * form. The checks compare page text, database rows and, for the play buttons, exact playlist
 * bodies built by Play.
 */
using Xunit;

namespace MyTunesCS.Tests
{
	/// <summary>
	/// A playlist's songs: list, remove and play them (PlaylistDetails.aspx).
	/// </summary>
	[Collection("Site")]
	public class PlaylistDetailsTests
	{
		readonly Browser browser;

		public PlaylistDetailsTests(Site site)
		{
			browser = site.Administrator;
		}

		/// <summary>
		/// A new playlist holding both songs, and its details page.
		/// </summary>
		long Details(string title)
		{
			browser.CreatePlaylist(title);
			browser.AddToPlaylist(title, 0, 1);
			// Titles are unique per test, so the query finds one row; the scalar is cast to long
			// because Microsoft.Data.Sqlite returns integers as Int64.
			long list = (long)Site.Sql("SELECT id FROM playlist WHERE title = '" + title + "'");
			browser.Get("PlaylistDetails.aspx?list_id=" + list);
			return list;
		}

		static string Play(string title)
		{
			// The expected answer line for one song: the absolute Play.aspx address with the
			// song's id, ended by CRLF, so bodies for several songs are plain concatenations.
			return "http://127.0.0.1:8080/MyTunesCS/Play.aspx?song_id=" + Site.Sql("SELECT song_id FROM song WHERE title = '" + title + "'") + "\r\n";
		}

		[Fact]
		public void ListsTheSongsAndRemovesOne()
		{
			long list = Details("Details remove one");
			// Both rows appear in title order, each followed by its Remove link, which is why the
			// first Remove clicked later belongs to Alpha Song.
			Assert.Contains("Alpha Song Artist One Album One Remove Beta Song Artist Two Album Two Remove", browser.Text);
			Browser other = new Browser();
			other.Register("Pat", "Other", "pat@example.com", "pat1");
			other.SignIn("pat@example.com", "pat1");
			other.Get("PlaylistDetails.aspx?list_id=" + list);
			// A second member opening the same list_id sees none of its songs.
			Assert.DoesNotContain("Alpha Song", other.Text);

			browser.Click("Remove");
			Assert.Contains("Removed Alpha Song", browser.Text);
			Assert.DoesNotContain("Alpha Song Artist One", browser.Text);
			Assert.Contains("Beta Song Artist Two Album Two Remove", browser.Text);
			Assert.Equal(1L, Site.Sql("SELECT count(*) FROM playlist_item WHERE playlist_id = " + list));
		}

		[Fact]
		public void RemoveSelectedRemovesJustTheTickedSongs()
		{
			long list = Details("Details remove ticked");
			// Ticks only the second checkbox, Beta's row, before posting the button.
			browser.Post("BtnRemoveSelected", browser.Inputs("chkSelected")[1], "on");
			Assert.Contains("Removed Beta Song", browser.Text);
			Assert.Contains("Alpha Song Artist One Album One Remove", browser.Text);
			Assert.DoesNotContain("Beta Song Artist Two", browser.Text);
			Assert.Equal(0L, Site.Sql("SELECT count(*) FROM playlist_item JOIN song USING (song_id) WHERE title = 'Beta Song' AND playlist_id = " + list));
		}

		[Fact]
		public void PlayAllAndPlaySelectedAnswerWithTheirSongs()
		{
			Details("Details play");
			browser.Post("BtnPlayAll");
			Assert.Equal("audio/x-mpegurl", browser.Response.Content.Headers.ContentType.MediaType);
			Assert.Equal(Play("Alpha Song") + Play("Beta Song"), browser.Html);

			// Reloads the details page, whose address the post's response still carries, so the
			// next post starts from a fresh form.
			browser.Get(browser.Response.RequestMessage.RequestUri.PathAndQuery);
			browser.Post("BtnPlaySelected", browser.Inputs("chkSelected")[1], "on");
			Assert.Equal(Play("Beta Song"), browser.Html);

			browser.Get(browser.Response.RequestMessage.RequestUri.PathAndQuery);
			Browser other = new Browser();
			other.SignIn(Site.Admin, Site.Password);
			other.Get(browser.Url.PathAndQuery);
			// A second session removes Alpha Song behind the first browser's back.
			other.Click("Remove");
			// The first browser posts from its stale page, yet only Beta comes back, so Play All
			// reads the list's current items.
			browser.Post("BtnPlayAll");
			Assert.Equal(Play("Beta Song"), browser.Html);
		}
	}
}
