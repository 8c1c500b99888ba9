/*
 * Finds duplicate files in several stages. It builds a fresh PathContainer from the folders in
 * extensionsListBox and from the lines of the FileListFile file. Three passes (NormalizeEntries,
 * FindNearDuplicates when StripFolderNames or StripSharedText is set, and FindSimilarPairs) each start
 * outerStep threads and wait for all of them. Between the second and third pass, every pair inside
 * each entryIdsBySize group is checked with FilesEqual, and each equal pair is stored as a
 * FileRecord with ratio 100. The results are then sorted into Items, IsMarked and Name are carried
 * over from the previous Items, and all UI work is passed through Dispatcher.Invoke.
 */
namespace DupeTrooper
{
  using Microsoft.Win32;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.IO;
  using System.Linq;
  using System.Threading;
  using System.Windows;
  using System.Windows.Controls;
  using Analysis;

  /// <summary>
  /// Interaction logic for Window1.xaml
  /// </summary>
  public sealed partial class Window1 : Window, INotifyPropertyChanged
  {
    /// <summary>
    /// Runs the whole search, and every exception is caught and shown through ErrorContext. Shared
    /// fields such as startIndex, progressCount, lastUpdate and resetEvents are reset before each
    /// pass.
    /// </summary>
    private void FindDuplicatePairs()
    {
      try
      {
        ProgressContext progress = new ProgressContext();
        progress.owner = this;
        fileIndex = new PathContainer();

        // Ids start again at 0 on every run, so an id from an earlier run can't be compared
        // directly with a new one.
        long nextId = 0;

        foreach (object folder in extensionsListBox.Items)
        {
          bool addFolder = true;
          // Only when scanSubfolders is set, a folder inside another listed folder is skipped. For
          // example, C:\A\B is not scanned when C:\A is listed, so its files aren't added twice;
          // C:\AB still is.
          if (scanSubfolders)
          {
            foreach (object otherFolder in extensionsListBox.Items)
            {
              if (otherFolder != folder)
              {
                if (((string)folder).StartsWith(((string)otherFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar)) addFolder = false;
              }
            }
          }
          if (addFolder) CollectFiles(folder as string, fileIndex, ref nextId);
        }

        if (File.Exists(FileListFile))
        {
          using (StreamReader reader = new StreamReader(FileListFile))
          {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
              if (line != "")
              {
                // An empty extensions list accepts every extension. Otherwise the line's extension,
                // passed through KeepSafeCharacters, must be in extensions, and each accepted line
                // takes the next id.
                if (extensions.Count == 0 || extensions.Contains(StringFilters.KeepSafeCharacters(Path.GetExtension(line))))
                {
                  OnFileProcessed(new MediaFileEntry(nextId++, fileIndex, line, IncludeTitle, IncludeAlbum, IncludeArtist));
                }
              }
            }
          }
        }

        startIndex = 0;
        progressCount = 0;
        Dispatcher.Invoke(new Action(UpdateProgress));
        searchStartTime = DateTime.Now;
        resetEvents = new List<ManualResetEvent>();
        lastUpdate = DateTime.Now.AddMilliseconds(1000);
        // startIndex is increased only after resumeEvent is signalled, so the increase comes after
        // whatever the new thread does before it signals. StopEvent is replaced for each thread,
        // and resetEvents keeps every instance for the wait below.
        for (int i = 0; i < outerStep; i++)
        {
          StopEvent = new ManualResetEvent(false);
          resetEvents.Add(StopEvent);
          Thread thr = new Thread(new ThreadStart(NormalizeEntries));
          thr.IsBackground = true;
          thr.Start();
          resumeEvent.WaitOne();
          startIndex++;
        }

        // Check the arrivals array and wait for necessary threads to complete.
        foreach (ManualResetEvent wait in resetEvents) wait.WaitOne();

        if (StripFolderNames || StripSharedText)
        {
          // This snapshot of the keys gives the near-duplicate pass a fixed array to work through.
          pathIds = fileIndex.EntriesByPathId.Keys.ToArray<Guid>();
          startIndex = 0;
          progressCount = 0;
          Dispatcher.Invoke(new Action(InitializeProgress));
          searchStartTime = DateTime.Now;
          resetEvents = new List<ManualResetEvent>();
          lastUpdate = DateTime.Now.AddMilliseconds(1000);
          for (int i = 0; i < outerStep; i++)
          {
            StopEvent = new ManualResetEvent(false);
            resetEvents.Add(StopEvent);
            Thread thr = new Thread(new ThreadStart(FindNearDuplicates));
            thr.IsBackground = true;
            thr.Start();
            resumeEvent.WaitOne();
            startIndex++;
          }
          // Check the arrivals array and wait for necessary threads to complete.
          foreach (ManualResetEvent wait in resetEvents) wait.WaitOne();
        }

        progress.pageCount = 0;
        MultiValueDictionary<long, long> sameSizeIds = new MultiValueDictionary<long, long>();
        // Groups with one member can't form a pair, so they are left out.
        foreach (long size in entryIdsBySize.Keys)
        {
          int groupSize = entryIdsBySize.ValueOf(size).Count;
          if (groupSize > 1)
          {
            // A group of n members needs n(n-1)/2 compares. For example, 4 members need 6.
            progress.pageCount += (groupSize * (groupSize - 1)) / 2; //// this is formula to get # of compares
            foreach (long entryId in entryIdsBySize.ValueOf(size))
            {
              //// set a list of possible dupes > sameSizeIds
              sameSizeIds.Add(size, entryId);
            }
          }
        }
        progressCount = 0;
        Dispatcher.Invoke(new Action(progress.UpdateProgressCount));
        searchStartTime = DateTime.Now;
        lastUpdate = DateTime.Now.AddMilliseconds(1000);

        foreach (long size in sameSizeIds.Keys)
        {
          // The values are a HashSet, so repeated ids within a group count only once.
          HashSet<long> possibleDups = sameSizeIds.ValueOf(size); //// make a one-d array from this hashset so we can loop through
          long[] arrPossibleDups = possibleDups.ToArray<long>();
          // With a < b, each unordered pair is compared exactly once, and no file is compared with
          // itself.
          for (long a = 0; a < arrPossibleDups.Length - 1; a++) //// outer loop this only goes to 1 from the end
          {
            for (long b = a + 1; b < arrPossibleDups.Length; b++)  // inner loop ( compare this song to every other song in the list.
            {
              // This limits UI updates to about once a second instead of once per compare.
              if (DateTime.Now > lastUpdate)			//// we only give the UI thread time every X seconds
              {
                Dispatcher.Invoke(new Action(progress.UpdateElapsedTime));
                lastUpdate = DateTime.Now.AddMilliseconds(1000);
              }
              MediaFileEntry song1 = entriesById[arrPossibleDups[a]];
              MediaFileEntry song2 = entriesById[arrPossibleDups[b]];

              // When FilesEqual holds for both full paths, the pair is stored under both ids in
              // pairsByEntryId but only under the first id in knownPairs.
              if (FilesEqual(song1.FullKey(), song2.FullKey()))
              {
                FileRecord obj = new FileRecord();
                obj.FirstId = song1.EntryId;
                obj.SecondId = song2.EntryId;
                obj.Ratio = 100.0;
                obj.IsIdentical = true;
                foundPairs.Add(obj);
                pairsByEntryId.Add(song1.EntryId, obj);
                pairsByEntryId.Add(song2.EntryId, obj);
                knownPairs.Add(song1.EntryId, obj);
              }
              progressCount++;   /////// for progbar
            }
          }
        }

        // This pass also resets lastBarValue and timings.
        startIndex = 0;
        progressCount = 0;
        lastBarValue = 0;
        Dispatcher.Invoke(new Action(InitializeSumProgress));
        searchStartTime = DateTime.Now;
        timings = new List<TimeSpan>();
        resetEvents = new List<ManualResetEvent>();
        lastUpdate = DateTime.Now.AddMilliseconds(1000);
        for (int i = 0; i < outerStep; i++)
        {
          StopEvent = new ManualResetEvent(false);
          resetEvents.Add(StopEvent);
          Thread thr = new Thread(new ThreadStart(FindSimilarPairs));
          thr.IsBackground = true;
          thr.Start();
          resumeEvent.WaitOne();
          startIndex++;
        }
        // Check the arrivals array and wait for necessary threads to complete.
        foreach (ManualResetEvent wait in resetEvents) wait.WaitOne();

        Dispatcher.Invoke(new Action(ShowIdleStatus));
        // The highest SelectValue comes first.
        IOrderedEnumerable<FileRecord> sortedDupes = foundPairs.OrderByDescending(SelectValue);
        // The previous Items are kept so that user choices can be copied onto the new results.
        List<FileRecord> previousItems = Items;
        Items = new List<FileRecord>();
        foreach (FileRecord obj in sortedDupes)
        {
          Items.Add(obj);
        }

        if (previousItems != null)
        {
          foreach (FileRecord obj in previousItems)
          {
            // Old ids are resolved through previousEntriesById and new ids through entriesById, and
            // items are matched by full paths in either order, because ids are renumbered on each
            // run.
            if (obj.IsMarked)   /// active item
            {
              string s1 = previousEntriesById[obj.FirstId].FullKey();
              string s2 = previousEntriesById[obj.SecondId].FullKey();
              foreach (FileRecord obj2 in Items)
              {
                string s3 = entriesById[obj2.FirstId].FullKey();
                string s4 = entriesById[obj2.SecondId].FullKey();
                if ((s3 == s1 && s4 == s2) || (s3 == s2 && s4 == s1))
                {
                  obj2.IsMarked = true;
                  obj2.Name = obj.Name;
                }
              }
            }
          }
        }
        // previousEntriesById is cleared after the carry-over, so this block can't use it again until
        // it is set again.
        previousEntriesById = null;
        Dispatcher.Invoke(new Action(ResetControls));
        // If there are results, progress is reported; otherwise the info message is shown.
        if (Items.Count() > 0) { ReportProgress(0); }
        else Dispatcher.Invoke(new Action(ShowInfoMessage));
      }
      catch (System.Exception ex)
      {
        // The exception is handed to the UI thread to be shown, so the search ends without
        // rethrowing it.
        ErrorContext errorContext = new ErrorContext();
        errorContext.error = ex;
        Dispatcher.Invoke(new Action(errorContext.ShowErrorMessage));
      }
    }
  }
}
