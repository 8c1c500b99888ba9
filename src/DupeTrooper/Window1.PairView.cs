/*
 * Drives the duplicate-review window by showing one FileRecord at a time, chosen by selectedIndex
 * from Items. UpdateComparison looks up the two MediaFileEntry objects by the record's FirstId and
 * SecondId keys in entriesById, checks both files on disk, and fills the labels, colours and
 * button states. The button handlers act on the same selected record: they open a file, recycle a
 * file, or replace the first file with a shortcut. After acting, they call UpdateComparison again
 * or move to the next item. The path text boxes feed the footer label, and the ignore button
 * appends that label's text to a file.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Media;
using System.Diagnostics;
using System.ComponentModel;
using Microsoft.VisualBasic.FileIO;
using Analysis;

namespace DupeTrooper
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public sealed partial class Window1 : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Shows the current duplicate which we are flipping through
        /// </summary>
        private void UpdateComparison()
        {
            // When selectedIndex is past the end of Items, nothing is redrawn and the previous
            // display stays.
            if (selectedIndex < Items.Count())
            {
                FileRecord dupe = Items[selectedIndex];

                // SwapSides runs only when an anchor is set and its id equals the key on the side
                // whose toggle is checked.
                if (anchorFileId != null &&
                    (FirstToggle.IsChecked == true && anchorFileId == dupe.SecondId ||
                     LastToggle.IsChecked == true && anchorFileId == dupe.FirstId))
                {
                    dupe.SwapSides();
                }

                // Each toggle is enabled only when pairsByEntryId lists more than one record under
                // that file's key.
                FirstToggle.IsEnabled = pairsByEntryId.ValueOf(dupe.FirstId).Count() > 1;
                LastToggle.IsEnabled = pairsByEntryId.ValueOf(dupe.SecondId).Count() > 1;
                UpdateImages();
                autoScrollCheckBox.IsChecked = dupe.IsMarked;
                titleLabel.Content = dupe.Name;

                MediaFileEntry first = entriesById[dupe.FirstId];
                MediaFileEntry second = entriesById[dupe.SecondId];
                firstNameLabel.Content = first.FullKey();
                rightInfoLabel.Content = second.FullKey();
                firstPathBox.Text = first.FileName;
                logTextBox.Text = second.FileName;

                // The ratio is rounded to three decimals, so 0.98765 becomes 987.65, rounds to
                // 988, and shows as 0.988. IsIdentical is tested before IsTagMatch, so an identical
                // record always gets the first suffix.
                logLabel.Content = String.Concat(Math.Round(dupe.Ratio * 1000d) / 1000d, EmbeddedStringTable.ReadString(2383),
                                                 dupe.IsIdentical ? EmbeddedStringTable.ReadString(2442) :
                                                 dupe.IsTagMatch ? EmbeddedStringTable.ReadString(2413) : EmbeddedStringTable.ReadString(2388));

                // These existence flags decide the button states, the red or black path text, and
                // whether either compare button can be used.
                bool flag1 = File.Exists(first.FullKey());
                bool flag2 = File.Exists(second.FullKey());
                SetButtonsEnabled(flag1, flag2);

                firstPathBox.Foreground = flag1 ? Brushes.Black : Brushes.Red;
                logTextBox.Foreground = flag2 ? Brushes.Black : Brushes.Red;
                compareButton.IsEnabled = flag1 && flag2;
                compareLinkedButton.IsEnabled = compareButton.IsEnabled;

                // If FileInfo fails, for example because the file is gone, these defaults stay:
                // size 0 and DateTime.MinValue.
                long size1 = 0;
                long size2 = 0;
                DateTime d1 = DateTime.MinValue;
                DateTime d2 = DateTime.MinValue;

                try
                {
                    FileInfo fi1 = new FileInfo(first.FullKey());
                    size1 = fi1.Length;
                    d1 = fi1.LastWriteTime;
                }
                catch { }
                try
                {
                    FileInfo fi2 = new FileInfo(second.FullKey());
                    size2 = fi2.Length;
                    d2 = fi2.LastWriteTime;
                } catch {}

                firstInfoLabel.Content = String.Concat(EmbeddedStringTable.ReadString(2467), size1);
                rightFileLabel.Content = String.Concat(EmbeddedStringTable.ReadString(2467), size2);

                // Highlight the sizes when they differ by more than five percent
                double difference = Math.Abs((double)size1 - (double)size2) / Math.Max((double)size1, (double)size2) * 100.0;
                // With sizes 100 and 94, the difference is 6 / 100 * 100 = 6, so both labels turn
                // black. With both sizes 0 the result is 0/0, which is NaN, and NaN > 5.0 is
                // false, so the labels stay gray.
                firstInfoLabel.Foreground = difference > 5.0 ? Brushes.Black : Brushes.Gray;
                rightFileLabel.Foreground = firstInfoLabel.Foreground;

                // And mark which file is smaller and which one is older
                if (size1 > 0 && size2 > 0)
                {
                    // Equal sizes add no marker to either label.
                    if (size1 < size2)
                        firstInfoLabel.Content = String.Concat(firstInfoLabel.Content, EmbeddedStringTable.ReadString(2490));
                    else if (size1 > size2)
                        rightFileLabel.Content = String.Concat(rightFileLabel.Content, EmbeddedStringTable.ReadString(2490));

                    // Dates are compared only inside the positive-size guard, so a MinValue
                    // default from a failed FileInfo never marks a file as older.
                    if (d1 < d2)
                        firstInfoLabel.Content = String.Concat(firstInfoLabel.Content, EmbeddedStringTable.ReadString(2509));
                    else if (d2 < d1)
                        rightFileLabel.Content = String.Concat(rightFileLabel.Content, EmbeddedStringTable.ReadString(2509));
                }

                if (dupe.IsTagMatch)
                {
                    encodingComboBox.Visibility = System.Windows.Visibility.Visible;
                    actionModeBox.Visibility = System.Windows.Visibility.Visible;
                    // The handler is called directly with null event args, so it must not depend
                    // on its arguments. This refreshes whatever depends on the mode box each time
                    // a tag-matched record is shown.
                    FullOrMP3_SelectionChanged(this, null);
                }
                else
                {
                    encodingComboBox.Visibility = System.Windows.Visibility.Hidden;
                    actionModeBox.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Turns both grouping toggles off before a scan, a load or a reset replaces the results,
        /// so Items is the whole list again. Items and entriesById stay, since a scan carries
        /// marks over.
        /// </summary>
        private void UngroupResults(object sender, RoutedEventArgs e)
        {
            FirstToggle.IsChecked = false;
            LastToggle.IsChecked = false;
        }

        /// <summary>
        /// Clears the pair's labels and name boxes.
        /// </summary>
        private void ClearDetails()
        {
            titleLabel.Content = subtitleLabel.Content = matchCountLabel.Content = logLabel.Content = "";
            firstNameLabel.Content = rightInfoLabel.Content = firstInfoLabel.Content = rightFileLabel.Content = "";
            firstPathBox.Text = logTextBox.Text = "";
        }

        /// <summary>
        /// Shows how many listed pairs name a file that no longer exists, or nothing when none do.
        /// </summary>
        private void ReportMissingFiles(object sender, RoutedEventArgs e)
        {
            int missing = Items.Count(pair => !File.Exists(entriesById[pair.FirstId].FullKey()) || !File.Exists(entriesById[pair.SecondId].FullKey()));
            subtitleLabel.Content = missing == 0 ? "" : string.Format("{0} of {1} pairs name a file that no longer exists", missing, Items.Count);
        }

        //Launches the first file in the system's default media player
        private void launch1Button_Click(object sender, RoutedEventArgs e)
        {
            CheckLicense();
            // Process.Start on a file path opens it with the shell's associated program.
            Process.Start(entriesById[Items[selectedIndex].FirstId].FullKey());
        }

        //Launches the second file in the system's default media player
        private void launch2Button_Click(object sender, RoutedEventArgs e)
        {
            CheckLicense();
            Process.Start(entriesById[Items[selectedIndex].SecondId].FullKey());
        }

        #region Delete Buttons

        //Sends the first file to the recycle bin and moves on
        private void delete1Button_Click(object sender, RoutedEventArgs e)
        {
            CheckLicense();
            FileRecord dupe = Items[selectedIndex];

            // If DeleteFile throws, the lines below do not run, and the record keeps its Name and
            // display.
            FileSystem.DeleteFile(entriesById[dupe.FirstId].FullKey(), UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);

            // The record's Name is replaced with a marker string from the table, so the pair shows
            // as handled.
            dupe.Name = EmbeddedStringTable.ReadString(2524);

            // In compact mode the view advances. Otherwise it redraws, and the missing file then
            // shows in red with its buttons updated by SetButtonsEnabled.
            if (compactCheckBox.IsChecked == true)
                resultsDownButton_MouseDown(null, null);
            else
                UpdateComparison();
        }

        private void delete2Button_Click(object sender, RoutedEventArgs e)
        {
            CheckLicense();
            FileRecord dupe = Items[selectedIndex];

            FileSystem.DeleteFile(entriesById[dupe.SecondId].FullKey(), UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);

            dupe.Name = EmbeddedStringTable.ReadString(2557);

            if (compactCheckBox.IsChecked == true)
                resultsDownButton_MouseDown(null, null);
            else
                UpdateComparison();
                    
        }
        #endregion
        #region Filebox functions

        private void firstFileBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            footerLabel.Content = firstPathBox.SelectedText;
            // footerLabel holds the text that ignoreButton_Click writes, so the button is enabled
            // only when something is selected.
            ignoreButton.IsEnabled = firstPathBox.SelectedText != "";
        }

        //Same as firstFileBox_SelectionChanged but for the second item
        private void secondFileBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            footerLabel.Content = logTextBox.SelectedText;
            ignoreButton.IsEnabled = logTextBox.SelectedText != "";
        }
        #endregion

        //Appends the selected text to the ignore file
        private void ignoreButton_Click(object sender, RoutedEventArgs e)
        {
            CheckLicense();

            string tempPath = Path.GetTempPath();

            // An empty path falls back to a file in the temp folder. The fallback is written back
            // into the box, so later appends go to the same file.
            if (excludeWordsTextBox.Text == "")
            {
                excludeWordsTextBox.Text = Path.Combine(tempPath, EmbeddedStringTable.ReadString(1726));
            }

            //Commit the change right now - the possibility of losing an ignore because the app crashed is too high 
            try
            {
                // Append mode creates the file if it is absent. The using block closes and flushes
                // it after each line.
                using (StreamWriter sv = new StreamWriter(excludeWordsTextBox.Text, true))
                {
                    sv.WriteLine(String.Concat(EmbeddedStringTable.ReadString(2596), footerLabel.Content));
                }

                // Disabling the button after a successful write stops the same selection from
                // being appended twice until the selection changes.
                ignoreButton.IsEnabled = false;
            } 
            catch (Exception ex)
            {
                MessageBox.Show(String.Concat(Environment.GetFolderPath(Environment.SpecialFolder.MyComputer), EmbeddedStringTable.ReadString(2596), ex), EmbeddedStringTable.ReadString(1173), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        //Replaces the first file with a shortcut to the second one
        private void shortcut1Button_Click(object sender, RoutedEventArgs e)
        {
            CheckLicense();
            FileRecord dupe = Items[selectedIndex];

            MediaFileEntry song1 = entriesById[dupe.FirstId];
            MediaFileEntry song2 = entriesById[dupe.SecondId];

            // The shortcut is built only when both files exist. Otherwise the click does nothing.
            if (File.Exists(song2.FullKey()))
            {
                if (File.Exists(song1.FullKey()))
                {
                    // The delete handler may move on to the next pair in compact mode. song1, song2
                    // and dupe were captured before that, so the shortcut still uses this pair.
                    delete1Button_Click(null, null);
                    // WshShell is created late-bound through COM from a CLSID stored in the string
                    // table.
                    IWshRuntimeLibrary.WshShell shell = (IWshRuntimeLibrary.WshShell)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(EmbeddedStringTable.ReadString(2601))));
                    IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(song1.FullKey() + EmbeddedStringTable.ReadString(2674));
                    shortcut.TargetPath = song2.FullKey();
                    // Save writes the shortcut file to disk. Until then it exists only in memory.
                    shortcut.Save();

                    // This Name overrides the marker set by the delete handler, so the record
                    // shows the shortcut outcome.
                    dupe.Name = EmbeddedStringTable.ReadString(2683);
                }
            }
        }

    }
}
