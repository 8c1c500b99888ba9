/*
 * Tests how file paths, file entries and matched pairs are recorded and written to lines of text.
 * Each test gets its own random folder under the temp path, created in the constructor and deleted
 * with its contents in Dispose. PathContainer hands out a Guid per folder, and MediaFileEntry
 * objects register under it, whether built from a file on disk or from a saved line. The save test
 * writes the container, the entries and one FileRecord into one stream, separated by marker lines
 * from the string table, and must read them back in that same order.
 */
using System;
using System.IO;
using System.Linq;
using Analysis;
using DupeTrooper;
using Xunit;

public class SessionTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own random folder.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public SessionTests()
    {
        Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Joins segments with the platform separator, so path tests need no real folders.
    /// </summary>
    private static string Dir(params string[] segments)
    {
        return string.Join(Path.DirectorySeparatorChar.ToString(), segments);
    }

    [Fact]
    public void PathContainerKeepsSharedSegmentsOnceAndNamesParentsInLowerCase()
    {
        var container = new PathContainer();
        Guid rock = container.AddPath(Dir("C:", "Music", "Rock"));
        Guid pop = container.AddPath(Dir("C:", "Music", "Pop"));

        // Names come from the deepest folder upward, lower-cased and limited to the count asked
        // for: 2 gives rock, music, and asking 5 of a three-segment path gives only three.
        Assert.Equal(new[] { "rock", "music" }, container.NormalizedParentDirs(2, rock));
        Assert.Equal(new[] { "pop", "music", "c:" }, container.NormalizedParentDirs(5, pop));
        Assert.Equal(container.NormalizedParentDirs(3, rock)[1], container.NormalizedParentDirs(3, pop)[1]);
        // Adding a path that is already held returns the same Guid.
        Assert.Equal(rock, container.AddPath(Dir("C:", "Music", "Rock")));
        // With a limit of 1, the id of C:\Music yields only its own name, "music".
        Assert.Equal(new[] { "music" }, Utilities.LinksBaseNames(container, 1, container.AddPath(Dir("C:", "Music"))));
        // A limit of 0 yields no names.
        Assert.Empty(container.NormalizedParentDirs(0, rock));
    }

    [Fact]
    public void EntryMadeFromAFileReadsItsSizeAndRegistersItsFolder()
    {
        string first = Path.Combine(folder, "song one.mp3");
        string second = Path.Combine(folder, "song two.ogg");
        File.WriteAllBytes(first, new byte[42]);
        File.WriteAllBytes(second, new byte[7]);
        var container = new PathContainer();

        var entry = new MediaFileEntry(5, container, first, false, false, false);
        var other = new MediaFileEntry(6, container, second, false, false, false);
        // This path points at a file that does not exist; the entry is still made, with size 0 and
        // null Tags.
        var missing = new MediaFileEntry(7, container, Path.Combine(folder, "gone.mp3"), true, true, true);

        Assert.Equal(42, entry.FileSize);
        // FileName drops the extension, and Extension keeps its leading dot.
        Assert.Equal("song one", entry.FileName);
        Assert.Equal(".mp3", entry.Extension);
        Assert.Equal(entry.PathId, other.PathId);
        Assert.Equal(entry.DirectoryPath(), other.DirectoryPath());
        // Files in one folder share a PathId, and DirectoryPath already ends with a separator,
        // since appending "song two.ogg" gives the full key.
        Assert.Equal(entry.DirectoryPath() + "song two.ogg", other.FullKey());
        // Entries are listed under their folder's PathId in creation order, the missing file
        // included.
        Assert.Equal(new[] { entry, other, missing }, container.EntriesByPathId.ValueOf(entry.PathId));
        Assert.Equal(0, missing.FileSize);
        Assert.Null(missing.Tags);
    }

    [Fact]
    public void SavedSessionSectionsLoadBackThroughTheirMarkers()
    {
        // Only a.mp3 is written; b.mp3 under "sub" does not exist, so its entry adds a second
        // folder with no file behind it.
        File.WriteAllBytes(Path.Combine(folder, "a.mp3"), new byte[3]);
        var container = new PathContainer();
        var entries = new[]
        {
            new MediaFileEntry(0, container, Path.Combine(folder, "a.mp3"), false, false, false),
            new MediaFileEntry(1, container, Path.Combine(folder, "sub", "b.mp3"), false, false, false),
        };
        entries[0].Notes = "a";
        var pair = new FileRecord() { FirstId = 0, SecondId = 1, Ratio = 100.0, IsIdentical = true };

        using (var writer = new StreamWriter(new MemoryStream()))
        {
            // The MemoryStream is read back through the writer's BaseStream after Flush and a
            // rewind, without disposing the writer first.
            var memory = (MemoryStream)writer.BaseStream;
            container.Save(writer);
            foreach (var entry in entries)
                writer.WriteLine(entry.Serialize());
            // Marker 3987 ends the entry lines and marker 4016 follows the pair line; the reading
            // loop below stops on the first marker.
            writer.WriteLine(EmbeddedStringTable.ReadString(3987));
            writer.WriteLine(pair.Serialize());
            writer.WriteLine(EmbeddedStringTable.ReadString(4016));
            writer.Flush();
            memory.Position = 0;

            var reader = new StreamReader(memory);
            var loaded = new PathContainer();
            // Load consumes only the container's own lines and leaves the reader at the first
            // entry line, so sections must be read in the order they were written.
            loaded.Load(reader);
            string line;
            var loadedEntries = new System.Collections.Generic.List<MediaFileEntry>();
            while ((line = reader.ReadLine()) != EmbeddedStringTable.ReadString(3987))
                loadedEntries.Add(new MediaFileEntry(line, loaded));
            var loadedPair = new FileRecord(reader.ReadLine());

            Assert.Equal(EmbeddedStringTable.ReadString(4016), reader.ReadLine());
            Assert.Equal(entries.Select(e => e.FullKey()), loadedEntries.Select(e => e.FullKey()));
            // Comparing serialized lines also checks that Notes "a" survived the round trip.
            Assert.Equal(entries.Select(e => e.Serialize()), loadedEntries.Select(e => e.Serialize()));
            Assert.Equal(pair.Serialize(), loadedPair.Serialize());
        }
    }

    [Fact]
    public void FileRecordKeepsEachFlagThroughSerialize()
    {
        // Each record sets a different flag, so flags mixed up by Serialize or parsing would fail
        // the check.
        var records = new[]
        {
            new FileRecord() { FirstId = 1, SecondId = 2, Ratio = 87.5, IsIdentical = true, Name = "x" },
            new FileRecord() { FirstId = 3, SecondId = 4, Ratio = 60, IsTagMatch = true },
            new FileRecord() { FirstId = 5, SecondId = 6, Ratio = 100, IsMarked = true },
        };

        foreach (var record in records)
        {
            var parsed = new FileRecord(record.Serialize());
            Assert.Equal((record.FirstId, record.SecondId, record.Ratio, record.Name),
                (parsed.FirstId, parsed.SecondId, parsed.Ratio, parsed.Name));
            Assert.Equal((record.IsIdentical, record.IsTagMatch, record.IsMarked),
                (parsed.IsIdentical, parsed.IsTagMatch, parsed.IsMarked));
        }
    }

    [Fact]
    public void SwapSidesSwapsThePairsIdsAndItsTwoNameMarkers()
    {
        string first = EmbeddedStringTable.ReadString(1069);
        string second = EmbeddedStringTable.ReadString(1083);
        // Name holds two string-table texts joined by " > "; SwapSides must swap them along with
        // the two ids.
        var record = new FileRecord() { FirstId = 10, SecondId = 20, Name = first + " > " + second };

        record.SwapSides();

        Assert.Equal((20L, 10L), (record.FirstId, record.SecondId));
        Assert.Equal(second + " > " + first, record.Name);
    }

    [Fact]
    public void ParsedEntryLineSerializesBackToItself()
    {
        // The line is split on "|" and must come back identical, trailing empty field included; a
        // fresh Guid stands in for the folder id.
        string line = "12|" + Guid.NewGuid() + "|Song|.mp3|4096|song|artist - song|";
        Assert.Equal(line, new MediaFileEntry(line, new PathContainer()).Serialize());
    }
}
