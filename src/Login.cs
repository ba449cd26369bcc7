/*
 * Serves one page that shows the login, registration, lost-password, reset-password or
 * confirmation panel according to the "mode" request parameter. Each button handler validates the
 * page, looks up customer rows by e-mail in the application-wide MusicDS data set held by Global,
 * edits rows there and calls UpdateCustomerTable to persist them. A lost-password request stores a
 * hashed random secret with a two-hour expiry and e-mails a link that carries it back with
 * mode=resetpassword. ResetPassword checks that secret on load and puts the matched e-mail into a
 * label, which BtnResetPassword_Click later reads to find the row. A successful login or reset
 * writes customer fields into Session and issues a forms-authentication ticket.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Web.Mail;
using System.Text;
using System.Configuration;
using System.Security.Cryptography;

namespace MyTunesCS
{
	/// <summary>
	/// The web form for logging in and registering as a new user.
	/// </summary>
	public class Login: System.Web.UI.Page
	{
		#region Control Declarations

		protected System.Web.UI.WebControls.Panel PanelLogin;
		protected System.Web.UI.WebControls.TextBox TxtLoginEmail;
		protected System.Web.UI.WebControls.TextBox TxtLoginPassword;
		protected System.Web.UI.WebControls.CheckBox ChkRememberMe;
		protected System.Web.UI.WebControls.Button BtnLogin;
		protected System.Web.UI.WebControls.HyperLink LnkRegister;
		protected System.Web.UI.WebControls.HyperLink LnkLostPassword;
		protected System.Web.UI.WebControls.Panel PanelRegister;
		protected System.Web.UI.WebControls.TextBox TxtRegisterFirstName;
		protected System.Web.UI.WebControls.TextBox TxtRegisterLastName;
		protected System.Web.UI.WebControls.TextBox TxtRegisterEmail;
		protected System.Web.UI.WebControls.TextBox TxtRegisterPassword;
		protected System.Web.UI.WebControls.TextBox TxtRegisterConfirmPassword;
		protected System.Web.UI.WebControls.Button BtnRegister;
		protected System.Web.UI.WebControls.TextBox TxtLostPasswordEmail;
		protected System.Web.UI.WebControls.Button BtnSendInstructions;
		protected System.Web.UI.WebControls.Panel PanelResetPassword;
		protected System.Web.UI.WebControls.Label LblResetPasswordEmail;
		protected System.Web.UI.WebControls.TextBox TxtResetPassword;
		protected System.Web.UI.WebControls.TextBox TxtResetConfirmPassword;
		protected System.Web.UI.WebControls.Button BtnResetPassword;
		protected System.Web.UI.WebControls.Panel PanelInstructions;
		protected System.Web.UI.WebControls.Label LblInstructionDetails;
		protected System.Web.UI.WebControls.HyperLink LnkReturnToLogin;
		protected System.Web.UI.WebControls.Label LblError;

		protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionLoginEmail;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldLoginEmail;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldLoginPassword;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldRegisterFirstName;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldRegisterLastName;
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionRegisterEmail;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldRegisterEmail;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldRegisterPassword;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldRegisterConfirmPassword;
		protected System.Web.UI.WebControls.CompareValidator CompareValidatorRegisterPasswords;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldLostPasswordEmail;
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionLostPasswordEmail;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldResetPassword;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldResetConfirmPassword;
		protected System.Web.UI.WebControls.CompareValidator CompareValidatorResetConfirmPassword;
		protected System.Web.UI.WebControls.Panel PanelLostPassword;
		protected Menu Menu1;

		#endregion

		/// <summary>
		/// Handles the loading of the page.  Either displays the login, register, or password reset forms.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The navigation menu is shown only to authenticated users.
			Menu1.Visible = Page.User.Identity.IsAuthenticated;
            
			// All panels are hidden first so that only the one chosen below is visible; a missing
			// or unknown mode falls through to the login panel.
			PanelInstructions.Visible = false;
			PanelLogin.Visible = false;
			PanelLostPassword.Visible = false;
			PanelRegister.Visible = false;
			PanelResetPassword.Visible = false;

			switch (Request.Params["mode"])
			{
				case "lostpassword":
					PanelLostPassword.Visible = true;
					break;
				case "signup":
					PanelRegister.Visible = true;
					break;
				case "resetpassword":
					PanelResetPassword.Visible = true;
					// ResetPassword hides this panel again when the secret matches no row or has
					// expired.
					ResetPassword();
					break;
				case "sentinstructions":
					PanelInstructions.Visible = true;
					// The address comes straight from the query string, so it is HTML-encoded
					// before it goes into the label.
					LblInstructionDetails.Text = "An e-mail message with additional instructions has been sent to " +
						HttpUtility.HtmlEncode(Request.Params["email"]);
					break;
				default:
					PanelLogin.Visible = true;
					break;
			}
		}

		/// <summary>
		/// Handles the reset password secret from the lost password e-mail.
		/// </summary>
		private void ResetPassword()
		{
			Global g = (Global)HttpContext.Current.ApplicationInstance;
			MusicDS ds = g.MusicData;

			string secret = Request.Params["secret"];

			MusicDS.customerRow[] rows;

			// Single quotes are doubled to escape them inside the DataTable filter literal. The
			// value compared is the hashed secret that BtnSendInstructions_Click stored and
			// mailed.
			rows = (MusicDS.customerRow[])ds.customer.Select("secret = '" + (secret == null ? null : secret.Replace("'", "''")) + "'");

			// Zero matches and several matches are both treated as an invalid secret.
			if (rows.Length == 1)
			{
				MusicDS.customerRow row = rows[0];

				// Only an unexpired secret fills LblResetPasswordEmail, and that label text is
				// what BtnResetPassword_Click uses to find the row.
				if (row.secret_expires > DateTime.Now)
					LblResetPasswordEmail.Text = row.email;
				else
				{
					// The error text holds HTML and a link rebuilt from the current scheme, host
					// and script path, so it points back to this same page.
					LblError.Text = "Sorry that secret has expired.  Please visit <a href='" + Request.Url.Scheme + "://" +
						Request.Url.Authority + Request.ServerVariables["SCRIPT_NAME"] + 
						"?mode=lostpassword'>the lost password page</a> and try again.";
					PanelResetPassword.Visible = false;
				}
			}
			else
			{
				LblError.Text = "Sorry, your secret code is no longer valid.  Please visit <a href='" + Request.Url.Scheme + "://" +
					Request.Url.Authority + Request.ServerVariables["SCRIPT_NAME"] + 
					"?mode=lostpassword'>the lost password page</a> and try again.";
				PanelResetPassword.Visible = false;
			}
		}

		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{
			BtnLogin.Click += new System.EventHandler(this.BtnLogin_Click);
			BtnRegister.Click += new System.EventHandler(this.BtnRegister_Click);
			BtnSendInstructions.Click += new System.EventHandler(this.BtnSendInstructions_Click);
			BtnResetPassword.Click += new System.EventHandler(this.BtnResetPassword_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		
		/// <summary>
		/// Handles clicks on the login button.
		/// </summary>
		private void BtnLogin_Click(object sender, System.EventArgs e)
		{
			// Validation is run explicitly, and IsValid is checked before any data access.
			Page.Validate();

			if (Page.IsValid)
			{
				Global g = (Global)HttpContext.Current.ApplicationInstance;
				MusicDS ds = g.MusicData;
				
				MusicDS.customerRow[] rows;

				rows = (MusicDS.customerRow[])ds.customer.Select("email = '" + TxtLoginEmail.Text.Replace("'", "''") + "'");

				// Login needs exactly one row whose stored hash equals PasswordHash of the typed
				// password; the plain password is never stored or compared.
				if (rows.Length == 1 && rows[0].password == g.PasswordHash(TxtLoginPassword.Text))
                {
					// The menu control reads CustID and IsAdmin and, if they are missing, refills
					// them from the identity name.
					Session["CustID"] = rows[0].id;
					Session["IsAdmin"] = rows[0].is_admin;
					Session["FirstName"] = rows[0].first_name;
					Session["LastName"] = rows[0].last_name;
					// The e-mail becomes the forms-authentication user name; the check box decides
					// whether the cookie persists.
					FormsAuthentication.RedirectFromLoginPage(TxtLoginEmail.Text,
						ChkRememberMe.Checked);
                }

				LblError.Text = "Invalid login.  Please try again.";
			}
		}

		/// <summary>
		/// Handles clicks on the register button.
		/// </summary>
		private void BtnRegister_Click(object sender, System.EventArgs e)
		{
			Page.Validate();

			if (Page.IsValid)
			{
				Global g = (Global)HttpContext.Current.ApplicationInstance;
				MusicDS ds = g.MusicData;

				MusicDS.customerRow[] rows;

				rows = (MusicDS.customerRow[])ds.customer.Select("email = '" + TxtRegisterEmail.Text.Replace("'", "''") + "'");

				// An address that is already present blocks registration and shows the
				// lost-password link instead.
				if (rows.Length == 0)
				{
					MusicDS.customerRow row = (MusicDS.customerRow)ds.customer.NewRow();

					row.first_name = TxtRegisterFirstName.Text;
					row.last_name = TxtRegisterLastName.Text;
					row.email = TxtRegisterEmail.Text;
					row.password = g.PasswordHash(TxtRegisterPassword.Text);
					// The account expires one year after registration.
					row.expires = DateTime.Now.AddYears(1);
					// The first customer added to an empty table becomes administrator. For
					// example, Count 0 gives true, and any later registration, with Count 1 or
					// more, gives false.
					row.is_admin = (ds.customer.Rows.Count == 0);

					ds.customer.AddcustomerRow(row);
					// The change to the shared in-memory table is persisted here before the
					// redirect.
					g.UpdateCustomerTable();

					Response.Redirect("Default.aspx");
				}
				else
					LblError.Text = "That e-mail address is already registered.  Please visit the " + 
						"<a href=\"Login.aspx?mode=lostpassword\">lost password page</a> to change your password.";
			}
		}

		/// <summary>
		/// Handles clicks on the send instructions button.
		/// </summary>
		private void BtnSendInstructions_Click(object sender, System.EventArgs e)
		{
			Page.Validate();

			if (Page.IsValid)
			{
				Global g = (Global)HttpContext.Current.ApplicationInstance;
				MusicDS ds = g.MusicData;

				MusicDS.customerRow[] rows;

				rows = (MusicDS.customerRow[])ds.customer.Select("email = '" + TxtLostPasswordEmail.Text.Replace("'", "''") + "'");

				if (rows.Length == 1)
				{
					MusicDS.customerRow row = rows[0];

					// Thirty-two bytes from a cryptographic generator are Base64-encoded and then
					// hashed. The same hash is stored and mailed, so the link value equals what
					// ResetPassword searches for.
					byte[] randomBytes = new byte[32];
					new RNGCryptoServiceProvider().GetBytes(randomBytes);
					row.secret = g.PasswordHash(Convert.ToBase64String(randomBytes));
					// The link works for two hours; ResetPassword compares secret_expires with the
					// current time.
					row.secret_expires = System.DateTime.Now.AddHours(2);
					g.UpdateCustomerTable();

					// Build struct for sending the e-mail.
					MailMessage msg = new MailMessage();
					msg.To = row.email;
					msg.From = ConfigurationSettings.AppSettings["EmailFrom"];
					msg.Subject = "MyTunes Lost Password Instructions";
					msg.BodyEncoding = Encoding.ASCII;
					msg.Body = "Dear " + row.first_name + " "  + row.last_name + ",\r\n\r\n" +
						"Someone (hopefully you) recently requested a new password to access the MyTunes web site.\r\n" +
						"Please click the link below to complete this action.\r\n\r\n" +
						ConfigurationSettings.AppSettings["SiteUrl"] + Request.ServerVariables["SCRIPT_NAME"] + "?mode=resetpassword&secret=" + 
						HttpUtility.UrlEncode(row.secret) + "\r\n\r\n" +
						"If you did not request this change, do nothing.\r\n\r\n" +
						"This URL will remain active until " + row.secret_expires.ToString() + "\r\n\r\n" +
						"Thank you,\r\nThe MyTunes Web Site";
					msg.Priority = MailPriority.Normal;

					// Send the e-mail.
					SmtpMail.SmtpServer = ConfigurationSettings.AppSettings["SmtpServer"];
					// The send happens after UpdateCustomerTable, so if sending throws, the new
					// secret is still stored.
					SmtpMail.Send(msg);

					LblInstructionDetails.Text = "An e-mail message with additional instructions has been sent to " + 
						row.email + ".";
					// The confirmation page is rebuilt by Page_Load in sentinstructions mode from
					// the e-mail parameter passed here.
					Response.Redirect("Login.aspx?mode=sentinstructions&email=" + HttpUtility.UrlEncode(row.email));
				}
				else
					LblError.Text = "The e-mail address is not registered.";
			}
		}

		/// <summary>
		/// Handles clicks on the reset password button.
		/// </summary>
		private void BtnResetPassword_Click(object sender, System.EventArgs e)
		{
			Page.Validate();

			if (Page.IsValid)
			{
				Global g = (Global)HttpContext.Current.ApplicationInstance;
				MusicDS ds = g.MusicData;

				MusicDS.customerRow[] rows;

				// The row is found by the e-mail that ResetPassword placed in the label when the
				// page loaded with a valid secret.
				rows = (MusicDS.customerRow[])ds.customer.Select("email = '" + LblResetPasswordEmail.Text.Replace("'", "''") + "'");

				if (rows.Length == 1)
				{
					MusicDS.customerRow row = rows[0];

					row.password = g.PasswordHash(TxtResetPassword.Text);
					// Clearing the secret and setting its expiry to now makes the mailed link
					// unusable afterwards.
					row.secret = null;
					row.secret_expires = DateTime.Now;
					g.UpdateCustomerTable();

					// Only CustID and IsAdmin are set here; the name fields that login stores are
					// not.
					Session["CustID"] = rows[0].id;
					Session["IsAdmin"] = rows[0].is_admin;
					// The reset logs the user in with a non-persistent cookie.
					FormsAuthentication.RedirectFromLoginPage(LblResetPasswordEmail.Text, false);
				}
				else
					LblError.Text = "Sorry, I was unable to locate that e-mail address.";
			}
		}
	}
}
