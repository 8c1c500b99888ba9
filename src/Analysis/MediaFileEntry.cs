/*
 * Describes one scanned file as an entry whose directory is stored once in a shared PathContainer
 * and referenced by a Guid. An entry is either parsed from an eight-field pipe line or built from
 * a file path. When built from a path, it registers its directory with the container, reads the
 * size from disk and can collect MP3 tag text into Tags. Its directory and full key are rebuilt
 * from the container on each read.
 */
using System;
using System.IO;
using DupeTrooper;

namespace Analysis
{
    sealed class MediaFileEntry
    {
        internal System.Int64 EntryId;
        internal DupeTrooper.PathContainer Container;
        internal System.Guid PathId;
        internal System.String FileName;
        internal System.String Extension;
        internal System.Int64 FileSize;
        internal System.String Notes;
        internal System.String Tags;
        internal System.String Source;

        /// <summary>
        /// Fields follow the order written by Serialize, and the container is only attached here.
        /// RegisterEntry is not called, so the container's EntriesByPathId map gets nothing from
        /// this path.
        /// </summary>
        internal MediaFileEntry(System.String line, DupeTrooper.PathContainer container)
        {
            String[] parts = line.Split('|');
            this.EntryId = System.Int64.Parse(parts[0]);
            this.PathId = new System.Guid(parts[1]);
            this.FileName = parts[2];
            this.Extension = parts[3];
            this.FileSize = System.Int64.Parse(parts[4]);
            this.Notes = parts[5];
            this.Tags = parts[6];
            this.Source = parts[7];
            Container = container;
        }

        /// <summary>
        /// If the file does not exist, FileSize stays 0 and Tags stays null.
        /// </summary>
        internal MediaFileEntry(System.Int64 entryId, DupeTrooper.PathContainer container, System.String filePath, bool includeTitle, bool includeAlbum, bool includeArtist)
        {
            EntryId = entryId;
            this.Container = container;
            String directory = "";
            // If GetDirectoryName throws, directory stays "" and the entry is registered under a
            // root node with an empty name.
            try
            {
                directory = System.IO.Path.GetDirectoryName(filePath);
            }
            catch
            {
            }
            // Adds every directory segment that is missing to the tree, files this entry under the
            // deepest node and keeps that node's Guid.
            PathId = container.RegisterEntry(directory, this);
            FileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
            Extension = System.IO.Path.GetExtension(filePath);
            if (System.IO.File.Exists(filePath))
            {
                FileSize = new System.IO.FileInfo(filePath).Length;
                if (includeTitle || includeAlbum || includeArtist)
                {
                    // Tags are read only for one extension, compared in lower case.
                    if (Extension.ToLower() == EmbeddedStringTable.ReadString(1108))
                    {
                        String title = "";
                        String artist = "";
                        String album = "";
                        String tags = "";
                        try
                        {
                            mp3info.ID3v2 id3v2 = new mp3info.ID3v2(filePath);
                            id3v2.Dispose();
                            title = id3v2.Title;
                            artist = id3v2.Artist;
                            album = id3v2.Album;
                        }
                        catch
                        {
                        }
                        // ID3v1 is read only when ID3v2 gave no title, artist or album, so its
                        // shorter values don't replace the ID3v2 ones.
                        if (title + artist + album == "")
                        {
                            try
                            {
                                mp3info.ID3v1 id3v1 = new mp3info.ID3v1(filePath);
                                id3v1.Dispose();
                                title = id3v1.Title;
                                artist = id3v1.Artist;
                                album = id3v1.Album;
                            }
                            catch
                            {
                            }
                        }
                        // Each part is cut to 200 characters and trimmed of whitespace and
                        // trailing NUL characters; for example, a 250-character title keeps its
                        // first 200. The title and artist each get a separator appended.
                        String titlePart = ((includeTitle)?(Truncate(title, 200).Trim().TrimEnd(new char[1]) + EmbeddedStringTable.ReadString(1117)):(""));
                        String artistPart = ((includeArtist)?(Truncate(artist, 200).Trim().TrimEnd(new char[1]) + EmbeddedStringTable.ReadString(1117)):(""));
                        String albumPart = ((includeAlbum)?(Truncate(album, 200).Trim().TrimEnd(new char[1])):(""));
                        tags = titlePart + artistPart + albumPart;
                        // When no part is selected or all parts are empty, Tags is left unset. The
                        // final Trim strips only outer whitespace.
                        if (tags != "")
                        {
                            Tags = tags.Trim();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns at most maxLength characters; for example, "abcdef" with 3 gives "abc".
        /// </summary>
        private System.String Truncate(System.String value, System.Int32 maxLength)
        {
            if (value.Length > maxLength)
            {
                return value.Substring(0, maxLength);
            }
			return value;
        }

        internal System.String Serialize()
        {
            // The container is not written, and null Notes or Tags become empty fields. Values
            // must not contain '|', or parsing would misplace the later fields.
            return (EntryId.ToString() + '|' + PathId.ToString() + '|' + FileName + '|' + Extension + '|' + FileSize.ToString()
                + '|' + Notes + '|' + Tags + '|' + Source);
        }

        internal System.String FullKey()
        {
            // DirectoryPath already ends with the text that retrievePath adds after every
            // segment, so plain concatenation forms the key.
            return DirectoryPath() + FileName + Extension;
        }

        internal System.String DirectoryPath()
        {
            // The path is rebuilt on each read by walking parent links, so this fails if
            // PathId is not in the container.
            return Container.RetrievePath(PathId);
        }
    }
}
