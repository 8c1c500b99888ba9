/*
 * Restores a saved duplicate-search session into the window and refreshes the progress display
 * during a search. The loader first clears the window's collections. It then reads one text file
 * in strict sequence: index header, media entries, file records, a progress count, list files,
 * extensions, slider values, licensed-only options and folders. Each list ends at a marker line or
 * at end of stream, and any failure clears the collections again and shows an error. Recalculate
 * derives progress from the start index and averages recent time estimates for the remaining-time
 * label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Analysis;
using Licensing;

namespace DupeTrooper {
    public sealed partial class Window1 : Window, INotifyPropertyChanged {
        private sealed partial class RangeContext {
            /// <summary>
            /// Progress is the maximum minus the triangular number of unstarted entries. For
            /// example, with 10 entries, StartIndex 4 and Maximum 55, remaining is 6, 6*7/2 is 21,
            /// and PageIndex becomes 34.
            /// </summary>
            public void Recalculate() {
                Window1 owner = Source.owner;
                long remaining = owner.entriesById.Count - StartIndex;
                PageIndex = Convert.ToInt64(owner.progressBar.Maximum - Convert.ToSingle(remaining * (remaining + 1L)) / 2f);
                owner.progressBar.Value = PageIndex;
                owner.elapsedLabel2.Content = owner.FormatElapsed(DateTime.Now - owner.searchStartTime);

                // Estimates remaining seconds as the work left divided by the work done since
                // lastBarValue, scaled by Source.updateInterval over 1000.
                var lastSpan = new TimeSpan(0, 0, 0, Convert.ToInt32((owner.progressBar.Maximum - PageIndex) / (PageIndex - owner.lastBarValue) * (Source.updateInterval / 1000)));
                owner.timings.Add(lastSpan);
                // Only the 15 newest estimates are kept, so the average follows recent speed.
                if (owner.timings.Count > 15) {
                    owner.timings.RemoveAt(0);
                }

                TimeSpan total = new TimeSpan();
                foreach (TimeSpan span in owner.timings) {
                    total = total + span;
                }
                // Sums the window, subtracts the count squared over two, divides by the count and
                // truncates to whole seconds.
                owner.etaLabel.Content = owner.FormatElapsed(new TimeSpan(0, 0, Convert.ToInt32((total.TotalSeconds - Math.Pow(owner.timings.Count, 2d) / 2d) / owner.timings.Count)));
            }
        }

        private sealed class FileLoader {
            public Window1 Owner;
            public string FilePath;

            public void LoadData() {
                try {
                    Owner.aboutTab.IsSelected = false;
                    // Both group toggles go off first, so the earlier session's list is handed
                    // back before it is dropped; starting from empty collections keeps its
                    // entries out of the loaded one.
                    Owner.UngroupResults(null, null);
                    ResetCollections();

                    int progress;
                    using (var stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (var reader = new StreamReader(stream)) {
                        Owner.fileIndex = new PathContainer();
                        Owner.fileIndex.Load(reader);

                        string line;
                        // Each section loop stops at its marker line or at end of stream, so a
                        // truncated file ends the section instead of failing inside it.
                        while ((line = reader.ReadLine()) != EmbeddedStringTable.ReadString(3987) && line != null) {
                            var entry = new MediaFileEntry(line, Owner.fileIndex);
                            // Dictionary.Add throws on a repeated key, which reaches the catch
                            // below and discards the whole load.
                            Owner.entriesById.Add(entry.EntryId, entry);
                            Owner.entryIdsBySize.Add(entry.FileSize, entry.EntryId);
                        }

                        while ((line = reader.ReadLine()) != EmbeddedStringTable.ReadString(4016) && line != null) {
                            var record = new FileRecord(line);
                            Owner.Items.Add(record);
                            Owner.pairsByEntryId.Add(record.FirstId, record);
                            Owner.pairsByEntryId.Add(record.SecondId, record);
                        }

                        // These single-value lines must come in exactly this order; a non-numeric
                        // line makes Convert throw and aborts the load.
                        progress = Convert.ToInt32(reader.ReadLine());
                        // The loaded settings also go into the fields the saver writes, so a loaded
                        // session saves back what it held.
                        Owner.folderFilter.Text = Owner.ExtensionListFile = reader.ReadLine();
                        Owner.excludeWordsTextBox.Text = Owner.ExcludeWordsFile = reader.ReadLine();
                        Owner.fileTextBox.Text = Owner.FileListFile = reader.ReadLine();

                        Owner.dirsListBox.Items.Clear();
                        Owner.ListedExtensions = new List<string>();
                        while ((line = reader.ReadLine()) != EmbeddedStringTable.ReadString(4047) && line != null) {
                            Owner.dirsListBox.Items.Add(line);
                            Owner.ListedExtensions.Add(line);
                        }

                        Owner.matchSlider.Value = Owner.MatchThreshold = Convert.ToInt32(reader.ReadLine());
                        Owner.levelSlider.Value = Owner.WordWidth = Convert.ToInt32(reader.ReadLine());

                        Owner.IncludeTitle = Convert.ToBoolean(reader.ReadLine());
                        Owner.IncludeAlbum = Convert.ToBoolean(reader.ReadLine());
                        Owner.IncludeArtist = Convert.ToBoolean(reader.ReadLine());
                        Owner.StripFolderNames = Convert.ToBoolean(reader.ReadLine());
                        Owner.StripSharedText = Convert.ToBoolean(reader.ReadLine());
                        Owner.FolderNameCount = Convert.ToInt32(reader.ReadLine()) + 1;
                        var verification = Owner.myVerification;
                        var features = new string[] { EmbeddedStringTable.ReadString(4237) };
                        // The six option lines reach the option controls only when the license
                        // check passes for the listed feature; otherwise they are passed over.
                        if (verification.IsLicensed(features)) {
                            Owner.caseSensitiveCheckBox.IsChecked = Owner.IncludeTitle;
                            Owner.ignoreCase.IsChecked = Owner.IncludeAlbum;
                            Owner.includeSubfolders.IsChecked = Owner.IncludeArtist;
                            Owner.hiddenCheckBox.IsChecked = Owner.StripFolderNames;
                            Owner.systemCheckBox.IsChecked = Owner.StripSharedText;
                            Owner.sortComboBox.SelectedIndex = Owner.FolderNameCount - 1;
                        }

                        Owner.extensionsListBox.Items.Clear();
                        Owner.ListedFolders = new List<string>();
                        while ((line = reader.ReadLine()) != EmbeddedStringTable.ReadString(4098) && line != null) {
                            Owner.extensionsListBox.Items.Add(line);
                            Owner.ListedFolders.Add(line);
                        }
                    }

                    Owner.advancedTab.IsSelected = false;
                    // Progress is reported only after the stream is closed and every section has
                    // been read.
                    Owner.ReportProgress(progress);
                } catch {
                    // Drops any partly filled collections before the error is shown.
                    ResetCollections();
                    MessageBox.Show(EmbeddedStringTable.ReadString(7110), EmbeddedStringTable.ReadString(1173), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            private void ResetCollections() {
                Owner.foundPairs = new List<FileRecord>();
                Owner.pairsByEntryId = new MultiValueDictionary<long, FileRecord>();
                Owner.knownPairs = new MultiValueDictionary<long, FileRecord>();
                Owner.entriesById = new Dictionary<long, MediaFileEntry>();
                Owner.entryIdsBySize = new MultiValueDictionary<long, long>();
                Owner.Items = new List<FileRecord>();
            }
        }
    }
}
