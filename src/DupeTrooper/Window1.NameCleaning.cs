/*
 * Finds likely duplicate media files by cleaning each entry's Notes text and comparing files'
 * contents. NormalizeEntries builds Notes from the file name, and FindNearDuplicates then strips
 * text that entries under the same path id share. Both run as workers that copy the shared start
 * index, signal resumeEvent, and visit every outerStep-th item. They share progressCount,
 * lastUpdate and gate so that only one worker posts a progress update to the UI thread at a time.
 * FilesEqual settles the final byte-by-byte match.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Win32;
using System.Threading;
using System.ComponentModel;
using Analysis;


namespace DupeTrooper
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public sealed partial class Window1 : Window, INotifyPropertyChanged
    {
        private bool FilesEqual(string firstPath, string secondPath)
        {
            // The same path counts as equal without opening either file.
            if (object.Equals(firstPath, secondPath))
                return true;

            try
            {
                using (FileStream first = new FileStream(firstPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (FileStream second = new FileStream(secondPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Files of different lengths cannot match, so no bytes are read.
                    if (first.Length != second.Length)
                        return false;

                    int firstByte, secondByte;
                    // The lengths are equal, so both streams reach -1 together. The loop ends at
                    // the first differing byte or at the end of both files.
                    do
                    {
                        firstByte = first.ReadByte();
                        secondByte = second.ReadByte();
                    } while (firstByte == secondByte && firstByte != -1);

                    return firstByte - secondByte == 0;
                }
            }
            catch
            {
                // Any failure to open or read, such as a missing or locked file, makes the pair
                // count as different rather than throwing.
                return false;
            }
        }

        private void ReportProgress(int baseIndex)
        {
            ProgressState state = new ProgressState();
            state.baseIndex = baseIndex;
            state.owner = this;
            // lastCheck is set to five seconds ahead before the synchronous Dispatcher.Invoke runs
            // the state's method on the UI thread.
            lastCheck = DateTime.Now.AddSeconds(5);
            this.Dispatcher.Invoke(new Action(state.RunLicenseVerification), new object[0]);
        }

        private void SetSliderPosition(double value)
        {
            // Setting the slider raises its ValueChanged handler only when the value really
            // changes. The else branch calls the handler directly, so the update also runs for an
            // unchanged value.
            if (value != this.PositionSlider.Value)
            {
                this.PositionSlider.Value = value;
            }
            else
                this.MatchesSlider_ValueChanged(null, new RoutedPropertyChangedEventArgs<double>(this.PositionSlider.Value, value));
        }

        private string FormatElapsed(TimeSpan ts)
        {
            // Math.Floor(TotalHours) keeps whole days in the hour count. For example, 1 day
            // 2:03:04 is shown as 26, 3, 4, where ts.Hours would show 2.
            return string.Format(EmbeddedStringTable.ReadString(1288), Convert.ToInt32(Math.Floor(ts.TotalHours)), ts.Minutes, ts.Seconds);
        }

        private void FindNearDuplicates()
        {
            // startIndex and StopEvent are copied before resumeEvent is set, so later changes to
            // those fields do not affect this worker.
            int localStartIndex = startIndex;
            var localStopEvent = StopEvent;

            resumeEvent.Set();

            // Used as a number of milliseconds, so progress is posted at most about once a second.
            int updateInterval = 1000;
            int count = localStartIndex;
            // Each worker takes every outerStep-th path id. For example, start 1 with step 4
            // visits 1, 5, 9 and so on.
            while (count < pathIds.Length)
            {
                Guid g = pathIds[count];

                List<string> folderNames = null;
                Dictionary<string, int> foundNameCount = new Dictionary<string, int>();
                MediaFileEntry[] lastFileDatas = { };
                if (StripFolderNames == true)
                    folderNames = Utilities.LinksBaseNames(fileIndex, FolderNameCount, g);
                if (StripSharedText == true)
                    lastFileDatas = fileIndex.EntriesByPathId.ValueOf(g).ToArray();

                int i = 0;
                foreach (MediaFileEntry fd in fileIndex.EntriesByPathId.ValueOf(g))
                {
                    Interlocked.Increment(ref progressCount);

                    // WaitOne(0) returns at once. Only a worker that passes the gate posts an
                    // update, and the finally block always sets the gate again.
                    if (gate.WaitOne(0))
                    {
                        try
                        {
                            if (DateTime.Compare(DateTime.Now, lastUpdate) > 0)
                            {
                                CheckState state = new CheckState();
                                state.owner = this;
                                state.progressValue = 0;
                                // The shared counter is read atomically, because other workers
                                // keep incrementing it.
                                Interlocked.Exchange(ref state.progressValue, progressCount);
                                this.Dispatcher.Invoke(new Action(state.UpdateElapsedProgress), new object[0]);
                                lastUpdate = DateTime.Now.AddMilliseconds(updateInterval);
                            }
                        }
                        finally
                        {
                            gate.Set();
                        }
                    }

                    if (StripFolderNames == true)
                    {
                        // Each base name is matched against the notes again and again while the
                        // score stays above 2. The resulting notes are then written back to the
                        // entry.
                        foreach (String s in folderNames)
                        {
                            LinkedString notes = new LinkedString(fd.Notes);
                            LinkedString other = new LinkedString(s);
                            int score;
                            do
                            {
                                score = ExtractLongestMatch(notes, other);
                            } while (score > 2);
                            fd.Notes = notes.ToString();
                        }
                    }
                    if (StripSharedText == true)
                    {
                        // The current entry is compared with every earlier entry in the group.
                        // Each shared string that scores 7 or more is recorded once, with a count
                        // of 0.
                        for (int s = 0; s < i; s++)
                        {
                            int score = 0;
                            int diff = 7;
                            string matchedText;
                            // lastFileDatas is a snapshot of the same collection being enumerated,
                            // so index i refers to fd.
                            LinkedString current = new LinkedString(lastFileDatas[i].Notes);
                            LinkedString earlier = new LinkedString(lastFileDatas[s].Notes);
                            do
                            {
                                score = ExtractLongestMatch(current, earlier, out matchedText);
                                if (score >= diff)
                                    if (foundNameCount.ContainsKey(matchedText) == false) foundNameCount[matchedText] = 0;
                            } while (score >= diff);
                        }
                    }


                    i++;
                }


                if (StripSharedText == true)
                {
                    // Each recorded string is counted once for every entry in the group whose
                    // notes contain it.
                    string[] foundNames = foundNameCount.Keys.ToArray();
                    foreach (MediaFileEntry fd in lastFileDatas)
                    {
                        foreach (string s in foundNames)
                        {
                            if (fd.Notes.Contains(s))
                                foundNameCount[s] = foundNameCount[s] + 1;
                        }
                    }

                    // Only strings found in at least 4 entries are removed. Longest first means a
                    // long shared run is removed before its shorter substrings.
                    int part = 4;
                    var qn = from kvp in foundNameCount
                             where kvp.Value >= part
                             orderby kvp.Key.Length descending
                             select new { Name = kvp.Key, Count = kvp.Value };
                    foreach (var found in qn)
                    {
                        foreach (MediaFileEntry fd in fileIndex.EntriesByPathId.ValueOf(g))
                        {
                            int j = fd.Notes.IndexOf(found.Name);
                            if (j > -1)
                            {
                                // Only the first occurrence is removed. The change is kept only if
                                // more than 2 characters remain, so a name is never wiped out.
                                string m = fd.Notes.Remove(j, found.Name.Length);
                                if (m.Length > 2)
                                    fd.Notes = m;
                            }
                        }
                    }
                }

                count += outerStep;
            }
            // Signals that this worker has finished its share.
            localStopEvent.Set();
        }

        private void NormalizeEntries()
        {
            int localStartIndex = startIndex;
            var localStopEvent = StopEvent;

            resumeEvent.Set();

            int updateInterval = 1000;

            int count = localStartIndex;
            while (count < entriesById.Count)
            {
                Interlocked.Increment(ref progressCount);
                if (gate.WaitOne(0))
                {
                    try
                    {
                        if (DateTime.Compare(DateTime.Now, lastUpdate) > 0)
                        {
                            NormalizeState state = new NormalizeState();
                            state.owner = this;
                            state.progressValue = 0;
                            Interlocked.Exchange(ref state.progressValue, progressCount);
                            this.Dispatcher.Invoke(new Action(state.UpdateSumElapsed), new object[0]);
                            lastUpdate = DateTime.Now.AddMilliseconds(updateInterval);
                        }
                    }
                    finally
                    {
                        gate.Set();
                    }
                }

                MediaFileEntry fData = entriesById[count];
                // Notes always restarts from the file name, so running this again does not build
                // on earlier cleaning.
                fData.Notes = Utilities.RemoveRedundantSpaces(fData.FileName);
                foreach (String s in excludeWords)
                {
                    // A word is removed only while the notes are at least 3 characters longer than
                    // it. For example, a 4-letter word needs notes of 7 or more. The check is made
                    // again after each earlier removal.
                    if (fData.Notes.Length >= (s.Length + 3))
                    {
                        fData.Notes = fData.Notes.Replace(s, "");
                    }
                }
                // Removals leave gaps, so runs of spaces are collapsed again.
                fData.Notes = Utilities.RemoveRedundantSpaces(fData.Notes);

                // Source is built from Tags, without the length guard, when any of the three
                // include options is on and Tags exists.
                if (IncludeTitle == true || IncludeAlbum == true || IncludeArtist == true)
                {
                    if (fData.Tags != null)
                    {
                        fData.Source = Utilities.RemoveRedundantSpaces(fData.Tags);
                        foreach (String s in excludeWords)
                        {
                            fData.Source = fData.Source.Replace(s, "");
                        }
                        fData.Source = Utilities.RemoveRedundantSpaces(fData.Source);
                    }
                }

                count += outerStep;
            }
            localStopEvent.Set();
        }
    }
}
