/*
 * Holds the main window's state and start-up logic for the duplicate-file finder. The constructor
 * loads the XAML controls, routes dispatcher exceptions to a message box, sets up settings storage
 * and makes the window the data context for bindings. Once the window has loaded, it connects the
 * license verification events and adds the license view. It then starts a background thread for
 * the license check. When a failure event is raised, possibly on that thread, control goes back to
 * the UI dispatcher, which shows the reason and shuts the application down. A lazily created
 * verification object is shared between these steps and guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;
using System.ComponentModel;
using Analysis;

namespace DupeTrooper
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public sealed partial class Window1 : Window, INotifyPropertyChanged
    {
        private const string ProductGuid = "00000000-0000-0000-0000-000000000000";
        private const string FeatureGuid = "00000000-0000-0000-0000-000000000000";
        private const string FoundFilesStopMarker = "FOUNDFILESSTOP";
        private const string SortedMatchStopMarker = "SORTEDMATCHSTOP";
        private const string FiltersListStopMarker = "FILTERSLISTSTOP";
        private const string DirsListStopMarker = "DIRSLISTSTOP";

        private List<FileRecord> foundPairs;
        private MultiValueDictionary<long, FileRecord> pairsByEntryId;
        private MultiValueDictionary<long, FileRecord> knownPairs;
        private ManualResetEvent StopEvent;
        private int MatchThreshold;
        private int WordWidth;
        private bool scanSubfolders;
        private int startIndex;
        private int progressCount;
        private long lastBarValue;
        private DateTime searchStartTime;
        private string ExtensionListFile;
        private string ExcludeWordsFile;
        private string FileListFile;
        private bool IncludeTitle;
        private bool IncludeArtist;
        private bool IncludeAlbum;
        private bool StripFolderNames;
        private bool StripSharedText;
        private int FolderNameCount;
        private List<string> ListedExtensions;
        private List<string> extensions;
        private List<string> ListedFolders;
        private List<string> excludeWords;
        private DateTime lastUpdate;
        private Dictionary<long, MediaFileEntry> previousEntriesById;
        private MultiValueDictionary<long, long> entryIdsBySize;
        private PathContainer fileIndex;
        private Guid[] pathIds;
        private List<TimeSpan> timings;
        private int pendingGroupIndex;
        private List<FileRecord> pendingFiles;
        private bool advancedTabChecked;
        /// <summary>
        /// How many workers each scan pass starts, which is also each worker's stride.
        /// </summary>
        private int outerStep = Environment.ProcessorCount;
        private int Level;
        private long? anchorFileId = null;

        #region Layout

        internal Window1 selfWindow;
        internal System.Windows.Controls.Grid rootGrid;
        internal System.Windows.Controls.TabControl mainTabs;
        internal System.Windows.Controls.TabItem optionsTab;
        internal System.Windows.Controls.Button browseButton;
        internal System.Windows.Controls.ListBox extensionsListBox;
        internal System.Windows.Controls.Label filtersLabel;
        internal System.Windows.Controls.Button addFilterButton;
        internal System.Windows.Controls.ListBox dirsListBox;
        internal System.Windows.Controls.Label dirsLabel;
        internal System.Windows.Controls.Button addDirButton;
        internal System.Windows.Controls.Button removeDirButton;
        internal System.Windows.Controls.TextBox extensionTextBox;
        internal System.Windows.Controls.CheckBox recursiveCheckBox;
        internal System.Windows.Controls.Button startButton;
        internal System.Windows.Controls.Button stopButton;
        internal System.Windows.Controls.Button browseButton3;
        internal System.Windows.Controls.TabItem resultsTab;
        internal System.Windows.Controls.Grid resultsGrid;
        internal System.Windows.Controls.Label resultsCountLabel;
        internal System.Windows.Controls.Label elapsedLabel;
        internal System.Windows.Controls.TextBox fileTextBox;
        internal System.Windows.Controls.Label sortLabel;
        internal System.Windows.Controls.Button sortButton;
        internal System.Windows.Controls.Slider matchSlider;
        internal System.Windows.Controls.Slider levelSlider;
        internal System.Windows.Controls.TextBox excludeWordsTextBox;
        internal System.Windows.Controls.Label minSizeLabel;
        internal System.Windows.Controls.Button applySizeButton;
        internal System.Windows.Controls.TextBox folderFilter;
        internal System.Windows.Controls.Label maxSizeLabel;
        internal System.Windows.Controls.Button openFileButton;
        internal System.Windows.Controls.Button openFolderButton;
        internal System.Windows.Controls.Button copyPathButton;
        internal System.Windows.Controls.Button deleteButton2;
        internal System.Windows.Controls.Label statusLabel;
        internal System.Windows.Controls.Button refreshButton;
        internal System.Windows.Controls.GroupBox optionsGroup;
        internal System.Windows.Controls.CheckBox caseSensitiveCheckBox;
        internal System.Windows.Controls.CheckBox includeSubfolders;
        internal System.Windows.Controls.CheckBox ignoreCase;
        internal System.Windows.Controls.CheckBox hiddenCheckBox;
        internal System.Windows.Controls.CheckBox systemCheckBox;
        internal System.Windows.Controls.ComboBox sortComboBox;
        internal System.Windows.Controls.TextBlock hintTextBlock;
        internal System.Windows.Controls.CheckBox SaveSettingCheckBox;
        internal System.Windows.Controls.Button helpButton;
        internal System.Windows.Controls.TabItem advancedTab;
        internal System.Windows.Controls.ProgressBar progressBar;
        internal System.Windows.Controls.Label progressLabel;
        internal System.Windows.Controls.Label filesScannedLabel;
        internal System.Windows.Controls.Label matchesLabel;
        internal System.Windows.Controls.Label elapsedLabel2;
        internal System.Windows.Controls.Label etaLabel;
        internal System.Windows.Controls.Button cancelButton;
        internal System.Windows.Controls.TabItem aboutTab;
        internal System.Windows.Controls.Label matchCountLabel;
        internal System.Windows.Controls.Button checkUpdateButton;
        internal System.Windows.Controls.Button websiteButton;
        internal System.Windows.Controls.Label aboutLabel;
        internal System.Windows.Controls.TextBox firstPathBox;
        internal System.Windows.Controls.Button deleteLeftButton;
        internal System.Windows.Controls.Button copyButton;
        internal System.Windows.Controls.Button importButton;
        internal System.Windows.Controls.Button includeButton;
        internal System.Windows.Controls.TextBox logTextBox;
        internal System.Windows.Controls.Button clearLogButton;
        internal System.Windows.Controls.Button archiveOptionButton;
        internal System.Windows.Controls.Label logLabel;
        internal System.Windows.Controls.Button ignoreButton;
        internal System.Windows.Controls.Label footerLabel;
        internal System.Windows.Controls.Label firstInfoLabel;
        internal System.Windows.Controls.Label rightFileLabel;
        internal System.Windows.Controls.GroupBox modeGroup;
        internal System.Windows.Controls.RadioButton exactModeRadio;
        internal System.Windows.Controls.RadioButton prefixModeRadio;
        internal System.Windows.Controls.RadioButton suffixModeRadio;
        internal System.Windows.Controls.Label modeLabel;
        internal System.Windows.Controls.ComboBox encodingComboBox;
        internal System.Windows.Controls.Label encodingLabel;
        internal System.Windows.Controls.ComboBox actionModeBox;
        internal System.Windows.Controls.Label firstNameLabel;
        internal System.Windows.Controls.Label rightInfoLabel;
        internal System.Windows.Controls.Button compareButton;
        internal System.Windows.Controls.Button compareLinkedButton;
        internal System.Windows.Controls.CheckBox compactCheckBox;
        internal System.Windows.Controls.Slider PositionSlider;
        internal System.Windows.Controls.CheckBox autoScrollCheckBox;
        internal System.Windows.Controls.Button pauseButton;
        internal System.Windows.Controls.Button deleteButton;
        internal System.Windows.Controls.Button clearButton;
        internal System.Windows.Controls.Button redoButton;
        internal System.Windows.Controls.Button exitButton;
        internal System.Windows.Controls.Label titleLabel;
        internal System.Windows.Controls.Label subtitleLabel;
        internal System.Windows.Controls.Primitives.ToggleButton FirstToggle;
        internal System.Windows.Controls.Image leftImage;
        internal System.Windows.Controls.Primitives.ToggleButton LastToggle;
        internal System.Windows.Controls.Image iconImage;
        internal System.Windows.Controls.ComboBox actionCombo;
        internal System.Windows.Controls.Button browseButton2;
        internal System.Windows.Controls.TabItem historyTab;
        internal System.Windows.Controls.Grid historyGrid;
        internal System.Windows.Controls.Button historyClearButton;

        #endregion

        #region Domino stuff

        /// <summary>
        /// Inverts the tool-tip behaviour's enabled property on this window, so true here means
        /// tool tips are off.
        /// </summary>
        public bool ToolTipsDisabled
        {
            get { return !((bool)this.GetValue(ToolTipBehavior.ToolTipEnabledProperty)); }
            set
            {
                // Compares with the current value first, so setting the same value writes nothing
                // and raises no change notification.
                if (this.ToolTipsDisabled != value)
                {
                    this.SetValue(ToolTipBehavior.ToolTipEnabledProperty, !value);
                    // Copying nothing to a local means a handler removed on another thread between
                    // the null check and the call could still race; listeners are the bindings
                    // under rootGrid, whose data context is this window.
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("ToolTipsDisabled"));
                }
            }
        }

        /// <summary>
        /// Raised only by the ToolTipsDisabled setter, and only when the value actually changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Shows any exception that reaches the UI dispatcher and marks it as handled.
        /// </summary>
        void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Shows the full exception text, including its stack trace, with the XAML-style title.
            System.Windows.MessageBox.Show(e.Exception.ToString(), "An Exception has occured and DupeTrooper will need to close. Details:", MessageBoxButton.OK, MessageBoxImage.Error);
            // Marking the exception handled stops WPF from treating it as unhandled, so the
            // dispatcher keeps running after the dialog is closed.
            e.Handled = true;
        }
        #endregion

        #region Additional Classes and Structs
        /// <summary>
        /// Guards the one-time creation of the verification object in myVerification.
        /// </summary>
        private object syncLock = new object();
        /// <summary>
        /// Creates the verification object on first use, so the UI thread and the license thread
        /// get the same instance.
        /// </summary>
        private Licensing.Verification myVerification
        {
            get
            {
                // The lock makes the null check and the creation atomic, so two threads reading
                // this at once cannot each build a separate Verification.
                lock (syncLock)
                {
                    if (verification == null)
                    {
                        // Scoped to the current user and keyed by the company code from
                        // application settings.
                        verification = new Licensing.Verification(Properties.Settings.Default.CompanyCode, Licensing.LicenseScope.CurrentUser);
                    }
                }
                // The field is read after the lock is released; it is only ever set once, inside
                // the lock.
                return verification;
            }
        }
        /// <summary>
        /// Created in the constructor with the same company code; the Loaded handler reads the
        /// stored checkbox state through it.
        /// </summary>
        private Licensing.SettingsPersistence settings;
        private Licensing.Verification verification;
        #endregion

        #region Threads and Synches

        /// <summary>
        /// Starts unsignalled, so the first wait on it blocks until Set is called; each Set
        /// releases one waiter.
        /// </summary>
        AutoResetEvent resumeEvent = new AutoResetEvent(false);
        /// <summary>
        /// Starts signalled, so the first wait passes at once and then resets it, letting one
        /// caller through at a time.
        /// </summary>
        AutoResetEvent gate = new AutoResetEvent(true);
        DateTime lastCheck = DateTime.Now;
        #endregion

        #region General methods

        // Initialize UI Components
        public Window1()
        {
            // Must run first, because it fills the named control fields such as rootGrid, which
            // are used below.
            this.InitializeComponent();

            // The constructor runs on the UI thread, so CurrentDispatcher here is the window's own
            // dispatcher.
            Dispatcher.CurrentDispatcher.UnhandledException += new DispatcherUnhandledExceptionEventHandler(Dispatcher_UnhandledException);

            settings = new Licensing.SettingsPersistence(Properties.Settings.Default.CompanyCode);
            // License work is put off until Loaded, when the visual tree exists and historyGrid
            // can take new children.
            this.Loaded += new RoutedEventHandler(Window1_Loaded);
            // Bindings inside rootGrid resolve against this window, for example ToolTipsDisabled.
            rootGrid.DataContext = this;
        }

        #region Loading, etc.

        /// <summary>
        /// Connects the failure handlers before the check thread is started, so failures from that
        /// check reach handlers already in place.
        /// </summary>
        void Window1_Loaded(object sender, RoutedEventArgs e)
        {
            myVerification.FailedAsTrialExpired += new Action<Licensing.LicenseInfo>(OnLicenseReceived);
            myVerification.Failed += new Action<string>(OnMessageReceived);

            // The license button and details view goes into the history grid at a fixed margin and
            // shares the same verification instance.
            historyGrid.Children.Add(new Licensing.LicenseButtonAndDetailsView() { Verification = myVerification, Margin = new Thickness(152, 39, 0, 0) });
            // Any failure reading the stored value, such as a missing key, is ignored and leaves
            // the checkbox at its XAML default.
            try
            {
                SaveSettingCheckBox.IsChecked = settings.GetValue<bool>(EmbeddedStringTable.ReadString(1257));
            }
            catch { }
            // PositionSlider shares the handler named for the matches slider, so moving either one
            // runs the same code.
            PositionSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(MatchesSlider_ValueChanged);

            // Runs the license check off the UI thread so the window stays responsive while it
            // works.
            Thread workloop = new Thread(new ThreadStart(CheckLicense2));
            // As a background thread it will not keep the process alive after Shutdown.
            workloop.IsBackground = true;
            workloop.Start();
        }
        #endregion

        #region Licensing
        /// <summary>
        /// Handles a general verification failure; it may be raised on the check thread, so all UI
        /// work is marshalled to the dispatcher.
        /// </summary>
        void OnMessageReceived(string reason)
        {
            // Invoke is synchronous, so the raising thread waits until the dialog is closed and
            // shutdown has been requested; the empty array passes no arguments.
            Dispatcher.Invoke(new Action(() =>
            {
                System.Windows.MessageBox.Show("License Information is invalid. Reason: " + reason);
                // Level is reset to zero before shutdown starts.
                Level = 0;
                System.Windows.Application.Current.Shutdown();
            }), new object[0]);
        }

        /// <summary>
        /// Keeps the Pro options locked while the "Pro" feature does not verify.
        /// </summary>
        void OnValidated(object sender, EventArgs e)
        {
            optionsGroup.IsEnabled = false;
        }

        /// <summary>
        /// Handles a trial-expired failure the same way as OnMessageReceived, but shows the expiry
        /// date from the license info in short date format.
        /// </summary>
        void OnLicenseReceived(Licensing.LicenseInfo info)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // The expiry date is converted to DateTime before formatting.
                System.Windows.MessageBox.Show("This trial has expired. This trial expired on " + ((DateTime)info.ExpirationDate).ToShortDateString());
                Level = 0;
                System.Windows.Application.Current.Shutdown();
            }), new object[0]);
        }
        #endregion

        #endregion
    }
}
