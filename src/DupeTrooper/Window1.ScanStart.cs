/*
 * Starts a duplicate search when the user clicks the start button, and records each collected file
 * as the search runs. findDupes_Click locks the UI into its running state and copies the control
 * values into fields. It also creates fresh result collections and builds the extension and
 * exclude-word lists from the list boxes and from two optional files. Only after all of that does
 * it start FindDuplicatePairs on a background thread. That thread then calls OnFileProcessed for
 * every file it collects, filling entriesById and entryIdsBySize.
 */
using DupeTrooper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;


namespace DupeTrooper {
    public sealed partial class Window1 : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector {

        private void findDupes_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.UngroupResults(null, null);
            this.startButton.IsEnabled = false;
            this.advancedTab.IsSelected = true;
            ClearDetails();
            this.cancelButton.Focus();
            this.advancedTab.IsEnabled = true;
            this.aboutTab.IsEnabled = false;
            this.MatchThreshold = System.Convert.ToInt32(this.matchSlider.Value);
            this.WordWidth = System.Convert.ToInt32(this.levelSlider.Value);
            this.scanSubfolders = ((bool)(this.recursiveCheckBox.IsChecked));
            this.ExtensionListFile = this.folderFilter.Text;
            this.ExcludeWordsFile = this.excludeWordsTextBox.Text;
            this.FileListFile = this.fileTextBox.Text;
            this.foundPairs = new System.Collections.Generic.List<Analysis.FileRecord>();
            this.pairsByEntryId = new MultiValueDictionary<long, Analysis.FileRecord>();
            this.knownPairs = new MultiValueDictionary<long, Analysis.FileRecord>();
            // The last run's entries are kept so that FindDuplicatePairs can carry marks over by
            // full path after ids are renumbered. This must happen before entriesById is replaced
            // on the next line.
            this.previousEntriesById = this.entriesById;
            this.entriesById = new System.Collections.Generic.Dictionary<long, Analysis.MediaFileEntry>();
            this.entryIdsBySize = new MultiValueDictionary<long, long>();
            this.ListedExtensions = new System.Collections.Generic.List<string>();
            this.extensions = new System.Collections.Generic.List<string>();
            this.progressBar.Value = 0;
            // The dirsListBox items go into both extensions and ListedExtensions, while lines read
            // from the file below go only into extensions.
            foreach (object fo in this.dirsListBox.Items) {
                this.extensions.Add(fo as string);
                this.ListedExtensions.Add(fo as string);
            }
            if ((System.IO.File.Exists(this.ExtensionListFile))) {
                using (System.IO.StreamReader SR = System.IO.File.OpenText(this.ExtensionListFile)) {
                    string S;
                    while ((S = SR.ReadLine()) != null) {
                        // Lines starting with "#" are skipped, and a leading "T~" is dropped
                        // before filtering. An empty result or an extension already in the list is
                        // not added.
                        if ((S.StartsWith("#") == false)) {
                            if (S.StartsWith("T~")) {
                                S = S.Substring(2);
                            }
                            S = Analysis.StringFilters.KeepSafeCharacters(S);
                            if (((S != "") && (this.extensions.Contains(S) == false))) {
                                this.extensions.Add(S);
                            }
                        }
                    }
                }
            }
            this.excludeWords = new System.Collections.Generic.List<string>();
            if ((System.IO.File.Exists(this.ExcludeWordsFile))) {
                using (System.IO.StreamReader SR = System.IO.File.OpenText(this.ExcludeWordsFile)) {
                    string S;
                    while ((S = SR.ReadLine()) != null) {
                        if ((S != "")) {
                            // Words are lowercased before the duplicate check, so "The" and "the"
                            // are stored once.
                            S = S.ToLower();
                            if ((this.excludeWords.Contains(S) == false)) {
                                this.excludeWords.Add(S);
                            }
                        }
                    }
                }
            }
            // The longest words come first. OrderByDescending is stable, so words of equal length
            // keep their order from the file.
            this.excludeWords = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderByDescending(this.excludeWords, word => word.Length));
            // The event must exist before the scan thread starts, because each pass waits on it
            // after starting every worker.
            this.resumeEvent = new System.Threading.AutoResetEvent(false);
            this.IncludeTitle = ((bool)(this.caseSensitiveCheckBox.IsChecked));
            this.IncludeAlbum = ((bool)(this.ignoreCase.IsChecked));
            this.IncludeArtist = ((bool)(this.includeSubfolders.IsChecked));
            this.StripFolderNames = ((bool)(this.hiddenCheckBox.IsChecked));
            this.StripSharedText = ((bool)(this.systemCheckBox.IsChecked));
            // SelectedIndex is zero-based, so the first item gives 1 and no selection (-1) gives
            // 0.
            this.FolderNameCount = (this.sortComboBox.SelectedIndex + 1);
            this.ListedFolders = new System.Collections.Generic.List<string>();
            foreach (object p in this.extensionsListBox.Items) {
                this.ListedFolders.Add(p as string);
            }
            // The search runs off the UI thread, which stays free to run the Dispatcher.Invoke
            // calls the search makes.
            System.Threading.Thread scanThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.FindDuplicatePairs));
            scanThread.IsBackground = true;
            scanThread.Start();
        }

        private void OnFileProcessed(Analysis.MediaFileEntry e) {
            this.entriesById[e.EntryId] = e;
            // A file of size 0 stays in entriesById but never joins a size group, so it is never
            // byte-compared.
            if ((e.FileSize > 0L)) {
                this.entryIdsBySize.Add(e.FileSize, e.EntryId);
            }
            // The label is refreshed only when the count reaches a multiple of 100, such as 100 or
            // 200. Storing an id that already exists does not raise the count.
            if (((this.entriesById.Count % 100) 
                        == 0)) {
                this.Dispatcher.Invoke(new System.Action(this.UpdateFileCountLabel), new object[0]);
            }
        }
    }
}
