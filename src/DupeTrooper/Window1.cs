/*
 * Binds the window's named markup elements to fields and routes their events to handlers, then
 * supplies startup and progress helpers for the duplicate-scan window. The XAML loader calls
 * Connect once per element id, so every control field stays null until that pass has reached its
 * id. The helpers below read progressLabel and progressBar, which Connect assigns, and can only
 * run after that pass. CheckLicense2 may start a scan from the command line and then verifies the
 * licence, showing a message on the window's thread when the check fails. UpdateFileCountLabel and
 * UpdateProgress both write text based on entriesById.Count into the same label, so the later call
 * decides what the user sees. Warning 1591 is off for the whole file, so public members without
 * XML comments raise no build warnings.
 */
#pragma warning disable 1591 

using System;
using System.Windows;

namespace DupeTrooper {
    
    
    /// <summary>
    /// Window1
    /// </summary>
    public sealed partial class Window1 : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// The XAML loader calls this once for each element that has a name or an event handler,
        /// passing that element's id and the built object in g. Each case casts g to the control's
        /// type, stores it in a field and attaches any handlers. A cast throws InvalidCastException
        /// if an id is ever paired with an element of another type, so ids and control types must
        /// stay matched to the markup. The attributes hide the method from editor completion and
        /// let the debugger step over it.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object g) {
            // Each case ends in return, so exactly one field is assigned per call and no case
            // falls into the next.
            switch (connectionId) {
            case (1):
                // Id 1 is the window itself. Closing uses a CancelEventHandler, so Window_Closing
                // can set Cancel to keep the window open. Loaded fires once the window has been
                // laid out and is about to be shown.
                this.selfWindow = ((DupeTrooper.Window1)(g));
                this.selfWindow.Closing += new System.ComponentModel.CancelEventHandler(this.Window_Closing);
                this.selfWindow.Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
                return;
            case (2):
                this.rootGrid = ((System.Windows.Controls.Grid)(g));
                return;
            case (3):
                this.mainTabs = ((System.Windows.Controls.TabControl)(g));
                return;
            case (4):
                this.optionsTab = ((System.Windows.Controls.TabItem)(g));
                return;
            case (5):
                this.browseButton = ((System.Windows.Controls.Button)(g));
                this.browseButton.Click += new System.Windows.RoutedEventHandler(this.AddButtonClick);
                return;
            case (6):
                this.extensionsListBox = ((System.Windows.Controls.ListBox)(g));
                // PreviewDrop tunnels down before the ListBox's own Drop event, so dirList_Drop
                // sees the dropped data first and can mark it handled.
                this.extensionsListBox.PreviewDrop += new System.Windows.DragEventHandler(this.dirList_Drop);
                this.extensionsListBox.KeyDown += new System.Windows.Input.KeyEventHandler(this.dirList_KeyDown);
                return;
            case (7):
                this.filtersLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (8):
                this.addFilterButton = ((System.Windows.Controls.Button)(g));
                this.addFilterButton.Click += new System.Windows.RoutedEventHandler(this.remove_Click);
                return;
            case (9):
                this.dirsListBox = ((System.Windows.Controls.ListBox)(g));
                this.dirsListBox.KeyDown += new System.Windows.Input.KeyEventHandler(this.filtersList_KeyDown);
                return;
            case (10):
                this.dirsLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (11):
                this.addDirButton = ((System.Windows.Controls.Button)(g));
                this.addDirButton.Click += new System.Windows.RoutedEventHandler(this.AddExtension_Click);
                return;
            case (12):
                this.removeDirButton = ((System.Windows.Controls.Button)(g));
                this.removeDirButton.Click += new System.Windows.RoutedEventHandler(this.RemoveExtension_Click);
                return;
            case (13):
                this.extensionTextBox = ((System.Windows.Controls.TextBox)(g));
                // PreviewKeyUp comes after the key is released, by which time the TextBox has
                // already taken the typed character, so the handler sees text that includes the
                // last key.
                this.extensionTextBox.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(this.newExtension_PreviewKeyUp);
                return;
            case (14):
                this.recursiveCheckBox = ((System.Windows.Controls.CheckBox)(g));
                return;
            case (15):
                this.startButton = ((System.Windows.Controls.Button)(g));
                this.startButton.Click += new System.Windows.RoutedEventHandler(this.findDupes_Click);
                return;
            case (16):
                this.stopButton = ((System.Windows.Controls.Button)(g));
                this.stopButton.Click += new System.Windows.RoutedEventHandler(this.button10_Click);
                return;
            case (17):
                this.browseButton3 = ((System.Windows.Controls.Button)(g));
                this.browseButton3.Click += new System.Windows.RoutedEventHandler(this.button6_Click);
                return;
            case (18):
                this.resultsTab = ((System.Windows.Controls.TabItem)(g));
                // GotFocus is a bubbling routed event, so this handler also runs when focus moves
                // to an element beneath this tab in the element tree, not only when the tab itself
                // takes focus.
                this.resultsTab.GotFocus += new System.Windows.RoutedEventHandler(this.AdvancedTab_GotFocus);
                return;
            case (19):
                this.resultsGrid = ((System.Windows.Controls.Grid)(g));
                return;
            case (20):
                this.resultsCountLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (21):
                this.elapsedLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (22):
                this.fileTextBox = ((System.Windows.Controls.TextBox)(g));
                return;
            case (23):
                this.sortLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (24):
                this.sortButton = ((System.Windows.Controls.Button)(g));
                this.sortButton.Click += new System.Windows.RoutedEventHandler(this.addFile_Click);
                return;
            case (25):
                this.matchSlider = ((System.Windows.Controls.Slider)(g));
                // ValueChanged passes both the old and the new value as doubles. It also fires
                // when code sets Value, not only when the user drags the thumb.
                this.matchSlider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.matchSlider_ValueChanged);
                return;
            case (26):
                this.levelSlider = ((System.Windows.Controls.Slider)(g));
                this.levelSlider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.wordWidthSlider_ValueChanged);
                return;
            case (27):
                this.excludeWordsTextBox = ((System.Windows.Controls.TextBox)(g));
                return;
            case (28):
                this.minSizeLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (29):
                this.applySizeButton = ((System.Windows.Controls.Button)(g));
                this.applySizeButton.Click += new System.Windows.RoutedEventHandler(this.excludeWordsButton_Click);
                return;
            case (30):
                this.folderFilter = ((System.Windows.Controls.TextBox)(g));
                return;
            case (31):
                this.maxSizeLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (32):
                this.openFileButton = ((System.Windows.Controls.Button)(g));
                this.openFileButton.Click += new System.Windows.RoutedEventHandler(this.additionalExtensionFiltersButton_Click);
                return;
            case (33):
                this.openFolderButton = ((System.Windows.Controls.Button)(g));
                this.openFolderButton.Click += new System.Windows.RoutedEventHandler(this.button1_Click);
                return;
            case (34):
                this.copyPathButton = ((System.Windows.Controls.Button)(g));
                this.copyPathButton.Click += new System.Windows.RoutedEventHandler(this.button2_Click);
                return;
            case (35):
                this.deleteButton2 = ((System.Windows.Controls.Button)(g));
                this.deleteButton2.Click += new System.Windows.RoutedEventHandler(this.button3_Click);
                return;
            case (36):
                this.statusLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (37):
                this.refreshButton = ((System.Windows.Controls.Button)(g));
                this.refreshButton.Click += new System.Windows.RoutedEventHandler(this.button9_Click);
                return;
            case (38):
                this.optionsGroup = ((System.Windows.Controls.GroupBox)(g));
                return;
            case (39):
                this.caseSensitiveCheckBox = ((System.Windows.Controls.CheckBox)(g));
                return;
            case (40):
                this.includeSubfolders = ((System.Windows.Controls.CheckBox)(g));
                return;
            case (41):
                this.ignoreCase = ((System.Windows.Controls.CheckBox)(g));
                return;
            case (42):
                this.hiddenCheckBox = ((System.Windows.Controls.CheckBox)(g));
                return;
            case (43):
                this.systemCheckBox = ((System.Windows.Controls.CheckBox)(g));
                return;
            case (44):
                this.sortComboBox = ((System.Windows.Controls.ComboBox)(g));
                return;
            case (45):
                this.hintTextBlock = ((System.Windows.Controls.TextBlock)(g));
                return;
            case (46):
                this.SaveSettingCheckBox = ((System.Windows.Controls.CheckBox)(g));
                // Checked and Unchecked both go to checkBox2_Checked, so that handler must read
                // IsChecked to tell on from off.
                this.SaveSettingCheckBox.Checked += new System.Windows.RoutedEventHandler(this.checkBox2_Checked);
                this.SaveSettingCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.checkBox2_Checked);
                return;
            case (47):
                this.helpButton = ((System.Windows.Controls.Button)(g));
                this.helpButton.Click += new System.Windows.RoutedEventHandler(this.button7_Click);
                return;
            case (48):
                this.advancedTab = ((System.Windows.Controls.TabItem)(g));
                return;
            case (49):
                this.progressBar = ((System.Windows.Controls.ProgressBar)(g));
                return;
            case (50):
                this.progressLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (51):
                this.filesScannedLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (52):
                this.matchesLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (53):
                this.elapsedLabel2 = ((System.Windows.Controls.Label)(g));
                return;
            case (54):
                this.etaLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (55):
                this.cancelButton = ((System.Windows.Controls.Button)(g));
                this.cancelButton.Click += new System.Windows.RoutedEventHandler(this.button11_Click);
                return;
            case (56):
                this.aboutTab = ((System.Windows.Controls.TabItem)(g));
                return;
            case (57):
                this.matchCountLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (58):
                this.checkUpdateButton = ((System.Windows.Controls.Button)(g));
                // PreviewMouseDown fires when any mouse button is pressed, before Click, which a
                // Button raises on release by default. This handler and the one on websiteButton
                // therefore act at once, even for right or middle clicks.
                this.checkUpdateButton.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(this.resultsDownButton_MouseDown);
                return;
            case (59):
                this.websiteButton = ((System.Windows.Controls.Button)(g));
                this.websiteButton.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(this.resultsUpButton_PreviewMouseDown);
                return;
            case (60):
                this.aboutLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (61):
                this.firstPathBox = ((System.Windows.Controls.TextBox)(g));
                // A TextBox raises SelectionChanged whenever the selected range or the caret
                // moves, including while text is typed, so this can run many times during one
                // edit; logTextBox's handler behaves the same way.
                this.firstPathBox.SelectionChanged += new System.Windows.RoutedEventHandler(this.firstFileBox_SelectionChanged);
                return;
            case (62):
                this.deleteLeftButton = ((System.Windows.Controls.Button)(g));
                this.deleteLeftButton.Click += new System.Windows.RoutedEventHandler(this.shortcut1Button_Click);
                return;
            case (63):
                this.copyButton = ((System.Windows.Controls.Button)(g));
                this.copyButton.Click += new System.Windows.RoutedEventHandler(this.delete1Button_Click);
                return;
            case (64):
                this.importButton = ((System.Windows.Controls.Button)(g));
                this.importButton.Click += new System.Windows.RoutedEventHandler(this.launch1Button_Click);
                return;
            case (65):
                this.includeButton = ((System.Windows.Controls.Button)(g));
                this.includeButton.Click += new System.Windows.RoutedEventHandler(this.launch2Button_Click);
                return;
            case (66):
                this.logTextBox = ((System.Windows.Controls.TextBox)(g));
                this.logTextBox.SelectionChanged += new System.Windows.RoutedEventHandler(this.secondFileBox_SelectionChanged);
                return;
            case (67):
                this.clearLogButton = ((System.Windows.Controls.Button)(g));
                this.clearLogButton.Click += new System.Windows.RoutedEventHandler(this.shortcut2Button_Click);
                return;
            case (68):
                this.archiveOptionButton = ((System.Windows.Controls.Button)(g));
                this.archiveOptionButton.Click += new System.Windows.RoutedEventHandler(this.delete2Button_Click);
                return;
            case (69):
                this.logLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (70):
                this.ignoreButton = ((System.Windows.Controls.Button)(g));
                this.ignoreButton.Click += new System.Windows.RoutedEventHandler(this.ignoreButton_Click);
                return;
            case (71):
                this.footerLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (72):
                this.firstInfoLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (73):
                this.rightFileLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (74):
                this.modeGroup = ((System.Windows.Controls.GroupBox)(g));
                return;
            case (75):
                this.exactModeRadio = ((System.Windows.Controls.RadioButton)(g));
                return;
            case (76):
                this.prefixModeRadio = ((System.Windows.Controls.RadioButton)(g));
                return;
            case (77):
                this.suffixModeRadio = ((System.Windows.Controls.RadioButton)(g));
                return;
            case (78):
                this.modeLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (79):
                this.encodingComboBox = ((System.Windows.Controls.ComboBox)(g));
                // This box and actionModeBox share FullOrMP3_SelectionChanged, which runs when
                // either selection changes and gets the box that changed as sender.
                this.encodingComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.FullOrMP3_SelectionChanged);
                return;
            case (80):
                this.encodingLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (81):
                this.actionModeBox = ((System.Windows.Controls.ComboBox)(g));
                this.actionModeBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.FullOrMP3_SelectionChanged);
                return;
            case (82):
                this.firstNameLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (83):
                this.rightInfoLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (84):
                this.compareButton = ((System.Windows.Controls.Button)(g));
                this.compareButton.Click += new System.Windows.RoutedEventHandler(this.button4_Click);
                return;
            case (85):
                this.compareLinkedButton = ((System.Windows.Controls.Button)(g));
                this.compareLinkedButton.Click += new System.Windows.RoutedEventHandler(this.button5_Click);
                return;
            case (86):
                this.compactCheckBox = ((System.Windows.Controls.CheckBox)(g));
                return;
            case (87):
                this.PositionSlider = ((System.Windows.Controls.Slider)(g));
                return;
            case (88):
                this.autoScrollCheckBox = ((System.Windows.Controls.CheckBox)(g));
                // Click, unlike Checked, is raised only when the user toggles the box with the
                // mouse or keyboard, not when code sets IsChecked, so programmatic changes skip
                // checkBox1_Checked.
                this.autoScrollCheckBox.Click += new System.Windows.RoutedEventHandler(this.checkBox1_Checked);
                return;
            case (89):
                this.pauseButton = ((System.Windows.Controls.Button)(g));
                this.pauseButton.Click += new System.Windows.RoutedEventHandler(this.button8_Click);
                return;
            case (90):
                this.deleteButton = ((System.Windows.Controls.Button)(g));
                this.deleteButton.Click += new System.Windows.RoutedEventHandler(this.Folder1Button_Click);
                return;
            case (91):
                this.clearButton = ((System.Windows.Controls.Button)(g));
                this.clearButton.Click += new System.Windows.RoutedEventHandler(this.Folder2Button_Click);
                return;
            case (92):
                this.redoButton = ((System.Windows.Controls.Button)(g));
                this.redoButton.Click += new System.Windows.RoutedEventHandler(this.button12_Click);
                return;
            case (93):
                this.exitButton = ((System.Windows.Controls.Button)(g));
                this.exitButton.Click += new System.Windows.RoutedEventHandler(this.button13_Click);
                return;
            case (94):
                this.titleLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (95):
                this.subtitleLabel = ((System.Windows.Controls.Label)(g));
                return;
            case (96):
                this.FirstToggle = ((System.Windows.Controls.Primitives.ToggleButton)(g));
                // FirstToggle and LastToggle share the same Checked and Unchecked handlers, so
                // those handlers receive either toggle as sender.
                this.FirstToggle.Checked += new System.Windows.RoutedEventHandler(this.button14_Checked);
                this.FirstToggle.Unchecked += new System.Windows.RoutedEventHandler(this.button14_Unchecked);
                return;
            case (97):
                this.leftImage = ((System.Windows.Controls.Image)(g));
                return;
            case (98):
                this.LastToggle = ((System.Windows.Controls.Primitives.ToggleButton)(g));
                this.LastToggle.Checked += new System.Windows.RoutedEventHandler(this.button14_Checked);
                this.LastToggle.Unchecked += new System.Windows.RoutedEventHandler(this.button14_Unchecked);
                return;
            case (99):
                this.iconImage = ((System.Windows.Controls.Image)(g));
                return;
            case (100):
                this.actionCombo = ((System.Windows.Controls.ComboBox)(g));
                return;
            case (101):
                this.browseButton2 = ((System.Windows.Controls.Button)(g));
                this.browseButton2.Click += new System.Windows.RoutedEventHandler(this.button16_Click);
                return;
            case (102):
                this.historyTab = ((System.Windows.Controls.TabItem)(g));
                return;
            case (103):
                this.historyGrid = ((System.Windows.Controls.Grid)(g));
                return;
            case (104):
                this.historyClearButton = ((System.Windows.Controls.Button)(g));
                this.historyClearButton.Click += new System.Windows.RoutedEventHandler(this.button122_Click);
                return;
            default:
                this.isClosing = true;
                return;
            }
        }

        /// <summary>
        /// Set once the view has been loaded, so InitializeComponent loads it only once.
        /// </summary>
        private bool isClosing;

        /// <summary>
        /// Loads the compiled view, MainWindow.xaml, into this window; the loader then calls
        /// Connect for each named element.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (this.isClosing) {
                return;
            }
            this.isClosing = true;
            System.Uri resourceLocater = new System.Uri("/DupeTrooper;component/mainwindow.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        /// <summary>
        /// Environment.GetCommandLineArgs puts the executable path in args[0], so a launch such as
        /// the exe followed by one folder path gives Length 2 and StartScan gets that folder. Any
        /// arguments after the first are ignored. The licence is then checked against one product
        /// list.
        /// </summary>
        private void CheckLicense2() {
            string[] args = Environment.GetCommandLineArgs();
            if ((args.Length > 1)) {
                StartScan(args[1]);
            } 
            // The window's verification is tested against the product list. The message appears
            // only when IsLicensed returns false.
            Licensing.Verification v = myVerification;
            string[] products = new string[] { "YOUR_PRODUCT_ID" };
            if (!v.IsLicensed(products)) {
                // Dispatcher.Invoke runs ShowLicenseMessage on the window's UI thread and blocks
                // until the user closes the box. This keeps the message on the right thread even
                // if CheckLicense2 is called from a worker thread.
                this.Dispatcher.Invoke(new Action(Window1.ShowLicenseMessage));
            } 
        }
        
        /// <summary>
        /// Shows a modal information box with only an OK button. Closing it any way returns OK, so
        /// the user's only choice is to dismiss it.
        /// </summary>
        private static void ShowLicenseMessage() {
            MessageBoxResult val = MessageBox.Show("Please provide a valid name and email address in the properties panel", "Enter Name and Email", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        
        /// <summary>
        /// Parses with the current culture. "42" gives 42, and " 42 " also gives 42 because leading
        /// and trailing white space is allowed. "4.2" or "" throws FormatException, a value above
        /// 2147483647 throws OverflowException, and null throws ArgumentNullException. Nothing here
        /// catches these, so they reach the caller.
        /// </summary>
        private static int ParseCount(string str) {
            return int.Parse(str);
        }
        
        /// <summary>
        /// Writes text such as "Currently loaded: 250". It reads entriesById on every call and
        /// touches a WPF control, so it must run on the UI thread after the collection changes.
        /// </summary>
        private void UpdateFileCountLabel() {
            this.progressLabel.Content = string.Format("Currently loaded: {0}", this.entriesById.Count);
        }
        
        /// <summary>
        /// Resets the display for a pass over every entry. With 250 entries the label reads "250",
        /// Maximum becomes 249 and Value becomes 0, so setting Value to each zero-based index fills
        /// the bar at the last entry.
        /// </summary>
        private void UpdateProgress() {
            this.progressLabel.Content = string.Format("{0}", this.entriesById.Count);
            // For 1 entry Maximum is 0, and for 0 entries it is -1. WPF coerces a Maximum below
            // Minimum up to Minimum, so an empty collection leaves an empty bar rather than
            // raising an error.
            this.progressBar.Maximum = (this.entriesById.Count - 1);
            // Setting Value after Maximum clears anything left from an earlier run. Without it, a
            // larger old value would only be clipped down to the new Maximum and the bar would
            // start full.
            this.progressBar.Value = 0d;
        }
    }
}

#pragma warning restore 1591
