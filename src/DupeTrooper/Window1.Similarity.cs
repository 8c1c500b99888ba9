/*
 * Finds likely duplicate files by scoring every pair of collected entries on how much of their
 * text is covered by long shared runs, and also lets the user manage the folders, extensions and
 * auxiliary files that feed the search. CollectFiles walks folders and turns each matching file
 * into an entry with a running id, and FindSimilarPairs then scores each entry against every later
 * one through ComputeSimilarity. ComputeSimilarity turns both strings into linked character lists
 * and repeatedly has FindLongestMatch locate the longest shared run, which RelinkNodes then cuts
 * out of both lists. Pairs above the threshold go into shared collections under a lock, while
 * progress is pushed to the UI thread at most about once per interval.
 */
namespace DupeTrooper {

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using Analysis;

    public sealed partial class Window1 : Window, INotifyPropertyChanged {
        #region Comparison

        /// <summary>
        /// Compares every entry with the ones after it and records the pairs
        /// whose similarity is above the threshold.
        /// </summary>
        private void FindSimilarPairs() {
            // The scope object carries this window and the update interval in milliseconds into
            // the progress object built below.
            PageRangeScope scope = new PageRangeScope();
            scope.owner = this;
            int first = startIndex;
            // The stop event is captured once so the same instance is set when the loop ends, even
            // if the property would later return another one.
            ManualResetEvent stopEvent = StopEvent;
            resumeEvent.Set();
            scope.updateInterval = 1000;
            // Outer indices start at startIndex and advance by outerStep, while the inner loop
            // always runs to the end, so each visited entry is compared with every later entry
            // exactly once.
            int outer = first;
            while (outer < entriesById.Count) {
                // The counter is shared and bumped with Interlocked, and matches are added under a
                // lock below, so the shared state holds up if several calls run at once with
                // different start indexes.
                Interlocked.Increment(ref progressCount);
                // WaitOne(0) polls without blocking, so a pass that cannot take the gate skips the
                // progress update instead of stalling the comparison, and finally sets the gate
                // again for a later pass.
                if (gate.WaitOne(0)) {
                    try {
                        // lastUpdate is moved updateInterval milliseconds ahead after each update, so
                        // with 1000 the UI is refreshed at most about once a second.
                        if (DateTime.Now > lastUpdate) {
                            RangeContext range = new RangeContext();
                            range.Source = scope;
                            range.StartIndex = 0L;
                            Interlocked.Exchange(ref range.StartIndex, progressCount);
                            range.PageIndex = 0L;
                            // Dispatcher.Invoke runs Recalculate on the UI thread and waits for
                            // it, so PageIndex is read only after it has run.
                            Dispatcher.Invoke(new Action(range.Recalculate), new object[0]);
                            lastBarValue = range.PageIndex;
                            lastUpdate = DateTime.Now.AddMilliseconds(scope.updateInterval);
                        }
                    } finally {
                        gate.Set();
                    }
                }
                int inner = outer + 1;
                while (inner < entriesById.Count) {
                    MediaFileEntry left = entriesById[outer];
                    MediaFileEntry right = entriesById[inner];
                    int ratio = ComputeSimilarity(left.Notes, right.Notes);
                    bool usedSource = false;
                    // The Source strings take part only when at least one of the three include
                    // flags is on; each available combination is scored and the highest ratio
                    // wins.
                    if (IncludeTitle || IncludeAlbum || IncludeArtist) {
                        if (left.Source != null) {
                            int leftSourceRatio = ComputeSimilarity(left.Source, right.Notes);
                            if (leftSourceRatio > ratio) {
                                ratio = leftSourceRatio;
                                // usedSource records that a Source comparison beat the Notes-only
                                // score; it is stored with the pair below.
                                usedSource = true;
                            }
                        }
                        if (right.Source != null) {
                            int rightSourceRatio = ComputeSimilarity(left.Notes, right.Source);
                            if (rightSourceRatio > ratio) {
                                ratio = rightSourceRatio;
                                usedSource = true;
                            }
                        }
                        if (left.Source != null && right.Source != null) {
                            int bothSourcesRatio = ComputeSimilarity(left.Source, right.Source);
                            if (bothSourcesRatio > ratio) {
                                ratio = bothSourcesRatio;
                                usedSource = true;
                            }
                        }
                    }
                    // The threshold is strict: with MatchThreshold at 80, a ratio of exactly 80 is
                    // not recorded.
                    if (ratio > MatchThreshold) {
                        lock (foundPairs) {
                            bool known = false;
                            // A pair is skipped when knownPairs already lists a record for the
                            // left id whose SecondId holds the right id.
                            if (knownPairs.ContainsKey(left.EntryId)) {
                                foreach (FileRecord record in knownPairs.ValueOf(left.EntryId)) {
                                    if (record.SecondId == right.EntryId) {
                                        known = true;
                                        break;
                                    }
                                }
                            }
                            if (!known) {
                                // FirstId holds the left entry id and SecondId the right entry id.
                                FileRecord pair = new FileRecord();
                                pair.FirstId = left.EntryId;
                                pair.SecondId = right.EntryId;
                                pair.Ratio = ratio;
                                pair.IsTagMatch = usedSource;
                                foundPairs.Add(pair);
                                // The new pair is indexed under both entry ids, so it can be
                                // reached from either file.
                                pairsByEntryId.Add(left.EntryId, pair);
                                pairsByEntryId.Add(right.EntryId, pair);
                            }
                        }
                    }
                    inner++;
                }
                outer += outerStep;
            }
            // Set only after all assigned outer indices are done, so anything waiting on this
            // event sees a finished pass.
            stopEvent.Set();
        }

        /// <summary>
        /// Returns a similarity percentage of two strings, built from the
        /// longest common runs that are longer than the minimum word width.
        /// </summary>
        private int ComputeSimilarity(string first, string second) {
            // Both strings become linked lists so that matched runs can be cut out by relinking
            // nodes rather than copying text.
            LinkedString firstLinked = new LinkedString(first);
            LinkedString secondLinked = new LinkedString(second);
            List<int> matchLengths = new List<int>();
            int length = 0;
            float total = 0f;
            // Runs are pulled out longest first until the longest remaining run is no longer than
            // WordWidth; that last short run is also cut, but it is not counted.
            do {
                length = ExtractLongestMatch(firstLinked, secondLinked);
                if (length > WordWidth) {
                    matchLengths.Add(length);
                    total += length;
                }
            } while (length > WordWidth);
            // When no run beats WordWidth the score is 0, which also keeps the division below from
            // seeing a zero total.
            if (total == 0f) {
                return 0;
            }
            // Example with WordWidth 1, "abcdef" and "abcxef": runs "abc" (3) and "ef" (2) give
            // total 5, coverage 5*2/12 ≈ 0.833, fragmentation 1 - 1/5 = 0.8, and a score of about
            // 66.7, which rounds to 67.
            float coverage = total * 2f / (first.Length + second.Length);
            // Fragmentation is 1 for a single run and drops as the same covered length is split
            // into more runs.
            float fragmentation = 1f - (matchLengths.Count - 1) / total;
            return Convert.ToInt32(coverage * fragmentation * 100f);
        }

        /// <summary>
        /// Cuts the longest shared run out of both strings and returns its length, or 0 when none
        /// is left, leaving the lists unchanged.
        /// </summary>
        private int ExtractLongestMatch(LinkedString first, LinkedString second) {
            LinkedString.LinkedStringNode firstBefore = null;
            LinkedString.LinkedStringNode secondBefore = null;
            LinkedString.LinkedStringNode firstAfter = null;
            LinkedString.LinkedStringNode secondAfter = null;
            int length = FindLongestMatch(first, second, ref firstBefore, ref secondBefore, ref firstAfter, ref secondAfter);
            if (length > 0) {
                RelinkNodes(first, second, firstBefore, secondBefore, firstAfter, secondAfter);
            }
            return length;
        }

        /// <summary>
        /// Same as the two-argument overload, but also returns the matched text, read from the
        /// first string before the nodes are relinked, or an empty string when nothing matched.
        /// </summary>
        private int ExtractLongestMatch(LinkedString first, LinkedString second, out string matchedText) {
            LinkedString.LinkedStringNode firstBefore = null;
            LinkedString.LinkedStringNode secondBefore = null;
            LinkedString.LinkedStringNode firstAfter = null;
            LinkedString.LinkedStringNode secondAfter = null;
            int length = FindLongestMatch(first, second, ref firstBefore, ref secondBefore, ref firstAfter, ref secondAfter);
            if (length == 0) {
                matchedText = "";
            } else {
                matchedText = first.Substring(firstBefore == null ? null : firstBefore.nextNode, length);
                RelinkNodes(first, second, firstBefore, secondBefore, firstAfter, secondAfter);
            }
            return length;
        }

        /// <summary>
        /// Cuts the matched run out of both strings.
        /// </summary>
        private void RelinkNodes(LinkedString first, LinkedString second, LinkedString.LinkedStringNode firstBefore, LinkedString.LinkedStringNode secondBefore, LinkedString.LinkedStringNode firstAfter, LinkedString.LinkedStringNode secondAfter) {
            // A null predecessor means the run started at the head, so the head itself moves past
            // the run.
            if (firstBefore == null) {
                first.head = firstAfter;
            } else {
                firstBefore.nextNode = firstAfter;
            }
            if (secondBefore == null) {
                second.head = secondAfter;
                return;
            }
            secondBefore.nextNode = secondAfter;
        }

        /// <summary>
        /// Finds the longest run shared by both strings that has not been cut yet,
        /// returning its length and the nodes around it.
        /// </summary>
        private int FindLongestMatch(LinkedString first, LinkedString second, ref LinkedString.LinkedStringNode firstBefore, ref LinkedString.LinkedStringNode secondBefore, ref LinkedString.LinkedStringNode firstAfter, ref LinkedString.LinkedStringNode secondAfter) {
            // previousFirst and previousSecond trail the current nodes in the current linked
            // order, giving the node just before a run, or null when the run begins at the head.
            LinkedString.LinkedStringNode previousFirst = null;
            int best = 0;
            int length = 0;
            for (LinkedString.LinkedStringNode firstNode = first.head; firstNode != null; firstNode = firstNode.nextNode) {
                LinkedString.LinkedStringNode previousSecond = null;
                for (LinkedString.LinkedStringNode secondNode = second.head; secondNode != null; secondNode = secondNode.nextNode) {
                    // Every node pair with equal letters is extended forward as far as both lists
                    // keep matching, which costs roughly the product of the two lengths times the
                    // run length.
                    if (firstNode.letter == secondNode.letter) {
                        LinkedString.LinkedStringNode firstEnd = firstNode;
                        LinkedString.LinkedStringNode secondEnd = secondNode;
                        length = 1;
                        // A node whose current next link differs from its original one sits at an
                        // earlier cut, so a run stops there and never joins text from both sides
                        // of a removed run.
                        while (firstEnd.nextNode != null && secondEnd.nextNode != null
                            && firstEnd.nextNode == firstEnd.nextNodeOriginal
                            && secondEnd.nextNode == secondEnd.nextNodeOriginal
                            && firstEnd.nextNode.letter == secondEnd.nextNode.letter) {
                            length++;
                            firstEnd = firstEnd.nextNode;
                            secondEnd = secondEnd.nextNode;
                        }
                        // The strict comparison keeps the first run found among runs of equal
                        // length, scanning the first string in order and then the second.
                        if (length > best) {
                            firstBefore = previousFirst;
                            secondBefore = previousSecond;
                            // The nodes after the run are kept so RelinkNodes can join each
                            // predecessor straight to them.
                            firstAfter = firstEnd.nextNode;
                            secondAfter = secondEnd.nextNode;
                            best = length;
                        }
                    }
                    previousSecond = secondNode;
                }
                previousFirst = firstNode;
            }
            return best;
        }

        #endregion

        #region Files and folders

        private void CollectFiles(string folder, PathContainer container, ref long nextId) {
            try {
                // With no extensions listed every file in the folder is taken; otherwise one
                // search runs per extension, with the pattern built from a table prefix plus the
                // extension.
                if (extensions.Count == 0) {
                    foreach (string file in Directory.GetFiles(folder)) {
                        // nextId is passed by reference through the recursion, so ids stay unique
                        // and consecutive across all folders under one container.
                        OnFileProcessed(new MediaFileEntry(nextId++, container, file, IncludeTitle, IncludeAlbum, IncludeArtist));
                    }
                } else {
                    foreach (string extension in extensions) {
                        foreach (string file in Directory.GetFiles(folder, EmbeddedStringTable.ReadString(1323) + extension)) {
                            OnFileProcessed(new MediaFileEntry(nextId++, container, file, IncludeTitle, IncludeAlbum, IncludeArtist));
                        }
                    }
                }
                // The scanSubfolders field decides whether subfolders are searched recursively.
                if (scanSubfolders) {
                    foreach (string subFolder in Directory.GetDirectories(folder)) {
                        CollectFiles(subFolder, container, ref nextId);
                    }
                }
            } catch (Exception ex) {
                MessageBox.Show(EmbeddedStringTable.ReadString(1328) + ex.Message, EmbeddedStringTable.ReadString(1173), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void AddButtonClick(object sender, RoutedEventArgs e) {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = EmbeddedStringTable.ReadString(1403);
            dialog.RootFolder = Environment.SpecialFolder.MyComputer;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                AddFolder(dialog.SelectedPath);
            }
        }

        private void AddFolder(string folder) {
            // A folder already in the list is not added again; the user gets a message instead.
            if (!extensionsListBox.Items.Contains(folder)) {
                extensionsListBox.Items.Add(folder);
                return;
            }
            MessageBox.Show(EmbeddedStringTable.ReadString(1478));
        }

        private void remove_Click(object sender, RoutedEventArgs e) {
            // Removing an item also deselects it, so removing SelectedItem repeatedly empties the
            // whole selection one item at a time.
            while (extensionsListBox.SelectedItems.Count > 0) {
                extensionsListBox.Items.Remove(extensionsListBox.SelectedItem);
            }
        }

        private void AddExtension_Click(object sender, RoutedEventArgs e) {
            // The typed text is filtered first; an empty result or an extension already listed is
            // ignored, and the box is cleared either way.
            string extension = StringFilters.KeepSafeCharacters(extensionTextBox.Text);
            if (extension != "") {
                if (!dirsListBox.Items.Contains(extension)) {
                    dirsListBox.Items.Add(extension);
                }
            }
            extensionTextBox.Text = "";
        }

        private void RemoveExtension_Click(object sender, RoutedEventArgs e) {
            while (dirsListBox.SelectedItems.Count > 0) {
                dirsListBox.Items.Remove(dirsListBox.SelectedItem);
            }
        }

        private void addFile_Click(object sender, RoutedEventArgs e) {
            string folder = Directory.GetCurrentDirectory();
            // Opening the writer in append mode and writing nothing creates the file when it is
            // missing without touching existing content.
            if (!File.Exists(folder + EmbeddedStringTable.ReadString(1525))) {
                using (StreamWriter writer = new StreamWriter(folder + EmbeddedStringTable.ReadString(1525), true)) {
                    writer.Write("");
                }
            }
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.RestoreDirectory = true;
            dialog.Filter = EmbeddedStringTable.ReadString(1568);
            dialog.InitialDirectory = folder;
            dialog.DefaultExt = EmbeddedStringTable.ReadString(1575);
            // Cancelling the dialog leaves the current path in the text box unchanged.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                fileTextBox.Text = dialog.FileName;
            }
        }

        #endregion

        #region Sliders

        private void matchSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            // ValueChanged can fire while the XAML is still being loaded, before the label exists,
            // hence the null check; Convert.ToInt32 rounds the slider value to the nearest whole
            // number.
            if (elapsedLabel != null) {
                elapsedLabel.Content = string.Format(EmbeddedStringTable.ReadString(1638), Convert.ToInt32(matchSlider.Value));
            }
        }

        private void wordWidthSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            // Guarded like the other slider handler; the text shown is the rounded value of
            // levelSlider.
            if (resultsCountLabel != null) {
                resultsCountLabel.Content = string.Format(EmbeddedStringTable.ReadString(1681), Convert.ToInt32(levelSlider.Value));
            }
        }

        #endregion

        private void excludeWordsButton_Click(object sender, RoutedEventArgs e) {
            string folder = Directory.GetCurrentDirectory();
            // As in addFile_Click, the file is created empty if it is missing so the dialog can
            // start in the current directory next to it, and a chosen file's path goes into the
            // exclude-words box.
            if (!File.Exists(folder + EmbeddedStringTable.ReadString(1726))) {
                using (StreamWriter writer = new StreamWriter(folder + EmbeddedStringTable.ReadString(1726), true)) {
                    writer.Write("");
                }
            }
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.RestoreDirectory = true;
            dialog.InitialDirectory = folder;
            dialog.Filter = EmbeddedStringTable.ReadString(1568);
            dialog.DefaultExt = EmbeddedStringTable.ReadString(1781);
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                excludeWordsTextBox.Text = dialog.FileName;
            }
        }
    }
}
