/*
 * Exports the compared pairs to a report file, saves one option, turns dropped files into folders,
 * opens help links, and rebuilds the pair list around one file of the current pair. The export
 * writes a header and then two rows per pair, one for each file, looking each file up in
 * entriesById. The regroup handler replaces Items with one group from pairsByEntryId. Before doing
 * that, it stores the old list and position in pendingFiles and pendingGroupIndex, and it keeps
 * the two toggles from both being checked at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.Devices;
using Licensing;
using System.Xml.Serialization;
using Analysis;

namespace DupeTrooper
{
    public sealed partial class Window1 : Window, INotifyPropertyChanged
    {
        private void button13_Click(object sender, RoutedEventArgs e)
        {
            // The export stops here, before any dialog is shown, whenever ConfirmOverwrite returns
            // false.
            if (!ConfirmOverwrite()) { return; }


            // Configure save file dialog box
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.DefaultExt = EmbeddedStringTable.ReadString(4342); // Default file extension
            dialog.OverwritePrompt = true;
            dialog.CheckPathExists = false;
            dialog.Filter = EmbeddedStringTable.ReadString(4351); // Filter files by extension
            dialog.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
            dialog.AddExtension = true;
            dialog.FileName = EmbeddedStringTable.ReadString(3920);

            // Show save file dialog box
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();


            // Process save file dialog box results
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // FileMode.Create truncates an existing file, and FileShare.Read lets other
                // programs read it while it is written. Both usings close the writer and stream
                // before the prompt below, so the file is complete when it is opened.
                using (var stream = new FileStream(dialog.FileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                using (var writer = new StreamWriter(stream))
                {

                    writer.WriteLine(EmbeddedStringTable.ReadString(4410));
                    // Each pair becomes two rows that share the same index, ratio, status and
                    // name, so the rows of one pair can be matched up in the report.
                    int count = Items.Count();
                    for (int index = 0; index < count; ++index)
                    {
                        var record = Items[index];
                        var line = new StringBuilder();

                        // Every field is wrapped in the same opening and closing strings. Text
                        // values have that opening string replaced inside them so it can't be
                        // mistaken for a field boundary.
                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), index, EmbeddedStringTable.ReadString(4705)));

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), record.Ratio, EmbeddedStringTable.ReadString(4705)));

                        // An identical record reports the identical status even if it is also a
                        // tag match; the third status applies only when neither flag is set.
                        string status = record.IsIdentical ? EmbeddedStringTable.ReadString(4760) : record.IsTagMatch ? EmbeddedStringTable.ReadString(4733) : EmbeddedStringTable.ReadString(4710);

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), status, EmbeddedStringTable.ReadString(4705)));

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), record.Name, EmbeddedStringTable.ReadString(4705)));
                        // The first row describes the entry keyed by record.FirstId, and the second
                        // row describes the one keyed by record.SecondId.
                        var entry = entriesById[record.FirstId];

                        // This fixed field differs from the one written in the second row, so it
                        // tells which side of the pair a row describes.
                        line.Append(EmbeddedStringTable.ReadString(4783));

                        // Existence is checked at export time, so a file deleted or moved since
                        // the scan is reported as false.
                        bool exists = File.Exists(entry.FullKey());

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), exists, EmbeddedStringTable.ReadString(4705)));

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), entry.FullKey().Replace(EmbeddedStringTable.ReadString(4702), EmbeddedStringTable.ReadString(4806)), EmbeddedStringTable.ReadString(4705)));

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), entry.DirectoryPath().Replace(EmbeddedStringTable.ReadString(4702), EmbeddedStringTable.ReadString(4806)), EmbeddedStringTable.ReadString(4705)));

                        // Unlike the other fields, the file name opens with a different string;
                        // its closing string and replacement are the same.
                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4811), entry.FileName.Replace(EmbeddedStringTable.ReadString(4702), EmbeddedStringTable.ReadString(4806)), EmbeddedStringTable.ReadString(4705)));

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), entry.Extension.Replace(EmbeddedStringTable.ReadString(4702), EmbeddedStringTable.ReadString(4806)), EmbeddedStringTable.ReadString(4705)));

                        // Tags may be null, so a null value is written as an empty field instead
                        // of failing on Replace.
                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), (entry.Tags ?? "").Replace(EmbeddedStringTable.ReadString(4702), EmbeddedStringTable.ReadString(4806)), EmbeddedStringTable.ReadString(4705)));

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), entry.FileSize, EmbeddedStringTable.ReadString(4705)));

                        writer.WriteLine(line.ToString());
                        // A fresh builder keeps the first file's fields out of the second row.
                        line = new StringBuilder();

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), index, EmbeddedStringTable.ReadString(4705)));

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), record.Ratio, EmbeddedStringTable.ReadString(4705)));

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), status, EmbeddedStringTable.ReadString(4705)));
                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), record.Name, EmbeddedStringTable.ReadString(4705)));

                        var otherEntry = entriesById[record.SecondId];

                        line.Append(EmbeddedStringTable.ReadString(4816));

                        exists = File.Exists(otherEntry.FullKey());

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), exists, EmbeddedStringTable.ReadString(4705)));

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), otherEntry.FullKey().Replace(EmbeddedStringTable.ReadString(4702), EmbeddedStringTable.ReadString(4806)), EmbeddedStringTable.ReadString(4705)));

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), otherEntry.DirectoryPath().Replace(EmbeddedStringTable.ReadString(4702), EmbeddedStringTable.ReadString(4806)), EmbeddedStringTable.ReadString(4705)));

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4811), otherEntry.FileName.Replace(EmbeddedStringTable.ReadString(4702), EmbeddedStringTable.ReadString(4806)), EmbeddedStringTable.ReadString(4705)));

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), otherEntry.Extension.Replace(EmbeddedStringTable.ReadString(4702), EmbeddedStringTable.ReadString(4806)), EmbeddedStringTable.ReadString(4705)));

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), (otherEntry.Tags ?? "").Replace(EmbeddedStringTable.ReadString(4702), EmbeddedStringTable.ReadString(4806)), EmbeddedStringTable.ReadString(4705)));

                        line.Append(string.Concat(EmbeddedStringTable.ReadString(4702), otherEntry.FileSize, EmbeddedStringTable.ReadString(4705)));

                        writer.WriteLine(line.ToString());

                    }
                }

                // The question is asked only after a successful save; answering yes hands the file
                // path to the shell, which opens it with its associated program.
                if (MessageBox.Show(EmbeddedStringTable.ReadString(4845), EmbeddedStringTable.ReadString(4144), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Process.Start(dialog.FileName);
                }
            }
        }

        private void checkBox2_Checked(object sender, RoutedEventArgs e)
        {
            // The checkbox state is stored as text under a fixed key, so it is written again each
            // time this handler runs.
            settings.SetSetting(EmbeddedStringTable.ReadString(1257), SaveSettingCheckBox.IsChecked.ToString());
        }

        private void newExtension_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Pressing Return runs the same handler as clicking the add button; the event
                // arguments passed are null.
                AddExtension_Click(sender, null);
            }
        }

        private void dirList_Drop(object sender, DragEventArgs e)
        {
            // A dropped file adds the folder that contains it, while a dropped folder is added as
            // it is, because File.Exists is false for directories. Two files from the same folder
            // lead to two AddFolder calls with the same path.
            String[] files = (String[])e.Data.GetData(DataFormats.FileDrop);

            foreach (var f in files)
            {
                var fileName = f;

                if (File.Exists(f))
                {
                    fileName = Path.GetDirectoryName(f);
                }

                AddFolder(fileName);

            }
        }

        private void button6_Click(object sender, RoutedEventArgs e)
        {
            // Each of these help buttons passes a fixed string from the table to Process.Start,
            // which lets the shell open it.
            Process.Start(EmbeddedStringTable.ReadString(4888));
        }

        private void button7_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(EmbeddedStringTable.ReadString(4927));
        }

        private void button11_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(EmbeddedStringTable.ReadString(4954));
        }

        private void button12_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(EmbeddedStringTable.ReadString(4981));
        }

        private void button122_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(EmbeddedStringTable.ReadString(5006));
        }

        private void button14_Checked(object sender, RoutedEventArgs e)
        {
            // The original list and position are saved only while nothing is pending. Switching
            // between the two toggles therefore keeps the first saved list instead of replacing it
            // with a regrouped one.
            if (this.pendingFiles == null)
            {
                this.pendingGroupIndex = this.selectedIndex;
                this.pendingFiles = this.Items;
            }

            // The anchor must be read from the current pair before Items is replaced. LastToggle
            // anchors on SecondId and the other toggle on FirstId, and unchecking the opposite
            // toggle leaves only one checked.
            if (sender == this.LastToggle)
            {
                this.anchorFileId = this.Items[this.selectedIndex].SecondId;
                this.FirstToggle.IsChecked = false;
            }
            else
            {
                this.anchorFileId = this.Items[this.selectedIndex].FirstId;
                this.LastToggle.IsChecked = false;
            }

            HashSet<FileRecord> group = this.pairsByEntryId.ValueOf(this.anchorFileId.Value);

            // The group is ordered by SelectRank with the highest first, then copied into a new
            // list so the pending list saved above is left unchanged.
            var query = group.OrderByDescending(SelectRank);

            this.Items = new List<FileRecord>();

            foreach (var item in query)
            {
                this.Items.Add(item);
            }

            this.selectedIndex = 0;
            // The slider's range follows the new group size, so a group of 4 files gives a range
            // of 0 to 3. Both the slider value and selectedIndex are 0, so SetSliderPosition
            // receives 0.
            this.PositionSlider.Maximum = this.Items.Count() - 1;
            this.PositionSlider.Value = 0;
            this.SetSliderPosition(this.PositionSlider.Value - this.selectedIndex);
            this.UpdateImages();
        }
    }
}
