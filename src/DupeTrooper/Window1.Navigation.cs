/*
 * Manages the duplicate finder's main window: it sets up the tabs on load, makes sure filter list
 * files exist (writing instruction headers when they are missing), and opens the chosen files in
 * their default programs. The up and down handlers move selectedIndex through Items one pair at a
 * time and keep PositionSlider in step with it. Depending on the chosen mode, they skip pairs
 * whose files are missing, looking up both files of each pair through entriesById. Closing the
 * window blocks until every event in resetEvents has been signalled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using Analysis;

namespace DupeTrooper
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public sealed partial class Window1 : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Closing waits on every event in this list, so an event that is never set keeps the
        /// window from closing.
        /// </summary>
        List<ManualResetEvent> resetEvents = new List<ManualResetEvent>();

        /// <summary>
        /// Pairs the up and down handlers step through, and selectedIndex is a position in this
        /// list; the slider shows it reversed.
        /// </summary>
        List<FileRecord> Items = new List<FileRecord>( );
        int selectedIndex = 0;

        /// <summary>
        /// Both files of a pair are found here, using the pair's FirstId and SecondId values as keys;
        /// a missing key throws KeyNotFoundException.
        /// </summary>
        Dictionary<Int64, MediaFileEntry> entriesById = new Dictionary<Int64, MediaFileEntry>();

        void additionalExtensionFiltersButton_Click(object sender, RoutedEventArgs e)
        {
            string settingsDir = Settings.getSettingsDirectory();
            // A template file is written only when the file is absent, so an existing list is
            // never overwritten.
            string excludeFile = settingsDir + @"\Excluded File Names.txt";
            if (!File.Exists(excludeFile))
            {
                using (StreamWriter sw = File.CreateText(excludeFile))
                {
                    sw.WriteLine("###############################################################################");
                    sw.WriteLine("## Use the following syntax to specify a file or folder to exclude from the   ##");
                    sw.WriteLine("## DupTrooper scan. You must prepend the file or folder name with F~ or D~ as ##");
                    sw.WriteLine("## shown below. Wildcards are not yet supported.                               ##");
                    sw.WriteLine("###############################################################################");
                    sw.WriteLine( "F~" );
                    sw.WriteLine( "D~" );
                }
            }
            string includeFile = settingsDir + @"\Extension Filters Include.txt";
            if (!File.Exists(includeFile))
            {
                using (StreamWriter sw = File.CreateText(includeFile))
                {
                    sw.WriteLine("###############################################################################");
                    sw.WriteLine("## Use the following syntax to specify an extension filter to include in the ##");
                    sw.WriteLine("## DupTrooper scan. You must prepend the extension with ----->  T~  as shown ##");
                    sw.WriteLine("## below. If no extensions are specified with this syntax, then the built-in ##");
                    sw.WriteLine("## extension filters will be used.                                            ##");
                    sw.WriteLine("###############################################################################");
                    sw.WriteLine("T~");
                }
            }

            // CheckFileExists and the .txt filter keep the choice to an existing text file;
            // cancelling leaves folderFilter unchanged.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.CheckFileExists = true;
            ofd.InitialDirectory = settingsDir;
            ofd.Filter = "Text Files (*.txt)|*.txt";
            ofd.DefaultExt = "";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                folderFilter.Text = ofd.FileName;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            foreach ( ManualResetEvent doneEvent in resetEvents )
            {
                // WaitOne without a timeout blocks the UI thread until this event is set, and only
                // then moves on to the next event.
                doneEvent.WaitOne();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            aboutTab.IsEnabled = false;
            advancedTab.IsEnabled = false;
            optionsTab.IsSelected = true;
            Settings.ins.loadSettings();
            browseButton3.Focus();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // An existing path is opened with its default handler through the shell; any other
            // text falls back to additionalExtensionFiltersButton_Click with null arguments.
            if (File.Exists(folderFilter.Text))
            {
                Process.Start(folderFilter.Text);
            }
            else
            {
                additionalExtensionFiltersButton_Click(null, null);
            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as button1_Click, for the excluded words path and excludeWordsButton_Click.
            if (File.Exists(excludeWordsTextBox.Text))
            {
                Process.Start(excludeWordsTextBox.Text);
            }
            else
            {
                excludeWordsButton_Click(null, null);
            }
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as button1_Click, for the file path and addFile_Click.
            if (File.Exists(fileTextBox.Text))
            {
                Process.Start(fileTextBox.Text);
            }
            else
            {
                addFile_Click(null, null);
            }
        }

        private void resultsUpButton_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CheckLicense();
            // Each pass steps one pair toward index 0, and the loop stops at 0 at the latest.
            while ( selectedIndex > 0)
            {
                --selectedIndex;
                // The slider runs opposite to the index; with 10 items and selectedIndex 3, the
                // slider value becomes 6.
                PositionSlider.Value = Items.Count() - 1 - selectedIndex;

                DupeTrooper.Settings.ins.loadSettings();
                // In exact mode the handler makes a single step and returns, which leaves the loop
                // before UpdateComparison is called.
                if ((bool)exactModeRadio.IsChecked)
                {
                    return;
                }
                FileRecord searchResultFileGroup = Items[selectedIndex];
                MediaFileEntry fileA = entriesById[searchResultFileGroup.FirstId];
                MediaFileEntry fileB = entriesById[searchResultFileGroup.SecondId];

                bool existsA = File.Exists(fileA.FullKey());
                bool existsB = File.Exists(fileB.FullKey());
                // With auto scroll checked, neither test below runs, so the loop keeps stepping
                // until index 0 and then calls UpdateComparison.
                if (!(bool)autoScrollCheckBox.IsChecked)
                {
                    // Prefix mode passes over pairs where both files are gone.
                    if ((bool)prefixModeRadio.IsChecked && !existsA && !existsB)
                    {
                        continue;
                    }
                    // Stops on this pair unless suffix mode is on and at least one file is
                    // missing; for example, in suffix mode with A present and B missing, the loop
                    // moves on.
                    if (!(bool)suffixModeRadio.IsChecked || existsA && existsB)
                    {
                        return;
                    }
                }
            }
            // Reached only when the loop ends at index 0, including when it starts at 0 and never
            // runs.
            UpdateComparison();
        }

        private void resultsDownButton_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CheckLicense();
            // Mirrors the up handler, stepping toward the last index, Items.Count() - 1.
            while ( selectedIndex < Items.Count()-1 )
            {
                ++selectedIndex;
                // With 5 items and selectedIndex now 2, the slider becomes 2; at the last index it
                // becomes 0.
                PositionSlider.Value = Items.Count() - 1 - selectedIndex;

                DupeTrooper.Settings.ins.loadSettings();
                if ((bool)exactModeRadio.IsChecked)
                {
                    return;
                }
                FileRecord searchResultFileGroup = Items[selectedIndex];
                MediaFileEntry fileA = entriesById[searchResultFileGroup.FirstId];
                MediaFileEntry fileB = entriesById[searchResultFileGroup.SecondId];

                bool existsA = File.Exists(fileA.FullKey());
                bool existsB = File.Exists(fileB.FullKey());
                // The skip rules are the same as in the up handler: prefix mode passes over pairs
                // with both files missing, and suffix mode passes over pairs with any file
                // missing.
                if (!(bool)autoScrollCheckBox.IsChecked)
                {
                    if ((bool)prefixModeRadio.IsChecked && !existsA && !existsB)
                    {
                        continue;
                    }
                    if (!(bool)suffixModeRadio.IsChecked || existsA && existsB)
                    {
                        return;
                    }
                }
            }
            // Reached only when the loop runs out at the last index; with 5 items and
            // selectedIndex already 4, the loop is skipped and this runs at once.
            UpdateComparison();
        }
    }
}
