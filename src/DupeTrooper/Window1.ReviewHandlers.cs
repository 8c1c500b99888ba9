/*
 * Restores the full result list once both grouping toggles are off, draws the toggle icons,
 * switches the pair labels between full paths and tags, and sends Backspace or Delete in two lists
 * to their removal handlers. button16_Click decodes the selected automatic action into a group and
 * a side. It picks that side from marker text in the two info labels, then calls one of the pair
 * handlers from the other Window1 files. It acts only if the matching button is enabled; otherwise
 * it shows a message.
 */
namespace DupeTrooper {
    public sealed partial class Window1 : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged {

        /// <summary>
        /// The restore runs only when neither toggle is checked. The slider runs in reverse, so its
        /// position is Maximum minus selectedIndex: with 10 items and selectedIndex 2, Maximum is 9
        /// and the position is 7.
        /// </summary>
        private void button14_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
        if (FirstToggle.IsChecked != true) {
            if (LastToggle.IsChecked != true) {
                anchorFileId = null;
                Items = pendingFiles;
                pendingFiles = null;
                selectedIndex = pendingGroupIndex;
                PositionSlider.Maximum = Items.Count - 1;
                PositionSlider.Minimum = 0d;
                SetSliderPosition(PositionSlider.Maximum - selectedIndex);
                UpdateImages();
            }
        }
    }
        
        /// <summary>
        /// A disabled toggle gets no image. An enabled toggle gets one of two images depending on
        /// whether it is checked, and both sides use the same two images.
        /// </summary>
        private void UpdateImages() {
        if (FirstToggle.IsEnabled) {
            if (FirstToggle.IsChecked == true) {
                leftImage.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(Analysis.EmbeddedStringTable.ReadString(5027), System.UriKind.Relative));
            }
            else {
                leftImage.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(Analysis.EmbeddedStringTable.ReadString(5136), System.UriKind.Relative));
            }
        } else {
            leftImage.Source = null;
        }
        if (LastToggle.IsEnabled) {
            if (LastToggle.IsChecked == true) {
                iconImage.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(Analysis.EmbeddedStringTable.ReadString(5027), System.UriKind.Relative));
            }
            else {
                iconImage.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(Analysis.EmbeddedStringTable.ReadString(5136), System.UriKind.Relative));
            }
        } else {
            iconImage.Source = null;
        }
    }
        
        /// <summary>
        /// A selected index of 1 shows the full path; any other index, including -1, shows the
        /// tags. The null and range guard lets UpdateComparison call this directly with null event
        /// args.
        /// </summary>
        private void FullOrMP3_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
        if (Items != null && selectedIndex < Items.Count) {
            Analysis.FileRecord record = Items[selectedIndex];
            Analysis.MediaFileEntry firstEntry = entriesById[record.FirstId];
            Analysis.MediaFileEntry secondEntry = entriesById[record.SecondId];
            firstNameLabel.Content = encodingComboBox.SelectedIndex == 1 ? firstEntry.FullKey() : firstEntry.Tags;
            rightInfoLabel.Content = actionModeBox.SelectedIndex == 1 ? secondEntry.FullKey() : secondEntry.Tags;
        }
    }
        
        /// <summary>
        /// Backspace and Delete both start the removal, which is called with null event args.
        /// </summary>
        private void dirList_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
        if (e.Key == System.Windows.Input.Key.Back || e.Key == System.Windows.Input.Key.Delete) {
            remove_Click(this, null);
        }
    }
        
        /// <summary>
        /// Handled the same way as dirList_KeyDown, but for the extension removal.
        /// </summary>
        private void filtersList_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
        if (e.Key == System.Windows.Input.Key.Back || e.Key == System.Windows.Input.Key.Delete) {
            RemoveExtension_Click(this, null);
        }
    }
        
        /// <summary>
        /// Each rule side stays -1 when neither label contains its marker. When both labels contain
        /// it, the right side wins, because its check runs second.
        /// </summary>
        private void button16_Click(object sender, System.Windows.RoutedEventArgs e) {
        int firstRuleSide = -1;
        int secondRuleSide = -1;
        if (firstInfoLabel.Content.ToString().Contains(Analysis.EmbeddedStringTable.ReadString(5268))) {
            secondRuleSide = 0;
        }
        if (rightFileLabel.Content.ToString().Contains(Analysis.EmbeddedStringTable.ReadString(5268))) {
            secondRuleSide = 1;
        }
        if (firstInfoLabel.Content.ToString().Contains(Analysis.EmbeddedStringTable.ReadString(5283))) {
            firstRuleSide = 0;
        }
        if (rightFileLabel.Content.ToString().Contains(Analysis.EmbeddedStringTable.ReadString(5283))) {
            firstRuleSide = 1;
        }
        // Only indices 0 to 11 are handled; anything else, including -1 for no selection, returns
        // quietly.
        int action = actionCombo.SelectedIndex;
        if (action < 0 || action > 11) {
            return;
        }
        // Action 6 decodes as group 1, (6/2)%2 = 1, so secondRuleSide is used, with primarySide 0
        // and secondarySide 1.
        int group = action / 4;
        int side = (action / 2) % 2 == 0 ? firstRuleSide : secondRuleSide;
        int primarySide = action % 2;
        int secondarySide = 1 - primarySide;
        System.Windows.Controls.Button primaryButton;
        System.Windows.Controls.Button secondaryButton;
        if (group == 0) {
            primaryButton = deleteLeftButton;
            secondaryButton = clearLogButton;
        }
        else if (group == 1) {
            primaryButton = compareButton;
            secondaryButton = compareLinkedButton;
        }
        else {
            primaryButton = copyButton;
            secondaryButton = archiveOptionButton;
        }
        // With side -1, neither this branch nor the next one matches, so the message is shown.
        if (side == primarySide && primaryButton.IsEnabled) {
            if (group == 0) {
                shortcut1Button_Click(null, null);
            }
            else if (group == 1) {
                button4_Click(null, null);
            }
            else {
                delete1Button_Click(null, null);
            }
            return;
        }
        if (side == secondarySide && secondaryButton.IsEnabled) {
            if (group == 0) {
                shortcut2Button_Click(null, null);
            }
            else if (group == 1) {
                button5_Click(null, null);
            }
            else {
                delete2Button_Click(null, null);
            }
            return;
        }
        // Reached when the side is -1 or the button for the chosen side is disabled.
        System.Windows.MessageBox.Show(Analysis.EmbeddedStringTable.ReadString(5294));
    }
        
        private void AdvancedTab_GotFocus(object sender, System.Windows.RoutedEventArgs e) {
        if (!advancedTabChecked) {
            Licensing.Verification verification = myVerification;
            if (!verification.IsLicensed(new string[] {
                Analysis.EmbeddedStringTable.ReadString(4237)})) {
                System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show(Analysis.EmbeddedStringTable.ReadString(5323), Analysis.EmbeddedStringTable.ReadString(5595));
            }
        }
        // The flag is set whatever the license check returns, so the check runs only on the tab's
        // first focus.
        advancedTabChecked = true;
    }
    }
}
