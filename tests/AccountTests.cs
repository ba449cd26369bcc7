/*
 * Drives the running site through Browser to check account handling. The tests cover registration,
 * sign-in, the menu buttons for members and the administrator, and the lost-password mail with its
 * one-time reset link. Some checks read the database directly through Site.Sql and the mail
 * server's log file in Site.Data.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace MyTunesCS.Tests
{
	/// <summary>
	/// Register, sign in, the menu, lost password and reset password (Login.aspx and Menu.ascx).
	/// </summary>
	[Collection("Site")]
	public class AccountTests
	{
		readonly Site site;

		public AccountTests(Site site)
		{
			this.site = site;
		}

		[Fact]
		public void FirstAccountIsTheAdministratorAndTheMenuLeadsToItsPages()
		{
			// The test relies on Site.Administrator being signed in as the first account
			// registered, which is the one that sees the admin button.
			site.Administrator.Get("Songs.aspx");
			Assert.Contains("id=\"Menu1_AdminBtn\"", site.Administrator.Html);
			// An image button posts the click coordinates as name.x and name.y instead of a
			// name=value pair. The button argument is null so that no plain field is added for it.
			site.Administrator.Post(null, "Menu1$AdminBtn.x", "5", "Menu1$AdminBtn.y", "5");
			Assert.EndsWith("/ScanSongs.aspx", site.Administrator.Url.AbsolutePath);
			Assert.Contains("BtnScanSongs", site.Administrator.Html);

			Browser member = new Browser();
			member.Register("Bob", "Member", "bob.menu@example.com", "bob1");
			member.SignIn("bob.menu@example.com", "bob1");
			Assert.EndsWith("/Songs.aspx", member.Url.AbsolutePath);
			Assert.Contains("id=\"Menu1_PlaylistBtn\"", member.Html);
			Assert.DoesNotContain("id=\"Menu1_AdminBtn\"", member.Html);
			member.Post(null, "Menu1$PlaylistBtn.x", "5", "Menu1$PlaylistBtn.y", "5");
			Assert.EndsWith("/Playlists.aspx", member.Url.AbsolutePath);
		}

		[Fact]
		public void RegisterRefusesAKnownEmailAndUnequalPasswords()
		{
			Browser browser = new Browser();
			browser.Register("Ada", "Again", Site.Admin, "other1");
			Assert.Contains("That e-mail address is already registered.", browser.Text);

			browser.Get("Login.aspx?mode=signup");
			browser.Post("BtnRegister", "TxtRegisterFirstName", "Cy", "TxtRegisterLastName", "Typo", "TxtRegisterEmail", "cy@example.com",
				"TxtRegisterPassword", "one1", "TxtRegisterConfirmPassword", "two2");
			Assert.Contains("The passwords do not match.", browser.Text);
			// Confirms that the refused registration left no row in the database, not just that
			// the page showed the message.
			Assert.Equal(0L, Site.Sql("SELECT count(*) FROM customer WHERE email = 'cy@example.com'"));
		}

		[Fact]
		public void SignInRefusesAWrongPasswordAndLetsTheRightOneIn()
		{
			Browser browser = new Browser();
			browser.Get("Playlists.aspx");
			Assert.EndsWith("/Login.aspx", browser.Url.AbsolutePath);

			browser.SignIn(Site.Admin, "wrong");
			Assert.Contains("Invalid login.", browser.Text);
			browser.SignIn(Site.Admin, Site.Password);
			browser.Get("Playlists.aspx");
			Assert.EndsWith("/Playlists.aspx", browser.Url.AbsolutePath);
		}

		[Fact]
		public void LostPasswordMailsALinkThatSetsANewPasswordOnce()
		{
			Browser member = new Browser();
			member.Register("Lou", "Lost", "lou@example.com", "old1");
			member.Get("Login.aspx?mode=lostpassword");
			member.Post("BtnSendInstructions", "TxtLostPasswordEmail", "nobody@example.com");
			Assert.Contains("The e-mail address is not registered.", member.Text);

			string link = MailLink(member, "lou@example.com");
			Assert.Contains("mode=sentinstructions", member.Url.Query);
			member.Get(link);
			Assert.Contains("lou@example.com", member.Text);
			member.Post("BtnResetPassword", "TxtResetPassword", "new1", "TxtResetConfirmPassword", "new1");
			Assert.EndsWith("/Songs.aspx", member.Url.AbsolutePath);

			Browser other = new Browser();
			other.SignIn("lou@example.com", "old1");
			Assert.Contains("Invalid login.", other.Text);
			other.SignIn("lou@example.com", "new1");
			Assert.EndsWith("/Songs.aspx", other.Url.AbsolutePath);
			other.Get(link);
			// The reset link works once, so reusing it after a successful reset must be refused.
			Assert.Contains("your secret code is no longer valid", other.Text);
		}

		[Fact]
		public void AnExpiredSecretIsRefused()
		{
			Browser member = new Browser();
			member.Register("Eve", "Expired", "eve@example.com", "eve1");
			string link = MailLink(member, "eve@example.com");
			// This changes only the database. The site keeps its own copy of the tables, so the
			// reload query string makes Global reload them before the link is tried.
			Site.Sql("UPDATE customer SET secret_expires = '2000-01-01 00:00:00' WHERE email = 'eve@example.com'");
			member.Get("Login.aspx?reload=1");
			member.Get(link);
			Assert.Contains("Sorry that secret has expired.", member.Text);
			Assert.DoesNotContain("BtnResetPassword", member.Html);
		}

		/// <summary>
		/// Asks for the lost password mail and reads its reset link from the mail server's log.
		/// </summary>
		static string MailLink(Browser browser, string email)
		{
			browser.Get("Login.aspx?mode=lostpassword");
			browser.Post("BtnSendInstructions", "TxtLostPasswordEmail", email);
			string pattern = @"http://127\.0\.0\.1:8080/MyTunesCS/Login\.aspx\?mode=resetpassword&secret=\w+";
			// Polls the mail log up to 20 times, 250 ms apart, so the test waits about five
			// seconds before it gives up with an exception.
			for (int i = 0; i < 20; i++)
			{
				string mail = File.ReadAllText(Path.Combine(Site.Data, "mail.log"));
				// LastIndexOf picks the newest mail to this address, so a link from an earlier
				// request is not returned.
				int to = mail.LastIndexOf("To: <" + email + ">");
				if (to >= 0 && Regex.IsMatch(mail.Substring(to), pattern))
					return Regex.Match(mail.Substring(to), pattern).Value;
				Thread.Sleep(250);
			}
			throw new Exception("no mail to " + email);
		}
	}
}
