/*
 * Checks the search page through the shared administrator browser. Each query is sent as a GET
 * with field and value, and the result is judged by which of the two scanned artists, albums or
 * songs appear. It also checks the links and the column headings.
 */
using Xunit;

namespace MyTunesCS.Tests
{
	/// <summary>
	/// Search artists, albums and songs (Search.aspx).
	/// </summary>
	[Collection("Site")]
	public class SearchTests
	{
		readonly Browser browser;

		public SearchTests(Site site)
		{
			browser = site.Administrator;
		}

		[Fact]
		public void EachFieldListsJustItsMatchesInItsPanel()
		{
			// An empty value matches every artist, and the form keeps its field select and value
			// box.
			browser.Get("Search.aspx?field=Artists&value=");
			Assert.Contains("<select name=\"field\">", browser.Html);
			Assert.Contains("<input type=\"text\" name=\"value\">", browser.Html);
			Assert.Contains("Artist One", browser.Text);
			Assert.Contains("Artist Two", browser.Text);

			// Matching ignores case: "two" finds Artist Two only.
			browser.Get("Search.aspx?field=Artists&value=two");
			Assert.Contains("Artist Two", browser.Text);
			Assert.DoesNotContain("Artist One", browser.Text);

			// "m on" matches inside "Album One", across a space. The album row links to Songs.aspx
			// filtered by its id, and no artist is listed.
			browser.Get("Search.aspx?field=Albums&value=m on");
			Assert.Contains("<a href=\"Songs.aspx?album_id=" + Site.Sql("SELECT album_id FROM album WHERE album = 'Album One'") + "\">Album One</a>", browser.Html);
			Assert.DoesNotContain("Album Two", browser.Text);
			Assert.DoesNotContain("Artist One", browser.Text);

			// A song hit shows its length and a PlaySong link carrying its id.
			browser.Get("Search.aspx?field=Songs&value=bet");
			Assert.Contains("Beta Song 0:01", browser.Text);
			Assert.Contains("href=\"PlaySong.aspx?song_id=" + Site.Sql("SELECT song_id FROM song WHERE title = 'Beta Song'") + "\"", browser.Html);
			Assert.DoesNotContain("Alpha Song", browser.Text);
		}

		[Fact]
		public void AValueWithAQuoteFindsNothingWithoutBreakingThePage()
		{
			// A quote in the value still gives status 200 and the result headings, with no songs
			// listed.
			browser.Get("Search.aspx?field=Songs&value=it's");
			Assert.Equal(200, (int)browser.Response.StatusCode);
			Assert.Contains("Title Length", browser.Text);
			Assert.DoesNotContain("Alpha Song", browser.Text);
			Assert.DoesNotContain("Beta Song", browser.Text);
		}
	}
}
