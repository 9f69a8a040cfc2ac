/*
 * Runs the emulator's settings dialog. Each control is filled from the shared Config object, and
 * each user change is written back to it. A matching update method then re-reads the value,
 * repaints the control and asks App to apply it to the software filter, scanlines or audio.
 * Per-system panels are found by joining a prefix to each App.systemIdent identifier, so their
 * XAML names must follow that pattern. Input remapping goes through the static Input class, which
 * the constructor wires to this window's controls and which stops polling whenever the view
 * changes or the window closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Microsoft.Win32;
using DialogResult = System.Windows.Forms.DialogResult;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

namespace QuaroLor {
    public partial class SettingsWindow : Window {
        /// <summary>
        /// Owner window; it is told about language changes, about the state-change event forwarded
        /// by unpauseEmulation, and about this window closing.
        /// </summary>
        MainWindow parentWindow;
        /// <summary>
        /// Source of every label text; setNewLang switches it to another language file in place, so
        /// other holders of the same object see the change too.
        /// </summary>
        Language lang;
        /// <summary>
        /// Settings store that is the single source of truth here: set handlers write to it, and
        /// update methods read back from it rather than trusting control state.
        /// </summary>
        Config cfg;
        /// <summary>
        /// Receives updateSwFilter, updateScanline and updateAudio calls so that changes take
        /// effect immediately, and is handed to Cart and Input.
        /// </summary>
        App app;

        /// <summary>
        /// Order matters: prepareLoadSubMenu runs first so that SNES-only areas are hidden before
        /// anything fills them. Each update call also pushes the stored value to App, so opening
        /// the window re-applies the current filter, scanline and audio settings once.
        /// </summary>
        public SettingsWindow(MainWindow parent, App app, Language lang, Config cfg) {
            InitializeComponent();
            this.app = app;
            this.lang = lang;
            this.cfg = cfg;
            this.parentWindow = parent;
            // Currently this only collapses the SNES audio frequency area when no SNES system is
            // initialized.
            prepareLoadSubMenu(); // enable/disable some settings depending on loaded rom
            // Fills labels and path boxes; SNES path controls are only touched when SNES is
            // initialized, matching the guard in prepareLoadSubMenu.
            translate();
            prepareLanguageBox();
            updateBrightnessSlider();
            updateContrastSlider();
            updateGammaSlider();
            updateScanlineSlider();
            updateScanline();
            updateSmsUnit();
            updateSmsBiosUsage();
            updateNtscCable();
            updateNtscMerge();
            updateVolumeSlider();
            updateFrequencySlider();
            // prepare input control
            Input.app = app;
            // Input keeps these references in static fields, so they must be set before any input
            // view is prepared; selectInputGui calls into Input and relies on them.
            Input.buttonEmpty = InputEmpty;
            Input.gridMap = InputMap;
            Input.comboDevices = InputBox;
            Input.textMap = InputGuiTxt;
            Input.comboPort1 = InputPort1Box;
            Input.comboPort2 = InputPort2Box;
            // Runs last because it creates selector items whose Selected handlers call into the
            // Input references assigned above.
            prepareGuiSelector();
        }

        /// <summary>
        /// Creates three parallel combo items for each system identifier, one each for the input,
        /// option and path selectors. Item names are the identifier prefixed with "Input", "Option"
        /// or "Path". The counter i only marks the first system, whose option and path items start
        /// selected; input items start unselected.
        /// </summary>
        private void prepareGuiSelector() {
            ComboBoxItem cbi;
            uint i = 0;
            foreach (KeyValuePair<Cart._System, String> id in App.systemIdent) {
                // Input Gui Selector
                cbi = new ComboBoxItem();
                cbi.Content = id.Value;
                cbi.Name = "Input" + id.Value;
                cbi.Selected += new RoutedEventHandler(selectInputGui);
                InputGuiSelector.Items.Add(cbi);
                // Option Gui Selector
                cbi = new ComboBoxItem();
                cbi.Content = id.Value;
                cbi.Name = "Option" + id.Value;
                cbi.Selected += new RoutedEventHandler(selectOptionGui);
                // Preselecting the first system's item makes selectOptionGui run once, so exactly
                // one option panel is visible at the start.
                if (i == 0) cbi.IsSelected = true;
                OptionGuiSelector.Items.Add(cbi);
                // Path Gui Selector
                cbi = new ComboBoxItem();
                cbi.Content = id.Value;
                cbi.Name = "Path" + id.Value;
                cbi.Selected += new RoutedEventHandler(selectPathGui);
                if (i == 0) cbi.IsSelected = true;
                PathGuiSelector.Items.Add(cbi);
                i += 1;
            }
        }

        /// <summary>
        /// Hides areas whose controls depend on a system that is not loaded. Other methods such as
        /// updateFrequencySlider and translate skip those same controls, so any rule added here
        /// needs a matching guard there.
        /// </summary>
        private void prepareLoadSubMenu() {
            // add your rule, which settings should enabled/disabled depending on loaded rom here
            if (!App.isSystemInitialized(Cart._System.SNES)) {
                snesAudioFrequencyArea.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets every visible text from the current language and re-renders each path box from
        /// Config. An empty stored path is shown as the "app_path" text for folders or the
        /// "no_bios" text for BIOS files. For example, after clearPath empties sms_path_jp_bios,
        /// the box shows the no_bios string. Because of this, every path change ends with a call
        /// back to translate.
        /// </summary>
        public void translate() {
            set_input.Content       = lang.get("set_input");
            adjust_video.Content    = lang.get("adjust_video");
            adjust_audio.Content    = lang.get("adjust_audio");
            set_options.Content     = lang.get("options");
            set_paths.Content       = lang.get("set_paths");

            // audio
            AudioGuiVolume.Text                     = lang.get("volume");
            AudioGuiVolumeDefault.Content           = lang.get("default");
            smsAudioGuiFrequencyDefault.Content     = lang.get("default");
            snesAudioGuiFrequencyDefault.Content    = lang.get("default");

            // video
            VideoGuiBrightness.Text         = lang.get("brightness");
            VideoGuiBrightnessDefault.Content = lang.get("default");
            VideoGuiContrast.Text           = lang.get("contrast");
            AudioGuiContrastDefault.Content = lang.get("default");
            VideoGuiGama.Text               = lang.get("gamma");
            VideoGuiGammaDefault.Content    = lang.get("default");
            VideoGuiNtscMerge.Content       = lang.get("ntsc_merge");
            VideoGuiNtscMerge.ToolTip       = lang.get("ntsc_merge_fields");

            // path
            if (App.isSystemInitialized(Cart._System.SNES)) {
                PathGuiSnesRom.Text             = lang.get("rom_path");
                // Empty string means no custom folder is set; the box shows the localized
                // application-path text instead of a blank.
                PathGuiSnesRomBox.Text          = cfg.get<String>("snes_path_rom")       == "" ? lang.get("app_path") : cfg.get<String>("snes_path_rom");
                PathGuiSnesRomDefault.Content   = lang.get("default");
                PathGuiSnesRomSelect.Content    = lang.get("select");
                PathGuiSnesSram.Text            = lang.get("sram_path");
                PathGuiSnesSramBox.Text         = cfg.get<String>("snes_path_sram")      == "" ? lang.get("app_path") : cfg.get<String>("snes_path_sram");
                PathGuiSnesSramDefault.Content  = lang.get("default");
                PathGuiSnesSramSelect.Content   = lang.get("select");
                PathGuiSnesSavestate.Text         = lang.get("state_path");
                PathGuiSnesSavestateBox.Text      = cfg.get<String>("snes_path_savestate") == "" ? lang.get("app_path") : cfg.get<String>("snes_path_savestate");
                PathGuiSnesSavestateDefault.Content = lang.get("default");
                PathGuiSnesSavestateSelect.Content  = lang.get("select");
                PathGuiSnesCheat.Text           = lang.get("cheat_path");
                PathGuiSnesCheatBox.Text        = cfg.get<String>("snes_path_cheat")     == "" ? lang.get("app_path") : cfg.get<String>("snes_path_cheat");
                PathGuiSnesCheatDefault.Content = lang.get("default");
                PathGuiSnesCheatSelect.Content  = lang.get("select");
                PathGuiSnesSufami.Text          = lang.get("st_bios");
                // BIOS entries use "no_bios" rather than "app_path" for the empty case, because no
                // file is the default.
                PathGuiSnesSufamiBox.Text       = cfg.get<String>("snes_path_sufami_turbo_bios") == "" ? lang.get("no_bios") : cfg.get<String>("snes_path_sufami_turbo_bios");
                PathGuiSnesSufamiDefault.Content = lang.get("default");
                PathGuiSnesSufamiSelect.Content = lang.get("select");
                PathGuiSnesBsx.Text             = lang.get("bsx_bios");
                PathGuiSnesBsxBox.Text          = cfg.get<String>("snes_path_bsx_bios") == "" ? lang.get("no_bios") : cfg.get<String>("snes_path_bsx_bios");
                PathGuiSnesBsxDefault.Content   = lang.get("default");
                PathGuiSnesBsxSelect.Content    = lang.get("select");
            }

            PathGuiSmsRom.Text              = lang.get("rom_path");
            PathGuiSmsRomBox.Text           = cfg.get<String>("sms_path_rom")   == "" ? lang.get("app_path") : cfg.get<String>("sms_path_rom");
            PathGuiSmsRomDefault.Content    = lang.get("default");
            PathGuiSmsRomSelect.Content     = lang.get("select");
            PathGuiSmsSram.Text             = lang.get("sram_path");
            PathGuiSmsSramBox.Text          = cfg.get<String>("sms_path_sram")  == "" ? lang.get("app_path") : cfg.get<String>("sms_path_sram");
            PathGuiSmsSramDefault.Content   = lang.get("default");
            PathGuiSmsSramSelect.Content    = lang.get("select");
            PathGuiSmsSavestate.Text        = lang.get("state_path");
            PathGuiSmsSavestateBox.Text     = cfg.get<String>("sms_path_savestate") == "" ? lang.get("app_path") : cfg.get<String>("sms_path_savestate");
            PathGuiSmsSavestateDefault.Content = lang.get("default");
            PathGuiSmsSavestateSelect.Content  = lang.get("select");
            PathGuiSmsCheat.Text            = lang.get("cheat_path");
            PathGuiSmsCheatBox.Text         = cfg.get<String>("sms_path_cheat") == "" ? lang.get("app_path") : cfg.get<String>("sms_path_cheat");
            PathGuiSmsCheatDefault.Content  = lang.get("default");
            PathGuiSmsCheatSelect.Content   = lang.get("select");
            PathGuiSmsBiosJp.Text           = lang.get("sms_bios_jp");
            PathGuiSmsBiosJpBox.Text        = cfg.get<String>("sms_path_jp_bios") == "" ? lang.get("no_bios") : cfg.get<String>("sms_path_jp_bios");
            PathGuiSmsBiosJpDefault.Content = lang.get("default");
            PathGuiSmsBiosJpSelect.Content  = lang.get("select");
            PathGuiSmsBiosUs.Text           = lang.get("sms_bios_us");
            PathGuiSmsBiosUsBox.Text        = cfg.get<String>("sms_path_us_bios") == "" ? lang.get("no_bios") : cfg.get<String>("sms_path_us_bios");
            PathGuiSmsBiosUsDefault.Content = lang.get("default");
            PathGuiSmsBiosUsSelect.Content  = lang.get("select");

            // options
            OptionGuiLanguage.Text          = lang.get("language");
            OptionGuiSmsUnit.Text           = lang.get("sms_unit");
            OptionGuiSmsUseBiosCheck.Content = lang.get("sms_use_bios");

            // input
            InputEmpty.Content              = lang.get("empty");
            InputNone.Content               = lang.get("none");
            InputGuiTxt.Text                = lang.get("register_input");
        }

        // EVENTS

        private void unpauseEmulation(Object sender, EventArgs e) {
            parentWindow._StateChanged(sender, e);
        }

        /// <summary>
        /// Lists every .xml file in the language folder as a selectable item. The entry whose file
        /// name equals the stored language_file starts selected. If the folder has no matching
        /// files, the list stays empty.
        /// </summary>
        private void prepareLanguageBox() {
            OptionGuiLanguageList.Items.Clear();
            String path = App.APP_DIR + App.LANGUAGE_DIR;
            String[] arr = Directory.GetFiles(path, "*.xml");
            if (arr.Count() == 0) {
                return;
            }
            String file = "";
            ListBoxItem lbi;
            foreach (String x in arr) {
                file = Path.GetFileName(x);
                lbi = new ListBoxItem();
                if (file == cfg.get<String>("language_file"))
                    lbi.IsSelected = true;
                // Drops the last four characters; for example, "english.xml" is shown as
                // "english". setNewLang adds ".xml" back, so the displayed text must stay the bare
                // file name.
                file = file.Substring(0, file.Length - 4); // cut .xml
                lbi.Content = file;
                lbi.Style = this.FindResource("lbi") as Style;
                lbi.Selected += new RoutedEventHandler(setNewLang);
                OptionGuiLanguageList.Items.Add(lbi);
            }
        }

        /// <summary>
        /// Rebuilds the file name from the displayed text, stores it, loads that language, and asks
        /// the owner to re-translate all windows.
        /// </summary>
        private void setNewLang(Object sender, RoutedEventArgs e) {
            ListBoxItem lbi = (ListBoxItem)sender;
            cfg.set<String>("language_file", lbi.Content + ".xml");
            lang.setLang(lbi.Content + ".xml");
            parentWindow.translateAll();
        }

        /// <summary>
        /// Collapses every settings page; selectView calls it first so that at most one page is
        /// visible afterwards.
        /// </summary>
        private void disableAllSettings() {
            InputGui.Visibility = Visibility.Collapsed;
            CheatsGui.Visibility = Visibility.Collapsed;
            PathGui.Visibility = Visibility.Collapsed;
            AudioGui.Visibility = Visibility.Collapsed;
            VideoGui.Visibility = Visibility.Collapsed;
            OptionGui.Visibility = Visibility.Collapsed;
        }

        // LEFT MENU EVENTS

        public void selectView(Object sender, RoutedEventArgs e) {
            Input.endAllPolling();
            String name;
            if (sender.GetType() == typeof(MenuItem))
                name = ((MenuItem)sender).Name;
            else if (sender.GetType() == typeof(ListViewItem))
                name = ((ListViewItem)sender).Name;
            else return;

            disableAllSettings();
            switch (name) {
                case "set_input":
                    Selector.SelectedItem = set_input;
                    InputGui.Visibility = Visibility.Visible;
                    break;
                case "set_paths":
                    Selector.SelectedItem = set_paths;
                    PathGui.Visibility = Visibility.Visible;
                    break;
                case "set_cheats":
                    Selector.SelectedItem = set_cheats;
                    CheatsGui.Visibility = Visibility.Visible;
                    break;
                case "adjust_audio":
                    Selector.SelectedItem = adjust_audio;
                    AudioGui.Visibility = Visibility.Visible;
                    break;
                case "adjust_video":
                    Selector.SelectedItem = adjust_video;
                    VideoGui.Visibility = Visibility.Visible;
                    break;
                case "set_options":
                    Selector.SelectedItem = set_options;
                    OptionGui.Visibility = Visibility.Visible;
                    break;
            }
            // Returns focus to the left list so keyboard navigation continues there after a menu
            // click.
            Selector.Focus();
        }

        /// <summary>
        /// Stops input polling before the owner drops its reference to this window, so no polling
        /// outlives the window.
        /// </summary>
        private void Window_Closed(Object sender, EventArgs e) {
            Input.endAllPolling();
            parentWindow.destroySettingsWindow();
            parentWindow.ShowActivated = true;
        }

        /// <summary>
        /// Maps each Default button name to its Config key and stores an empty string, which
        /// translate renders as the placeholder text. An unknown button name changes nothing but
        /// still refreshes the texts.
        /// </summary>
        private void clearPath(Object sender, RoutedEventArgs e) {
            Button b = (Button)sender;
            switch (b.Name) {
                case "PathGuiSmsRomDefault":
                    cfg.set<String>("sms_path_rom", ""); break;
                case "PathGuiSmsSramDefault":
                    cfg.set<String>("sms_path_sram", ""); break;
                case "PathGuiSmsSavestateDefault":
                    cfg.set<String>("sms_path_savestate", ""); break;
                case "PathGuiSmsCheatDefault":
                    cfg.set<String>("sms_path_cheat", ""); break;
                case "PathGuiSmsBiosJpDefault":
                    cfg.set<String>("sms_path_jp_bios", ""); break;
                case "PathGuiSmsBiosUsDefault":
                    cfg.set<String>("sms_path_us_bios", ""); break;
                case "PathGuiSnesRomDefault":
                    cfg.set<String>("snes_path_rom", ""); break;
                case "PathGuiSnesSramDefault":
                    cfg.set<String>("snes_path_sram", ""); break;
                case "PathGuiSnesSavestateDefault":
                    cfg.set<String>("snes_path_savestate", ""); break;
                case "PathGuiSnesCheatDefault":
                    cfg.set<String>("snes_path_cheat", ""); break;
                case "PathGuiSnesSufamiDefault":
                    cfg.set<String>("snes_path_sufami_turbo_bios", ""); break;
                case "PathGuiSnesBsxDefault":
                    cfg.set<String>("snes_path_bsx_bios", ""); break;
            }
            translate();
        }

        /// <summary>
        /// Shows only the StackPanel named "PathGui" plus the selected identifier and collapses the
        /// others. Each system identifier must have such a panel, because the cast result is used
        /// without a null check.
        /// </summary>
        private void selectPathGui(Object sender, RoutedEventArgs e) {
            ComboBoxItem cbi = (ComboBoxItem)sender;
            String gui = cbi.Content.ToString();
            String guiName;
            StackPanel panel;
            foreach (KeyValuePair<Cart._System, String> id in App.systemIdent) {
                guiName = "PathGui" + id.Value;
                panel = (StackPanel)this.FindName(guiName); // notice "this"
                panel.Visibility = Visibility.Collapsed;
                if (id.Value == gui) {
                    panel.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Same scheme as selectPathGui, using panels named "OptionGui" plus the identifier.
        /// </summary>
        private void selectOptionGui(Object sender, RoutedEventArgs e) {
            ComboBoxItem cbi = (ComboBoxItem)sender;
            String gui = cbi.Content.ToString();
            String guiName;
            StackPanel panel;
            foreach (KeyValuePair<Cart._System, String> id in App.systemIdent) {
                guiName = "OptionGui" + id.Value;
                panel = (StackPanel)this.FindName(guiName); // notice "this"
                panel.Visibility = Visibility.Collapsed;
                if (id.Value == gui) {
                    panel.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Prepares the input mapping view for the system whose identifier matches the item's text.
        /// InputBox is null while the XAML is still being built, so early selection events are
        /// ignored. Input.clearUI is only reached when no identifier matches.
        /// </summary>
        private void selectInputGui(Object sender, RoutedEventArgs e) {
            if (InputBox == null) return; 
            ComboBoxItem cbi = (ComboBoxItem)sender;
            String gui = cbi.Content.ToString();
            foreach (KeyValuePair<Cart._System, String> id in App.systemIdent) {
                if (id.Value == gui) {
                    Input.getInputByIdent(id.Key).prepare();
                    return;
                }
            }
            Input.clearUI();
        }

        /// <summary>
        /// Starts remapping one row on a double-click over a cell's content element; clicks on
        /// headers or empty grid areas fail the parent check. SelectedIndex is only cast to uint
        /// when exactly one row is selected, so the -1 "no selection" value never reaches
        /// Input.MAP.
        /// </summary>
        private void remapInput(Object sender, MouseButtonEventArgs e) {
            IInputElement target = e.MouseDevice.DirectlyOver;
            // only dblclick on the descr. fields are registered
            if (target == null || !(target is System.Windows.FrameworkElement) || !(((System.Windows.FrameworkElement)target).Parent is DataGridCell)) return;

            DataGrid lv = sender as DataGrid;
            if (lv == null || lv.SelectedItems == null) return;

            if (lv.SelectedItems.Count == 1) {
                Input.MAP((uint)lv.SelectedIndex);
            }
        }

        /// <summary>
        /// Clears the current mapping through Input; the Input class decides what gets removed.
        /// </summary>
        private void unmapDevice(Object sender, RoutedEventArgs e) {
            Input.UNMAP();
            return;
        }

        /// <summary>
        /// Lets the user pick a folder for a ROM, SRAM, savestate or cheat path. The button name
        /// chooses the Config key, and the stored value seeds the dialog. An empty value starts the
        /// dialog at App.APP_DIR. Only an OK result is saved, after which translate redraws the
        /// boxes.
        /// </summary>
        private void setPath(Object sender, RoutedEventArgs e) {
            String path = "";
            String key = "";
            Button b = (Button)sender;
            switch (b.Name) {
                case "PathGuiSmsRomSelect":
                    key = "sms_path_rom";
                    path = cfg.get<String>(key);
                    break;
                case "PathGuiSmsSramSelect":
                    key = "sms_path_sram";
                    path = cfg.get<String>(key);
                    break;
                case "PathGuiSmsSavestateSelect":
                    key = "sms_path_savestate";
                    path = cfg.get<String>(key);
                    break;
                case "PathGuiSmsCheatSelect":
                    key = "sms_path_cheat";
                    path = cfg.get<String>(key);
                    break;
                case "PathGuiSnesRomSelect":
                    key = "snes_path_rom";
                    path = cfg.get<String>(key);
                    break;
                case "PathGuiSnesSramSelect":
                    key = "snes_path_sram";
                    path = cfg.get<String>(key);
                    break;
                case "PathGuiSnesSavestateSelect":
                    key = "snes_path_savestate";
                    path = cfg.get<String>(key);
                    break;
                case "PathGuiSnesCheatSelect":
                    key = "snes_path_cheat";
                    path = cfg.get<String>(key);
                    break;
            }
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            DialogResult result = System.Windows.Forms.DialogResult.None;
            try {
                dialog.SelectedPath = (path == "" ? App.APP_DIR : path);
                result = dialog.ShowDialog();
            } catch {
                dialog.SelectedPath = path;
                result = dialog.ShowDialog();
            }
            if (result == System.Windows.Forms.DialogResult.OK) {
                cfg.set<String>(key, dialog.SelectedPath);
                translate();
            }
        }

        /// <summary>
        /// Picks a BIOS file and validates it with a fresh Cart before storing it. Cancelling the
        /// dialog returns before any change. A file that fails its test shows the invalid_bios
        /// error and leaves Config untouched.
        /// </summary>
        private void setFile(Object sender, RoutedEventArgs e) {
            String key = "";
            Button b = (Button)sender;
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = ".*";
            dialog.InitialDirectory = App.APP_DIR;
            dialog.Filter = "all (*.*) | *.*";
            if (dialog.ShowDialog() != true) return;

            Cart cart = new Cart(app, cfg, lang);
            switch (b.Name) {
                case "PathGuiSnesSufamiSelect":
                    key = "snes_path_sufami_turbo_bios";
                    if (!cart.testFile(Cart._System.SNES, dialog.FileName, Header.Type.SNES_STROM_BIOS)) {
                        app.showError(lang.get("invalid_bios"));
                        return;
                    }
                    break;
                case "PathGuiSnesBsxSelect":
                    key = "snes_path_bsx_bios";
                    if (!cart.testFile(Cart._System.SNES, dialog.FileName, Header.Type.SNES_BSXROM_BIOS)) {
                        app.showError(lang.get("invalid_bios"));
                        return;
                    }
                    break;
                case "PathGuiSmsBiosJpSelect":
                    key = "sms_path_jp_bios";
                    // The Japanese slot needs an SMS BIOS whose region reads as JAPAN. The US slot
                    // below accepts any other region, so a file tagged with a European region is
                    // accepted there.
                    if (!(cart.testFile(Cart._System.SMS, dialog.FileName, Header.Type.SMS_BIOS) && cart.getRegion() == Header.Region.JAPAN)) {
                        app.showError(lang.get("invalid_bios"));
                        return;
                    }
                    break;
                case "PathGuiSmsBiosUsSelect":
                    key = "sms_path_us_bios";
                    if (!(cart.testFile(Cart._System.SMS, dialog.FileName, Header.Type.SMS_BIOS) && cart.getRegion() != Header.Region.JAPAN)) {
                        app.showError(lang.get("invalid_bios"));
                        return;
                    }
                    break;
            }

            // Reached only after the matching case has validated the file, so the stored path
            // always points to a file that passed testFile.
            cfg.set<String>(key, dialog.FileName);
            translate();
        }

        /// <summary>
        /// Stores 0 for the first unit radio button and 1 for the second.
        /// </summary>
        private void setSmsUnit(Object sender, RoutedEventArgs e) {
            RadioButton rb = (RadioButton)sender;

            switch (rb.Name) {
                case "OptionGuiSmsUnit1":
                    cfg.set<int>("sms_unit", 0);
                    break;
                case "OptionGuiSmsUnit2":
                    cfg.set<int>("sms_unit", 1);
                    break;
            }
        }

        /// <summary>
        /// Values other than 0 or 1 leave both radio buttons unchecked.
        /// </summary>
        private void updateSmsUnit() {
            int value = cfg.get<int>("sms_unit");
            switch (value) {
                case 0:
                    OptionGuiSmsUnit1.IsChecked = true;
                    break;
                case 1:
                    OptionGuiSmsUnit2.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Flips the stored flag, then reads it back so the checkbox reflects Config rather than
        /// its own click state.
        /// </summary>
        private void useSmsBios(Object sender, RoutedEventArgs e) {
            cfg.toggle("sms_use_bios");
            updateSmsBiosUsage();
        }

        private void updateSmsBiosUsage() {
            bool value = cfg.get<bool>("sms_use_bios");
            OptionGuiSmsUseBiosCheck.IsChecked = value;
        }

        /// <summary>
        /// Slider values are truncated to int before storage; updateBrightnessSlider then redraws
        /// from the stored value.
        /// </summary>
        private void setBrightnessSlider(Object sender, RoutedEventArgs e) {
            Slider s = (Slider)sender;
            cfg.set<int>("video_brightness", (int)s.Value);
            updateBrightnessSlider();
        }

        /// <summary>
        /// Stored brightness is offset by 100 for display; for example, a stored 100 shows as 0 and
        /// a stored 130 shows as 30. The slider itself uses the stored scale.
        /// </summary>
        private void updateBrightnessSlider() {
            int brightness = cfg.get<int>("video_brightness");
            VideoGuiBrightnessBox.Text = Convert.ToString(brightness - 100);
            VideoGuiBrightnessSlider.Value = brightness;
            app.updateSwFilter();
        }

        private void setBrightnessDefault(Object sender, RoutedEventArgs e) {
            cfg.init("video_brightness");
            updateBrightnessSlider();
        }

        /// <summary>
        /// Contrast is stored and shown on the same scale as the slider, with no offset.
        /// </summary>
        private void setContrastSlider(Object sender, RoutedEventArgs e) {
            Slider s = (Slider)sender;
            cfg.set<int>("video_contrast", (int)s.Value);
            updateContrastSlider();
        }

        private void updateContrastSlider() {
            int contrast = cfg.get<int>("video_contrast");
            VideoGuiContrastBox.Text = Convert.ToString(contrast);
            VideoGuiContrastSlider.Value = contrast;
            app.updateSwFilter();
        }

        private void setContrastDefault(Object sender, RoutedEventArgs e) {
            cfg.init("video_contrast");
            updateContrastSlider();
        }

        /// <summary>
        /// The slider runs 50 below the stored value; for example, slider 50 stores 100.
        /// </summary>
        private void setGammaSlider(Object sender, RoutedEventArgs e) {
            Slider s = (Slider)sender;
            cfg.set<int>("video_gamma", (int)s.Value + 50);
            updateGammaSlider();
        }

        /// <summary>
        /// Reverses the offset for the slider and shows the stored value divided by 100. For
        /// example, stored 150 puts the slider at 100 and shows "1.5" (the separator follows the
        /// current culture).
        /// </summary>
        private void updateGammaSlider() {
            int gamma = cfg.get<int>("video_gamma");
            VideoGuiGammaBox.Text = Convert.ToString(gamma / 100d);
            VideoGuiGammaSlider.Value = gamma - 50;
            app.updateSwFilter();
        }

        private void setGammaDefault(Object sender, RoutedEventArgs e) {
            cfg.init("video_gamma");
            updateGammaSlider();
        }

        private void setScanlineSlider(Object sender, RoutedEventArgs e) {
            Slider s = (Slider)sender;
            cfg.set<int>("video_scanline_intensity", (int)s.Value);
            updateScanlineSlider();
        }

        /// <summary>
        /// Intensity is shown as a percentage; applying it is left to app.updateScanline, which
        /// also runs from updateScanline.
        /// </summary>
        private void updateScanlineSlider() {
            int scanlines = cfg.get<int>("video_scanline_intensity");
            VideoGuiScanlinesBox.Text = Convert.ToString(scanlines) + " %";
            VideoGuiScanlinesSlider.Value = scanlines;
            app.updateScanline();
        }

        /// <summary>
        /// Stores the checkbox state, then updateScanline enables or disables the intensity slider
        /// to match.
        /// </summary>
        private void enableScanline(Object sender, RoutedEventArgs e) {
            CheckBox chk = (CheckBox)sender;
            cfg.set<bool>("video_scanlines", (bool)chk.IsChecked);
            updateScanline();
        }

        private void updateScanline() {
            bool enabled = cfg.get<bool>("video_scanlines");
            VideoGuiScanlinesSlider.IsEnabled = enabled;
            VideoGuiScanlinesActive.IsChecked = enabled;
            app.updateScanline();
        }

        /// <summary>
        /// Cable choice is stored as 0 for AV, 1 for S-Video and 2 for RGB; updateNtscCable maps
        /// these numbers back to the radio buttons.
        /// </summary>
        private void setNtscCable(Object sender, RoutedEventArgs e) {
            RadioButton rb = (RadioButton)sender;
            switch (rb.Name) {
                case "VideoGuiNtscAv":
                    cfg.set<int>("ntsc_filter", 0);
                    break;
                case "VideoGuiNtscSvideo":
                    cfg.set<int>("ntsc_filter", 1);
                    break;
                case "VideoGuiNtscRgb":
                    cfg.set<int>("ntsc_filter", 2);
                    break;
            }
            updateNtscCable();
        }

        /// <summary>
        /// Values outside 0 to 2 check no radio button, but the filter is still refreshed.
        /// </summary>
        private void updateNtscCable() {
            int filter = cfg.get<int>("ntsc_filter");
            switch (filter) {
                case 0:
                    VideoGuiNtscAv.IsChecked = true;
                    break;
                case 1:
                    VideoGuiNtscSvideo.IsChecked = true;
                    break;
                case 2:
                    VideoGuiNtscRgb.IsChecked = true;
                    break;
            }
            app.updateSwFilter();
        }

        /// <summary>
        /// Toggles in Config and rereads, as useSmsBios does, so the checkbox state cannot drift
        /// from the stored flag.
        /// </summary>
        private void setNtscMerge(Object sender, RoutedEventArgs e) {
            cfg.toggle("ntsc_filter_merge");
            updateNtscMerge();
        }

        private void updateNtscMerge() {
            bool merge = cfg.get<bool>("ntsc_filter_merge");
            VideoGuiNtscMerge.IsChecked = merge;
            app.updateSwFilter();
        }

        private void setVolumeSlider(Object sender, RoutedEventArgs e) {
            Slider s = (Slider)sender;
            cfg.set<int>("audio_volume", (int)s.Value);
            updateVolumeSlider();
        }

        /// <summary>
        /// Volume is shown as a percentage on the slider's own scale, and App re-applies audio
        /// settings each time.
        /// </summary>
        private void updateVolumeSlider() {
            int volume = cfg.get<int>("audio_volume");
            AudioGuiVolumeBox.Text = Convert.ToString(volume) + " %";
            AudioGuiVolumeSlider.Value = volume;
            app.updateAudio();
        }

        private void setVolumeDefault(Object sender, RoutedEventArgs e) {
            cfg.init("audio_volume");
            updateVolumeSlider();
        }

        /// <summary>
        /// The slider's name selects the Config key: a slider named identifier +
        /// "AudioGuiFrequencySlider" writes identifier + "_audio_frequency". A slider matching no
        /// identifier stores nothing, and all frequency controls are still redrawn.
        /// </summary>
        private void setFrequencySlider(Object sender, RoutedEventArgs e) {
            Slider s = (Slider)sender;
            foreach (KeyValuePair<Cart._System, String> id in App.systemIdent) {
                if ((id.Value + "AudioGuiFrequencySlider") == s.Name) {
                    cfg.set<int>(id.Value + "_audio_frequency", (int)s.Value);
                    break;
                }
            }
            updateFrequencySlider();
        }

        /// <summary>
        /// Displays each frequency 300 below its stored value; for example, a stored 300 shows "0
        /// Hz". SNES controls are only touched when SNES is initialized, since prepareLoadSubMenu
        /// hides them otherwise.
        /// </summary>
        private void updateFrequencySlider() {
            int freq = cfg.get<int>("sms_audio_frequency");
            smsAudioGuiFrequencyBox.Text = Convert.ToString(freq - 300) + " Hz";
            smsAudioGuiFrequencySlider.Value = freq;
            if (App.isSystemInitialized(Cart._System.SNES)) {
                freq = cfg.get<int>("snes_audio_frequency");
                snesAudioGuiFrequencyBox.Text = Convert.ToString(freq - 300) + " Hz";
                snesAudioGuiFrequencySlider.Value = freq;
            }
            app.updateAudio();
        }

        /// <summary>
        /// Uses the same name-to-key scheme as setFrequencySlider, matching
        /// "AudioGuiFrequencyDefault" button names, and re-initializes only that system's frequency
        /// key.
        /// </summary>
        private void setFrequencyDefault(Object sender, RoutedEventArgs e) {
            Button b = (Button)sender;
            foreach (KeyValuePair<Cart._System, String> id in App.systemIdent) {
                if ((id.Value + "AudioGuiFrequencyDefault") == b.Name) {
                    cfg.init(id.Value + "_audio_frequency");
                    break;
                }
            }
            updateFrequencySlider();
        }
    }
}
