using System;
using System.Drawing;
using System.IO;

namespace SongInfo
{
	/// <summary>
	/// The ID3 tags of an MP3 file, read through TagLib#.
	/// </summary>
	public class ID3
	{
		public string Title;
		public string Artist;
		public string Album;
		public string Genre;
		public string Track;

		/// <summary>
		/// The song's length in milliseconds: its TLEN frame, else the length of its audio.
		/// </summary>
		public string SongLength;

		/// <summary>
		/// The song's attached picture, or null when it has none.
		/// </summary>
		public Image Art;

		public ID3(string path)
		{
			TagLib.File file = TagLib.File.Create(path);
			TagLib.Tag tag = file.Tag;
			Title = tag.Title ?? "";
			Artist = tag.FirstPerformer ?? "";
			Album = tag.Album ?? "";
			Genre = tag.FirstGenre ?? "";
			Track = tag.Track.ToString();

			TagLib.Id3v2.Tag id3v2 = (TagLib.Id3v2.Tag)file.GetTag(TagLib.TagTypes.Id3v2);
			SongLength = id3v2 == null ? null : id3v2.GetTextAsString("TLEN");
			if (string.IsNullOrEmpty(SongLength))
				SongLength = ((int)file.Properties.Duration.TotalMilliseconds).ToString();

			if (tag.Pictures.Length > 0)
				Art = Image.FromStream(new MemoryStream(tag.Pictures[0].Data.Data));
			file.Dispose();
		}
	}
}
