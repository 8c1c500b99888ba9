using DupeTrooper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;


namespace DupeTrooper {
    public sealed partial class Window1 : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector {

        private void findDupes_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.ClearResults(null, null);
            this.startButton.IsEnabled = false;
            this.advancedTab.IsSelected = true;
            ClearDetails();
            this.cancelButton.Focus();
            this.advancedTab.IsEnabled = true;
            this.aboutTab.IsEnabled = false;
            this.ViewTop = System.Convert.ToInt32(this.matchSlider.Value);
            this.ViewLeft = System.Convert.ToInt32(this.levelSlider.Value);
            this.includeHidden = ((bool)(this.recursiveCheckBox.IsChecked));
            this.SourceFolder = this.folderFilter.Text;
            this.TargetFolder = this.excludeWordsTextBox.Text;
            this.FileFilter = this.fileTextBox.Text;
            this.fileEntries = new System.Collections.Generic.List<Analysis.FileRecord>();
            this.filesBySize = new MultiValueDictionary<long, Analysis.FileRecord>();
            this.knownPairs = new MultiValueDictionary<long, Analysis.FileRecord>();
            this.foldersByParent = this.entriesById;
            this.entriesById = new System.Collections.Generic.Dictionary<long, Analysis.MediaFileEntry>();
            this.childIdsByParent = new MultiValueDictionary<long, long>();
            this.IncludeTerms = new System.Collections.Generic.List<string>();
            this.dirsList = new System.Collections.Generic.List<string>();
            this.progressBar.Value = 0;
            foreach (object fo in this.dirsListBox.Items) {
                this.dirsList.Add(fo as string);
                this.IncludeTerms.Add(fo as string);
            }
            if ((System.IO.File.Exists(this.SourceFolder))) {
                using (System.IO.StreamReader SR = System.IO.File.OpenText(this.SourceFolder)) {
                    string S;
                    while ((S = SR.ReadLine()) != null) {
                        if ((S.StartsWith("#") == false)) {
                            if (S.StartsWith("T~")) {
                                S = S.Substring(2);
                            }
                            S = Analysis.StringFilters.KeepSafeCharacters(S);
                            if (((S != "") && (this.dirsList.Contains(S) == false))) {
                                this.dirsList.Add(S);
                            }
                        }
                    }
                }
            }
            this.excludeList = new System.Collections.Generic.List<string>();
            if ((System.IO.File.Exists(this.TargetFolder))) {
                using (System.IO.StreamReader SR = System.IO.File.OpenText(this.TargetFolder)) {
                    string S;
                    while ((S = SR.ReadLine()) != null) {
                        if ((S != "")) {
                            S = S.ToLower();
                            if ((this.excludeList.Contains(S) == false)) {
                                this.excludeList.Add(S);
                            }
                        }
                    }
                }
            }
            this.excludeList = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderByDescending(this.excludeList, word => word.Length));
            this.resumeEvent = new System.Threading.AutoResetEvent(false);
            this.IncludeHidden = ((bool)(this.caseSensitiveCheckBox.IsChecked));
            this.IncludeSystem = ((bool)(this.ignoreCase.IsChecked));
            this.IncludeArchives = ((bool)(this.includeSubfolders.IsChecked));
            this.MatchCase = ((bool)(this.hiddenCheckBox.IsChecked));
            this.WholeWord = ((bool)(this.systemCheckBox.IsChecked));
            this.MatchLimit = (this.sortComboBox.SelectedIndex + 1);
            this.ExcludeTerms = new System.Collections.Generic.List<string>();
            foreach (object p in this.extensionsListBox.Items) {
                this.ExcludeTerms.Add(p as string);
            }
            System.Threading.Thread scanThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.FindDuplicatePairs));
            scanThread.IsBackground = true;
            scanThread.Start();
        }

        private void OnFileProcessed(Analysis.MediaFileEntry e) {
            this.entriesById[e.EntryId] = e;
            if ((e.FileSize > 0L)) {
                this.childIdsByParent.Add(e.FileSize, e.EntryId);
            }
            if (((this.entriesById.Count % 100) 
                        == 0)) {
                this.Dispatcher.Invoke(new System.Action(this.UpdateFileCountLabel), new object[0]);
            }
        }
    }
}
