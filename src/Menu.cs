using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace MyTunesCS
{
	/// <summary>
	/// The site's navigation menu of rollover image buttons.
	/// </summary>
	public class Menu : System.Web.UI.UserControl
	{
		/// <summary>
		/// Script name 
		/// </summary>
		private string sScript;
		protected System.Web.UI.WebControls.ImageButton AlbumBtn;
		protected System.Web.UI.WebControls.ImageButton SongBtn;
		protected System.Web.UI.WebControls.ImageButton PlaylistBtn;
		protected System.Web.UI.WebControls.ImageButton AccountBtn;
		protected System.Web.UI.WebControls.ImageButton AdminBtn;
		protected System.Web.UI.WebControls.ImageButton ArtistBtn;
	
		/// <summary>
		/// Page load : Setup the rollover and if they are admin show the link to the admin page.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// SetupRollover reads sScript, so it must be set before the calls below.
			sScript = Request.ServerVariables["SCRIPT_NAME"];
			
			SetupRollover ( ArtistBtn, "images/Artists" );
			SetupRollover ( AlbumBtn, "images/Albums" );
			SetupRollover ( SongBtn,  "images/Songs"  );
			SetupRollover ( PlaylistBtn, "images/Lists"  );
			SetupRollover ( AccountBtn, "images/Account"  );
			SetupRollover ( AdminBtn, "images/Admin"  );

			// The session can lack these values while the user is still authenticated, for example
			// after the session ends. They are then restored by looking up the identity name,
			// which is the customer's e-mail.
			if (Session["CustID"] == null || Session["IsAdmin"] == null)
			{
				Global g = (Global)HttpContext.Current.ApplicationInstance;
				MusicDS ds = g.MusicData;

				MusicDS.customerRow[] rows;

				rows = (MusicDS.customerRow[])ds.customer.Select("email = '" + Page.User.Identity.Name.Replace("'", "''") + "'");

				if (rows.Length == 1)
				{
					Session["CustID"] = rows[0].id;
					Session["IsAdmin"] = rows[0].is_admin;
				}
			}

			// A missing flag counts as non-admin, so the admin button shows only when IsAdmin is
			// true.
			if (Session["IsAdmin"] == null || !(bool)Session["IsAdmin"])
				AdminBtn.Visible = false;
		}

		/// <summary>
		/// Creates the rollover affect on a image button.
		/// </summary>
		/// <param name="button">Button to setup the rollover events for.</param>
		/// <param name="baseURL">Base URL for the menu images.</param>
		private void SetupRollover ( ImageButton button, string baseURL )
		{
			// Set default state of the rollover and change colors if it's the currently selected button.
			if (sScript.Trim().IndexOf ( button.CommandName ) != -1)
				button.ImageUrl = baseURL + "3.jpg";
			else
			{
				// Image suffixes are 1 for normal, 2 for hover and 3 for pressed or current page.
				// The current page's button keeps image 3 and gets no mouse handlers.
				button.ImageUrl = baseURL + "1.jpg";         

				// This events will take care of the rollover.
				button.Attributes.Add("onMouseOut", "this.src='" + baseURL + "1.jpg'");
				button.Attributes.Add("onMouseOver", "this.src='" + baseURL + "2.jpg'");
				button.Attributes.Add("onMouseDown", "this.src='" + baseURL + "3.jpg'");
			}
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
			this.ArtistBtn.Click += new System.Web.UI.ImageClickEventHandler(this.MenuBtn_Click);
			this.AlbumBtn.Click += new System.Web.UI.ImageClickEventHandler(this.MenuBtn_Click);
			this.SongBtn.Click += new System.Web.UI.ImageClickEventHandler(this.MenuBtn_Click);
			this.PlaylistBtn.Click += new System.Web.UI.ImageClickEventHandler(this.MenuBtn_Click);
			this.AccountBtn.Click += new System.Web.UI.ImageClickEventHandler(this.MenuBtn_Click);
			this.AdminBtn.Click += new System.Web.UI.ImageClickEventHandler(this.MenuBtn_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Handles the menu button being click and direct the user to the correct page.
		/// </summary>
		private void MenuBtn_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			ImageButton imgBtn = (ImageButton) sender;
			
			if ( imgBtn == null )
				return;

			// CommandName serves as both the redirect target and the text matched against the
			// script path to mark the current button.
			Response.Redirect(imgBtn.CommandName);
		}
	}
}
