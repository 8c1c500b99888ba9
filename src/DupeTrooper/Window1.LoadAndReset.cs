/*
 * Handles the window's button actions for scanning, opening folders and resetting the form. A
 * picked file is passed to a FileLoader after the statistics are reset. The two folder buttons
 * look up an entry in entriesById through the selected item in Items, and they share a licence
 * check that throttles its reminder through the lastCheck field. ResetForm puts every option
 * control back to a fixed default and replaces all result collections with new empty ones.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Documents;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Resources;
using DupeTrooper.Properties;
using ClientLicensing;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
using Analysis;

namespace DupeTrooper
{
    public sealed partial class Window1 : Window, System.ComponentModel.INotifyPropertyChanged
    {
        void button9_Click(object sender, RoutedEventArgs e)
        {
            // The dialog lets the user pick exactly one file that must already exist, and the
            // choice is then handed to StartScan.
            System.Windows.Forms.OpenFileDialog f = new System.Windows.Forms.OpenFileDialog();
            f.AddExtension = true;
            f.CheckFileExists = true;
            f.CheckPathExists = true;
            f.Title = Properties.Resources.OpenSessionTitle;
            f.Filter = Properties.Resources.SessionFileFilter;
            f.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
            f.Multiselect = false;
            f.DefaultExt = Properties.Resources.SessionExtension;
            // Cancelling or closing the dialog starts no scan.
            if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                StartScan(f.FileName);
            }
        }

        void StartScan(string path)
        {
            FileLoader loader = new FileLoader();
            loader.FilePath = path;
            loader.Owner = this;
            ResetStatistics();
            // Dispatcher.Invoke runs LoadData synchronously on this window's dispatcher, so the
            // click handler returns only after loading finishes.
            Dispatcher.Invoke(new Action(loader.LoadData), new object[0]);
        }

        void button10_Click(object sender, RoutedEventArgs e)
        {
            ResetForm();
        }

        void Folder1Button_Click(object sender, RoutedEventArgs e)
        {
            CheckLicense();
            // The selected item's FirstId value is used as the key for the first file of the pair.
            // The folder opens whether or not the licence check passed.
            Process.Start(Properties.Resources.FolderOpenCommand, entriesById[Items[selectedIndex].FirstId].DirectoryPath());
        }

        void Folder2Button_Click(object sender, RoutedEventArgs e)
        {
            CheckLicense();
            // For the second file, the SecondId value of the same item is the lookup key.
            Process.Start(Properties.Resources.FolderOpenCommand, entriesById[Items[selectedIndex].SecondId].DirectoryPath());
        }

        void CheckLicense()
        {
            Licensing.Verification v = myVerification;
            if (!v.IsLicensed(new string[] { Properties.Resources.Window1 }))
            {
                // When verification fails, a reminder is shown only after lastCheck has passed.
                if (DateTime.Now > lastCheck)
                {
                    ShowLicenseDialog();
                    // ShowDialog blocks, so the 15 seconds count from when the dialog closes. If
                    // it closes at t, clicks before t+15s show no reminder.
                    DateTime tnow = DateTime.Now; TimeSpan seconds = new TimeSpan(0, 0, 15); lastCheck = tnow.Add(seconds);
                }
            }
        }

        void ShowLicenseDialog()
        {
            bool? mbr = new LicenseWindow(Properties.Resources.LicenseNfo, Properties.Resources.NoLicenseNfo, myVerification).ShowDialog();
        }

        void ResetForm()
        {
            UngroupResults(null, null);
            optionsTab.IsSelected = true;
            ResetStatistics();
            browseButton3.Focus();
            advancedTab.IsEnabled = false;
            aboutTab.IsEnabled = false;
            extensionsListBox.Items.Clear();
            dirsListBox.Items.Clear();
            extensionTextBox.Text = ""; folderFilter.Text = "";
            excludeWordsTextBox.Text = ""; fileTextBox.Text = "";
            matchSlider.Value = 50;
            levelSlider.Value = 1;
            caseSensitiveCheckBox.IsChecked = false;
            ignoreCase.IsChecked = false;
            includeSubfolders.IsChecked = false;
            hiddenCheckBox.IsChecked = false;
            systemCheckBox.IsChecked = false;
            sortComboBox.SelectedIndex = 1;
            encodingComboBox.SelectedIndex = 0;
            actionModeBox.SelectedIndex = 0;
            // New instances are assigned here instead of clearing the existing ones.
            foundPairs = new List<FileRecord>();
            pairsByEntryId = new MultiValueDictionary<long, FileRecord>();
            knownPairs = new MultiValueDictionary<long, FileRecord>();
            Items = new List<FileRecord>();
            entriesById = new Dictionary<long, MediaFileEntry>();
            entryIdsBySize = new MultiValueDictionary<long, long>();
        }
    }

}
