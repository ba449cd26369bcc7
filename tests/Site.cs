using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyTunesCS.Tests
{
	/// <summary>
	/// The site that run.sh started on a new data folder: its first account (the administrator) signs up,
	/// two MP3 files of two artists go into the music folder, the administrator scans them in
	/// and follows the results' link that reloads the site's data.
	/// </summary>
	public class Site
	{
		public static readonly string Data = Environment.GetEnvironmentVariable("MYTUNES_DATA");
		public static readonly string Root = Path.Combine(AppContext.BaseDirectory, "../../../..");
		public static readonly string Music = Path.Combine(Data, "music");
		public const string Admin = "ada@example.com";
		public const string Password = "first1";
		public readonly Browser Administrator = new Browser();
		public readonly string ScanResult;

		public Site()
		{
			Administrator.Register("Ada", "Admin", Admin, Password);
			byte[] picture = File.ReadAllBytes(Path.Combine(Root, "src/images/Songs1.jpg"));
			WriteMp3(Path.Combine(Music, "alpha.mp3"), "Alpha Song", "Artist One", "Album One", "185000", picture);
			Directory.CreateDirectory(Path.Combine(Music, "two"));
			WriteMp3(Path.Combine(Music, "two", "beta.mp3"), "Beta Song", "Artist Two", "Album Two", null, null);
			Administrator.SignIn(Admin, Password);
			ScanResult = Scan(Administrator);
			Administrator.Get(Regex.Match(Administrator.Html, "id=\"LnkReloadDB\" href=\"([^\"]*)\"").Groups[1].Value);
		}

		/// <summary>
		/// Scans as ScanSongs.aspx does in a browser: Wait.aspx polls ScanStatus.aspx, then ScanResults.aspx.
		/// </summary>
		public static string Scan(Browser browser)
		{
			browser.Get("ScanSongs.aspx");
			browser.Post("BtnScanSongs");
			Assert.EndsWith("Wait.aspx", browser.Url.AbsolutePath);
			for (int i = 0; i < 60 && !browser.Get("ScanStatus.aspx").StartsWith("1"); i++)
				Thread.Sleep(500);
			browser.Get("ScanResults.aspx");
			return browser.Text;
		}

		/// <summary>
		/// Runs one SQL statement on the database behind the SQL Server stand-in and answers its first value.
		/// </summary>
		public static object Sql(string sql)
		{
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(Data, "MyTunes.db")))
			{
				connection.Open();
				return new SqliteCommand(sql, connection).ExecuteScalar();
			}
		}

		/// <summary>
		/// Writes an MP3 file: an ID3v2.3 tag with the given frames, then forty silent MPEG frames.
		/// </summary>
		static void WriteMp3(string path, string title, string artist, string album, string length, byte[] picture)
		{
			MemoryStream frames = new MemoryStream();
			void Frame(string id, byte[] body)
			{
				frames.Write(Encoding.ASCII.GetBytes(id));
				frames.Write(new byte[] { (byte)(body.Length >> 24), (byte)(body.Length >> 16), (byte)(body.Length >> 8), (byte)body.Length, 0, 0 });
				frames.Write(body);
			}
			foreach (var (id, text) in new[] { ("TIT2", title), ("TPE1", artist), ("TALB", album), ("TCON", "Rock"), ("TLEN", length) })
				if (text != null)
					Frame(id, Encoding.Latin1.GetBytes("\0" + text));
			if (picture != null)
				Frame("APIC", Encoding.Latin1.GetBytes("\0image/jpeg\0\u0003\0").Concat(picture).ToArray());

			int size = (int)frames.Length;
			using (FileStream file = File.Create(path))
			{
				file.Write(Encoding.ASCII.GetBytes("ID3\u0003\0\0"));
				file.Write(new byte[] { (byte)(size >> 21 & 127), (byte)(size >> 14 & 127), (byte)(size >> 7 & 127), (byte)(size & 127) });
				file.Write(frames.ToArray());
				for (int i = 0; i < 40; i++)
					file.Write(new byte[] { 0xFF, 0xFB, 0x90, 0x64 }.Concat(new byte[413]).ToArray());
			}
		}
	}

	[CollectionDefinition("Site")]
	public class SiteCollection : ICollectionFixture<Site>
	{
	}
}
