/*
 * Stand-in for the outside mp3info library, which no package registry serves. Each reader takes
 * its tag from the file through TagLibSharp when it is made, and throws when the file holds no
 * tag of its kind.
 */
using System;

namespace mp3info
{
    public class ID3Reader : IDisposable
    {
        public string Title;
        public string Artist;
        public string Album;

        protected ID3Reader(string path, TagLib.TagTypes kind)
        {
            using (TagLib.File file = TagLib.File.Create(path))
            {
                TagLib.Tag tag = file.GetTag(kind, false);
                if (tag == null)
                    throw new InvalidOperationException(kind + " tag not found in " + path);
                Title = tag.Title ?? "";
                Artist = tag.JoinedPerformers ?? "";
                Album = tag.Album ?? "";
            }
        }

        public void Dispose()
        {
        }
    }

    public sealed class ID3v1 : ID3Reader
    {
        public ID3v1(string path) : base(path, TagLib.TagTypes.Id3v1) { }
    }

    public sealed class ID3v2 : ID3Reader
    {
        public ID3v2(string path) : base(path, TagLib.TagTypes.Id3v2) { }
    }
}
