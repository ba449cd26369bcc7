using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Runtime.Remoting.Messaging;

namespace MyTunesCS
{
	/// <summary>
	/// Summary description for ScanStatus.
	/// </summary>
	public class ScanStatus : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
				// Replies in plain text: "1 " plus the status once the scan has completed,
				// otherwise "0 " plus the current status. A missing result or status throws, and
				// the error is sent as "0 " plus its message.
				AsyncResult result = (AsyncResult)Session["result"];
				if (result.IsCompleted)
					Response.Write("1 " + Session["scanStatus"].ToString());
				else
					Response.Write("0 " + Session["scanStatus"].ToString());
			}
			catch (System.Exception ex)
			{
				Response.Write("0 " + ex.Message);
			}
			// No-store keeps polled replies out of caches; ending the response stops page markup
			// from following the text.
			Response.Cache.SetNoStore();
			Response.End();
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
