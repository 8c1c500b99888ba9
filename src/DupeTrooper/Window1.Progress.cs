/*
 * Drives the main window's progress display and status messages for each phase of a run. The
 * Initialize methods set the label and the bar's range for hashing (one step per indexed file) or
 * comparing (one step per pair of entries). The nested context classes hold captured values for
 * callbacks that move the bar, show elapsed time and estimate the time left from the shared
 * searchStartTime and progressCount. Other callbacks show errors and confirmations, or turn on the
 * options group and tabs depending on whether the "Pro" feature verifies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Analysis;
using Licensing;

namespace DupeTrooper
{
    public sealed partial class Window1 : Window, INotifyPropertyChanged, IComponentConnector
    {
        private void InitializeProgress()
        {
            this.progressLabel.Content = "Hashing " + this.fileIndex.EntriesByPathId.Count;
            // The maximum is count - 1 so the last zero-based index fills the bar; 10 files give a
            // maximum of 9.
            this.progressBar.Maximum = this.fileIndex.EntriesByPathId.Count - 1;
            this.progressBar.Value = 0.0;
        }

        private void InitializeSumProgress()
        {
            this.progressLabel.Content = "Comparing " + this.entriesById.Count;
            // The math is in long because the pair count overflows int; 100000 entries give
            // 4,999,950,000 pairs.
            long num = this.entriesById.Count;
            // Comparing every unordered pair takes n(n-1)/2 steps; 5 entries give 4*5/2 = 10.
            this.progressBar.Maximum = ((num - 1L) * num) / 2L;
            this.progressBar.Value = 0.0;
        }

        /// <summary>
        /// Resets the run's counters and timings before a session loads or the form resets. It
        /// touches no control, since StartScan may run on the licence thread.
        /// </summary>
        private void ResetStatistics()
        {
            this.startIndex = 0;
            this.progressCount = 0;
            this.lastBarValue = 0;
            this.timings = new List<TimeSpan>();
            this.searchStartTime = DateTime.Now;
        }

        private void ShowIdleStatus()
        {
            this.progressLabel.Content = "Listing " + this.entriesById.Count;
            this.progressBar.Value = 0.0;
            // No phase is running, so the timing labels are blanked rather than left showing old
            // values.
            this.elapsedLabel2.Content = "";
            this.etaLabel.Content = "";
        }

        /// <summary>
        /// Projects a record to its Ratio, in the shape of a key selector; SelectRank has the same
        /// body.
        /// </summary>
        private static double SelectValue(FileRecord e)
        {
            return e.Ratio;
        }

        private void ResetControls()
        {
            this.progressLabel.Content = "No duplicates found.";
            this.startButton.IsEnabled = true;
        }

        private static void ShowInfoMessage()
        {
            MessageBox.Show("The Pro version of Dupe Trooper is now on trial. Please buy DupeTrooper to open up all filtering options!", "Filtering is locked", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Projects a string-to-count pair to the length of its string key.
        /// </summary>
        private static int KeyLength(KeyValuePair<string, int> e)
        {
            return e.Key.Length;
        }

        /// <summary>
        /// Copies the key and count of a pair into a new CountedEntry.
        /// </summary>
        private static CountedEntry<string, int> ToPair(KeyValuePair<string, int> e)
        {
            return new CountedEntry<string, int>(e.Key, e.Value);
        }

        private static double SelectRank(FileRecord e)
        {
            return e.Ratio;
        }

        /// <summary>
        /// Captures the window and a product name so CheckLicense can run later with both.
        /// </summary>
        private sealed class LicenseCheckContext
        {
            public Window1 owner;
            public string productName;

            public void CheckLicense()
            {
                this.owner.historyTab.IsSelected = true;
                Keyboard.ClearFocus();
                bool focused = this.owner.historyClearButton.Focus();
                // The product name is appended straight after the confirmation text, with no
                // separator.
                MessageBoxResult result = MessageBox.Show("Delete duplicates?\n\nPlease backup your music before proceeding!\n\nWarning: Any selected playlists will be deleted as well." + this.productName);
                this.owner.historyTab.Header = "History";
            }
        }

        /// <summary>
        /// Captures the window and the license details for ShowLicenseInfo.
        /// </summary>
        private sealed class LicenseContext
        {
            public Window1 owner;
            public LicenseInfo licenseInfo;

            public void ShowLicenseInfo()
            {
                this.owner.selfWindow.Title = "Licensed to: " + this.licenseInfo.CustomerEmail;
                this.owner.historyTab.Header = "Results";
                GroupBox optionsGroup = this.owner.optionsGroup;
                // The check runs again on every call, so the options group follows the current
                // verification result.
                Verification verification = this.owner.myVerification;
                string[] signedFeatures = new string[] { "Pro" };
                // The options group is enabled only when the "Pro" feature verifies.
                optionsGroup.IsEnabled = verification.IsLicensed(signedFeatures);
            }
        }

        private sealed class ProgressContext
        {
            /// <summary>
            /// pageCount is both the bar's range in UpdateProgressCount and the total that
            /// UpdateElapsedTime projects against.
            /// </summary>
            public int pageCount;
            public Window1 owner;

            public void UpdateProgressCount()
            {
                this.owner.progressLabel.Content = "Loaded " + this.pageCount;
                this.owner.progressBar.Maximum = this.pageCount - 1;
                this.owner.progressBar.Value = 0.0;
            }

            public void UpdateElapsedTime()
            {
                // The bar position comes from the window's shared progressCount, not from a
                // captured value.
                this.owner.progressBar.Value = this.owner.progressCount;
                this.owner.elapsedLabel2.Content = this.owner.FormatElapsed(DateTime.Now - this.owner.searchStartTime);
                double totalSeconds = (DateTime.Now - this.owner.searchStartTime).TotalSeconds;
                // Time left is total/done times elapsed, minus elapsed. With 200 pages, 50 done
                // and 30 s elapsed: 200/50*30 - 30 = 90 s. The int cast drops fractions of a
                // second.
                TimeSpan timeSpan = new TimeSpan(0, 0, (int) (((((double) this.pageCount) / this.owner.progressCount) * totalSeconds) - totalSeconds));
                this.owner.etaLabel.Content = this.owner.FormatElapsed(timeSpan);
            }
        }

        private sealed class ErrorContext
        {
            public Exception error;

            public void ShowErrorMessage()
            {
                MessageBox.Show("Error: " + this.error.Message, "Load Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Captures the window and a base index that sets the initial threshold once results are
        /// ready.
        /// </summary>
        private sealed class ProgressState
        {
            public Window1 owner;
            public int baseIndex;

            public void RunLicenseVerification()
            {
                this.owner.aboutTab.IsEnabled = true;
                this.owner.aboutTab.IsSelected = true;
                Verification verification = this.owner.myVerification;
                string[] signedFeatures = new string[] { "Pro" };
                if (!verification.IsLicensed(signedFeatures))
                {
                    try
                    {
                        // Any exception from OnValidated is caught here so the rest of the result
                        // setup still runs.
                        this.owner.OnValidated(null, null);
                    }
                    catch
                    {
                    }
                }
                Keyboard.ClearFocus();
                bool focused = this.owner.redoButton.Focus();
                // Count() enumerates Items; the slider then covers record indices 0 to count - 1.
                this.owner.PositionSlider.Maximum = this.owner.Items.Count<FileRecord>() - 1;
                this.owner.PositionSlider.Minimum = 0.0;
                // The starting threshold is measured back from the slider's top; with 20 records
                // and baseIndex 5 it is 19 - 5 = 14.
                this.owner.SetSliderPosition(this.owner.PositionSlider.Maximum - this.baseIndex);
                this.owner.footerLabel.Content = "";
                this.owner.ignoreButton.IsEnabled = false;
                bool? nullable = this.owner.autoScrollCheckBox.IsChecked;
                // IsChecked has no value only in the indeterminate state, so ReportMissingFiles runs
                // when both boxes are plainly checked or unchecked.
                if (nullable.HasValue)
                {
                    nullable = this.owner.compactCheckBox.IsChecked;
                    if (nullable.HasValue)
                    {
                        this.owner.ReportMissingFiles(null, null);
                    }
                }
            }
        }

        private sealed class CheckState
        {
            public int progressValue;
            public Window1 owner;

            public void UpdateElapsedProgress()
            {
                // The bar takes the captured progressValue, while the time-left estimate divides
                // by the window's progressCount.
                this.owner.progressBar.Value = this.progressValue;
                this.owner.elapsedLabel2.Content = this.owner.FormatElapsed(DateTime.Now - this.owner.searchStartTime);
                double totalSeconds = (DateTime.Now - this.owner.searchStartTime).TotalSeconds;
                // For the hashing phase, the projected total is the number of indexed files.
                TimeSpan timeSpan = new TimeSpan(0, 0, (int) (((((double) this.owner.fileIndex.EntriesByPathId.Count) / this.owner.progressCount) * totalSeconds) - totalSeconds));
                this.owner.etaLabel.Content = this.owner.FormatElapsed(timeSpan);
            }
        }

        private sealed class FilterState
        {
            public int threshold;

            /// <summary>
            /// Keeps pairs whose count reaches the threshold; with a threshold of 2, counts of 2
            /// and up pass.
            /// </summary>
            public bool IsAtLeastThreshold(KeyValuePair<string, int> e)
            {
                return (e.Value >= this.threshold);
            }
        }

        private sealed class NormalizeState
        {
            public int progressValue;
            public Window1 owner;

            public void UpdateSumElapsed()
            {
                this.owner.progressBar.Value = this.progressValue;
                this.owner.elapsedLabel2.Content = this.owner.FormatElapsed(DateTime.Now - this.owner.searchStartTime);
                double totalSeconds = (DateTime.Now - this.owner.searchStartTime).TotalSeconds;
                // For the comparing phase, the projected total is entriesById.Count, not the pair
                // count that InitializeSumProgress uses as the bar's range.
                TimeSpan timeSpan = new TimeSpan(0, 0, (int) (((((double) this.owner.entriesById.Count) / this.owner.progressCount) * totalSeconds) - totalSeconds));
                this.owner.etaLabel.Content = this.owner.FormatElapsed(timeSpan);
            }
        }

        /// <summary>
        /// Holds the update interval in milliseconds and the window; RangeContext refers to it
        /// through Source.
        /// </summary>
        private sealed class PageRangeScope
        {
            public int updateInterval;
            public Window1 owner;
        }

        private sealed partial class RangeContext
        {
            public Window1.PageRangeScope Source;
            /// <summary>
            /// Start and page positions are longs, matching the long pair arithmetic used for
            /// comparison progress.
            /// </summary>
            public long StartIndex;
            public long PageIndex;
        }
    }
}
