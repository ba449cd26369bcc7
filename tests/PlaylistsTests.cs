/*
 * Checks a member's list of playlists. Each test makes a fresh member through Member with a
 * distinct email, because accounts and lists persist in the database shared by the whole
 * collection. The fixture's administrator serves only as an outsider who must not see those lists.
 * Sorting and renaming are driven by clicking the grid's links and buttons by their text and
 * index.
 */
using Xunit;

namespace MyTunesCS.Tests
{
	/// <summary>
	/// A member's playlists: list, create, rename, sort and delete (Playlists.aspx).
	/// </summary>
	[Collection("Site")]
	public class PlaylistsTests
	{
		readonly Site site;

		public PlaylistsTests(Site site)
		{
			this.site = site;
		}

		/// <summary>
		/// Registers and then signs in, so the returned browser already holds a session.
		/// </summary>
		static Browser Member(string email)
		{
			Browser member = new Browser();
			member.Register("Pat", "Lister", email, "pat1");
			member.SignIn(email, "pat1");
			return member;
		}

		[Fact]
		public void CreateRefusesAnEmptyOrTakenTitleAndOthersDoNotSeeTheList()
		{
			Browser member = Member("pat.create@example.com");
			member.Get("Playlists.aspx");
			// The create button must be on the page before it is posted.
			Assert.Contains("name=\"BtnCreatePlaylist\"", member.Html);
			member.Post("BtnCreatePlaylist", "TxtPlaylistTitle", "");
			Assert.Contains("Please enter a title for the playlist.", member.Text);

			member.Post("BtnCreatePlaylist", "TxtPlaylistTitle", "Road Trip");
			// The heading joins the member's first and last names with a possessive.
			Assert.Contains("Pat Lister's Playlists", member.Text);
			Assert.Contains("Road Trip", member.Text);
			// Creating the same title again must be refused.
			member.CreatePlaylist("Road Trip");
			Assert.Contains("You already have a playlist with that title.", member.Text);

			// The list still shows after a reload=1 request, yet not on the administrator's page,
			// so lists belong to their owner.
			member.Get("Playlists.aspx?reload=1");
			Assert.Contains("Road Trip", member.Text);
			site.Administrator.Get("Playlists.aspx");
			Assert.DoesNotContain("Road Trip", site.Administrator.Text);
		}

		[Fact]
		public void RenameRefusesATakenTitleAndSortingTwiceReverses()
		{
			Browser member = Member("pat.rename@example.com");
			member.CreatePlaylist("Autumn");
			member.CreatePlaylist("Bright");
			member.Get("Playlists.aspx");
			// Lists show in title order, so index 1 is Bright's Rename link.
			member.Click("Rename", 1);
			// Only the row being edited has a title box, hence index 0; renaming Bright to Autumn
			// must fail.
			member.Click("Update", 0, member.Inputs("TxtListTitle")[0], "Autumn");
			Assert.Contains("You already have a playlist with that title.", member.Text);

			member.Click("Rename", 1);
			member.Click("Update", 0, member.Inputs("TxtListTitle")[0], "Calm");
			Assert.Contains("Autumn Rename Delete Calm Rename Delete", member.Text);

			// The first Title click shows descending order and the second restores ascending.
			member.Click("Title");
			Assert.Contains("Calm Rename Delete Autumn Rename Delete", member.Text);
			member.Click("Title");
			Assert.Contains("Autumn Rename Delete Calm Rename Delete", member.Text);
		}

		[Fact]
		public void DeleteRemovesThePlaylistWithItsItems()
		{
			Browser member = Member("pat.delete@example.com");
			member.CreatePlaylist("Doomed");
			member.AddToPlaylist("Doomed", 0, 1);
			member.Get("Playlists.aspx");
			member.Click("Delete");
			Assert.Contains("Playlist Doomed has been deleted.", member.Text);
			Assert.DoesNotContain("Doomed Rename", member.Text);
			Assert.Equal(0L, Site.Sql("SELECT count(*) FROM playlist WHERE title = 'Doomed'"));
			// Checks the whole item table for orphans, not only this list's rows.
			Assert.Equal(0L, Site.Sql("SELECT count(*) FROM playlist_item WHERE playlist_id NOT IN (SELECT id FROM playlist)"));
		}
	}
}
