using System.Net;
using System.Text.RegularExpressions;
using System.Web;

namespace MyTunesCS.Tests
{
	/// <summary>
	/// Uses the running site as a browser does: keeps the cookies, posts back a form's hidden fields,
	/// its inputs and the button's name, and follows redirects.
	/// </summary>
	public class Browser
	{
		readonly CookieContainer cookies = new CookieContainer();
		readonly HttpClient client;
		static readonly Uri Site = new Uri("http://127.0.0.1:8080/MyTunesCS/");
		public Uri Url = Site;
		public HttpResponseMessage Response;
		public string Html;

		/// <summary>
		/// The page's text without its tags and scripts.
		/// </summary>
		public string Text
		{
			get { return Regex.Replace(Regex.Replace(Html, "(?s)<script.*?</script>|<[^>]+>|&nbsp;", " "), @"\s+", " "); }
		}

		public Browser()
		{
			client = new HttpClient(new HttpClientHandler { CookieContainer = cookies });
		}

		/// <summary>
		/// Forgets the session, as when it expires, and stays signed in.
		/// </summary>
		public void NewSession()
		{
			cookies.GetAllCookies()["ASP.NET_SessionId"].Expired = true;
		}

		public string Get(string path)
		{
			return Load(client.GetAsync(new Uri(Site, path)).Result);
		}

		/// <summary>
		/// Posts the page's server form back with its hidden fields, the given fields and the named button.
		/// </summary>
		public string Post(string button, params string[] fields)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (Match hidden in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
				form[hidden.Groups[1].Value] = HttpUtility.HtmlDecode(hidden.Groups[2].Value);
			for (int i = 0; i < fields.Length; i += 2)
				form[fields[i]] = fields[i + 1];
			if (button != null)
				form[button] = "x";
			string action = Regex.Match(Html, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value;
			return Load(client.PostAsync(new Uri(Url, HttpUtility.HtmlDecode(action)), new FormUrlEncodedContent(form)).Result);
		}

		/// <summary>
		/// Clicks the nth post-back link (a grid's command or header) whose text is given, posting the given fields too.
		/// </summary>
		public string Click(string text, int nth = 0, params string[] fields)
		{
			MatchCollection links = Regex.Matches(Html, @"__doPostBack\(&#39;([^&]*)&#39;,&#39;&#39;\)"">" + Regex.Escape(text) + "<");
			return Post(null, fields.Concat(new[] { "__EVENTTARGET", links[nth].Groups[1].Value }).ToArray());
		}

		/// <summary>
		/// The names of the inputs whose names end with the given id, in the order of the page.
		/// </summary>
		public string[] Inputs(string id)
		{
			return Regex.Matches(Html, "name=\"([^\"]*" + id + ")\"").Select(m => m.Groups[1].Value).ToArray();
		}

		public string Register(string first, string last, string email, string password)
		{
			Get("Login.aspx?mode=signup");
			return Post("BtnRegister", "TxtRegisterFirstName", first, "TxtRegisterLastName", last, "TxtRegisterEmail", email,
				"TxtRegisterPassword", password, "TxtRegisterConfirmPassword", password);
		}

		public string SignIn(string email, string password)
		{
			Get("Login.aspx");
			return Post("BtnLogin", "TxtLoginEmail", email, "TxtLoginPassword", password);
		}

		public string CreatePlaylist(string title)
		{
			Get("Playlists.aspx");
			if (Html.Contains("name=\"BtnCreateNew\""))
				Post("BtnCreateNew");
			return Post("BtnCreatePlaylist", "TxtPlaylistTitle", title);
		}

		/// <summary>
		/// Ticks the given rows of Songs.aspx (sorted by title) and adds their songs to the playlist of that title.
		/// </summary>
		public string AddToPlaylist(string title, params int[] rows)
		{
			Get("Songs.aspx");
			List<string> fields = new List<string> { "ListPlaylists", Regex.Match(Html, "value=\"(\\d+)\">" + title + "<").Groups[1].Value };
			foreach (int row in rows)
				fields.AddRange(new[] { Inputs("chkSelected")[row], "on" });
			return Post("BtnAddToPlaylist", fields.ToArray());
		}

		string Load(HttpResponseMessage response)
		{
			Response = response;
			Url = response.RequestMessage.RequestUri;
			return Html = response.Content.ReadAsStringAsync().Result;
		}
	}
}
