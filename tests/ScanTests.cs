/*
 * Checks scanning. It relies on the fixture, which wrote two tagged files and scanned them once
 * before any test ran, keeping that result in ScanResult. Later scans see the same files, so their
 * counts show what is already known.
 */
using Xunit;

namespace MyTunesCS.Tests
{
	/// <summary>
	/// Scan songs (ScanSongs.aspx, Wait.aspx, ScanStatus.aspx, ScanResults.aspx).
	/// </summary>
	[Collection("Site")]
	public class ScanTests
	{
		readonly Site site;

		public ScanTests(Site site)
		{
			this.site = site;
		}

		[Fact]
		public void ScanAddsTheSongsAndReloadShowsThem()
		{
			Assert.Contains("Added: 2, Updated: 0, Skipped: 0, Errors: 0", site.ScanResult);
			// Each of the two files names its own artist.
			Assert.Equal(2L, Site.Sql("SELECT count(*) FROM artist"));

			Browser browser = site.Administrator;
			browser.Get("Songs.aspx");
			Assert.Contains("Alpha Song Artist One Album One", browser.Text);
			Assert.Contains("Beta Song Artist Two Album Two", browser.Text);
		}

		[Fact]
		public void ASecondScanAddsNone()
		{
			// The files are unchanged, so a second scan adds and updates nothing, and the song
			// count stays at two.
			Assert.Contains("Added: 0, Updated: 0, Skipped: 0, Errors: 0", Site.Scan(site.Administrator));
			Assert.Equal(2L, Site.Sql("SELECT count(*) FROM song"));
		}

		[Fact]
		public void AMemberWhoIsNotTheAdministratorMayNotScan()
		{
			Browser member = new Browser();
			member.Register("Max", "Member", "max@example.com", "max1");
			member.SignIn("max@example.com", "max1");
			member.Get("ScanSongs.aspx");
			Assert.Contains("only an administrator may scan songs", member.Text);
			// The page shows a refusal, and the scan button is absent from the HTML.
			Assert.DoesNotContain("BtnScanSongs", member.Html);
		}
	}
}
