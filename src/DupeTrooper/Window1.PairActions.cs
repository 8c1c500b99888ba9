/*
 * Handles the per-pair actions on the selected FileRecord, saves the session and keeps the
 * matching controls in step. The pair's two MediaFileEntry objects are looked up in entriesById by
 * the record's FirstId and SecondId values. An action either moves one file over the other, sending
 * the replaced one to the recycle bin, or adds a shortcut. The action then writes a marker into
 * the record's Name. When compactCheckBox is checked, an action ends by moving to the next pair
 * through resultsDownButton_MouseDown; otherwise it only refreshes the comparison.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Windows.Threading;
using System.ComponentModel;
using Analysis;
using ClientLicensing;
using Microsoft.VisualBasic.FileIO;

namespace DupeTrooper
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public sealed partial class Window1 : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Enables each control from the two flags; deleteLeftButton, clearLogButton, browseButton2
        /// and actionCombo need both flags, while includeButton, archiveOptionButton and
        /// clearButton depend only on canEdit.
        /// </summary>
        private void SetButtonsEnabled(bool hasResults, bool canEdit)
        {
            importButton.IsEnabled = hasResults;
            deleteLeftButton.IsEnabled = hasResults ? canEdit : false;
            copyButton.IsEnabled = hasResults;
            deleteButton.IsEnabled = hasResults;
            includeButton.IsEnabled = canEdit;
            clearLogButton.IsEnabled = hasResults && canEdit;
            archiveOptionButton.IsEnabled = canEdit;
            clearButton.IsEnabled = canEdit;
            browseButton2.IsEnabled = hasResults && canEdit;
            actionCombo.IsEnabled = hasResults && canEdit;
        }

        void button4_Click(object sender, RoutedEventArgs e)
        {
            CheckLicense();
            FileRecord ss = Items[selectedIndex];

            // The record's FirstId and SecondId values are the keys of its two entries, so a record
            // whose keys are missing from entriesById throws KeyNotFoundException here.
            MediaFileEntry first = entriesById[ss.FirstId];
            MediaFileEntry second = entriesById[ss.SecondId];

            // The first entry's file is moved onto the second entry's path, and the file that was
            // at that path goes to the recycle bin.
            ReplaceFileWithBackup(first.FullKey(), second.FullKey());

            // Name is overwritten with the outcome marker, so the record's previous Name is lost.
            ss.Name = "Left";

            if (compactCheckBox.IsChecked == true)
            {
                resultsDownButton_MouseDown(null, null);
                return;
            }

            UpdateComparison();
        }

        void button5_Click(object sender, RoutedEventArgs e)
        {
            CheckLicense();
            FileRecord ss = Items[selectedIndex];

            MediaFileEntry first = entriesById[ss.FirstId];
            MediaFileEntry second = entriesById[ss.SecondId];

            // Same as button4_Click with the roles swapped: the second entry's file replaces the
            // first entry's path.
            ReplaceFileWithBackup(second.FullKey(), first.FullKey());

            ss.Name = "Right";

            if (compactCheckBox.IsChecked == true)
            {
                resultsDownButton_MouseDown(null, null);
                return;
            }

            UpdateComparison();
        }

        void ReplaceFileWithBackup(string source, string target)
        {
            // The recycle must come before the move, because File.Move throws IOException when the
            // destination already exists.
            FileSystem.DeleteFile(target, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
            System.IO.File.Move(source, target);
        }

        private void shortcut2Button_Click(object sender, RoutedEventArgs e)
        {
            CheckLicense();
            FileRecord ss = Items[selectedIndex];

            MediaFileEntry first = entriesById[ss.FirstId];
            MediaFileEntry second = entriesById[ss.SecondId];

            // If either file is already gone, nothing happens, including the marker update.
            if (System.IO.File.Exists(first.FullKey()) && System.IO.File.Exists(second.FullKey()))
            {
                // The delete-right handler runs first, and only then is the shortcut written.
                delete2Button_Click(null, null);

                IWshRuntimeLibrary.WshShell shell = (IWshRuntimeLibrary.WshShell)Activator.CreateInstance(Type.GetTypeFromProgID("WScript.shell"));

                // The .lnk is named after the second entry's full path with ".lnk" appended, and
                // it points at the first entry.
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(second.FullKey() + ".lnk");

                shortcut.TargetPath = first.FullKey();

                shortcut.Save();

                ss.Name = "Sortcut";
            }
        }

        void button8_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling the warning aborts the save before any dialog opens.
            if (!ConfirmOverwrite())
                return;

            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();

            saveFileDialog1.Title = "Where do you want to save the file for DupeTrooper?";
            saveFileDialog1.AddExtension = true;
            saveFileDialog1.CheckPathExists = false;
            saveFileDialog1.Filter = "DT Files (*.dtroop)|*.dtroop|All files (*.*)|*.*";
            saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
            saveFileDialog1.RestoreDirectory = true;
            saveFileDialog1.DefaultExt = ".dtroop";

            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // FileMode.Create truncates an existing file, so a resave replaces the old session
                // completely.
                using (FileStream stream = new FileStream(saveFileDialog1.FileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    using (StreamWriter sw = new StreamWriter(stream))
                    {
                        // Layout: the index data, then the entries, then the records, then the
                        // settings with the listed extensions, then the slider and flag values with
                        // the listed folders. Each list ends with the marker line that FileLoader
                        // reads up to, so that it knows where the variable-length part stops.
                        fileIndex.Save(sw);

                        foreach (MediaFileEntry pc in entriesById.Values)
                            sw.WriteLine(pc.Serialize());
                        
                        sw.WriteLine(EmbeddedStringTable.ReadString(3987));

                        foreach (FileRecord pc in Items)
                            sw.WriteLine(pc.Serialize());

                        sw.WriteLine(EmbeddedStringTable.ReadString(4016));

                        sw.WriteLine(selectedIndex.ToString());
                        sw.WriteLine(ExtensionListFile);
                        sw.WriteLine(ExcludeWordsFile);
                        sw.WriteLine(FileListFile);

                        foreach (string s in ListedExtensions)
                            sw.WriteLine(s);

                        sw.WriteLine(EmbeddedStringTable.ReadString(4047));

                        sw.WriteLine(MatchThreshold.ToString());
                        sw.WriteLine(WordWidth.ToString());
                        // Booleans are written as "True" or "False", one per line, in this fixed
                        // order, as Convert.ToBoolean reads them back.
                        sw.WriteLine(IncludeTitle);
                        sw.WriteLine(IncludeAlbum);
                        sw.WriteLine(IncludeArtist);
                        sw.WriteLine(StripFolderNames);
                        sw.WriteLine(StripSharedText);
                        // The stored value is one less than FolderNameCount; a count of 5 is
                        // written as 4.
                        sw.WriteLine(FolderNameCount - 1);

                        foreach (string s in ListedFolders)
                            sw.WriteLine(s);

                        sw.WriteLine(EmbeddedStringTable.ReadString(4098));
                    }
                }
                MessageBox.Show("Saved Succesfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        void maxDepth_PreviewKeyDown_1(object sender, KeyEventArgs e)
        {
            var key = e.Key;
            // Only the top-row digit keys D0–D9, Delete and Backspace get through; all other keys
            // are marked handled and swallowed, including numpad digits, Tab and the arrow keys.
            if ((key < Key.D0 || key > Key.D9) && key != Key.Delete && key != Key.Back)
                e.Handled = true;
        }
        
        void MatchesSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            CheckLicense();
            // Any exception from the index math or the refresh is swallowed, which leaves the
            // previous label and comparison on screen.
            try
            {
                // The slider runs in reverse order: with 10 items, a value of 0 selects index 9
                // and shows "10/10", and a value of 9 selects index 0 and shows "1/10".
                selectedIndex = Items.Count() - 1 - Convert.ToInt32(e.NewValue);
                matchCountLabel.Content = string.Format("{0}/{1}", selectedIndex + 1, Items.Count());
                UpdateComparison();
            }
            catch { }
        }


        void checkBox1_Checked(object sender, RoutedEventArgs e)
        {
            CheckLicense();
            FileRecord ss = Items[selectedIndex];

            ss.IsMarked = autoScrollCheckBox.IsChecked == true;

            // Checking flips the name between the two "Search Results" forms in either direction.
            if (ss.Name == "Search Results")
                ss.Name = "Search Results Left";

            else if (ss.Name == "Search Results Left")
                ss.Name = "Search Results";

            if (compactCheckBox.IsChecked == true)
            {
                // The handler advances to the next pair only when both compact mode and
                // auto-scroll are checked.
                if (autoScrollCheckBox.IsChecked == true)
                {
                    resultsDownButton_MouseDown(null, null);
                    return;
                }
            }

            UpdateComparison();
        }
        

        void checkBox1_Unchecked(object sender, RoutedEventArgs e)
        {

            CheckLicense();
            FileRecord ss = Items[selectedIndex];

            ss.IsMarked = autoScrollCheckBox.IsChecked == true;

            // Unchecking only undoes the "Left" form; any other name is kept.
            if (ss.Name == "Search Results Left")
                ss.Name = "Search Results";

            UpdateComparison();
        }

        bool ConfirmOverwrite()
        {
            // The warning appears only when one of the two toggles is checked; otherwise the save
            // goes ahead without a prompt.
            if (FirstToggle.IsChecked == true || LastToggle.IsChecked == true)
            {
                MessageBoxResult msg = MessageBox.Show("If you choose to save your progress, it will save as it loaded, without doing any of the previous deletions. It will load with what you see in the application, but not the file names. That means if you choose to shortcut some and delete others, and reload, it's going to load the deleted files into the program so you can shortcut it.", "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                if (msg == MessageBoxResult.Cancel)
                    return false;
            }

            return true;
        }
    }
}
