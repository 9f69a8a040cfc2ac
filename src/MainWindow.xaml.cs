/*
 * Main window of the emulator front end: it builds menu entries from the lists held by Config,
 * shows each setting as a check icon, and passes user actions on to App (loading ROMs, power,
 * reset, unload, video, audio and speed updates). Many settings are saved as the index of the
 * clicked item in its submenu, and the matching update method walks that submenu again to check
 * the item at that index. Because of this, the constructor must generate the lists before
 * setConfig runs. Emulation pauses when the window is deactivated or minimized and resumes on
 * activation or restore. The settings and loader windows are reused through fields that are set
 * back to null when each window goes away.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace QuaroLor
{
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Win32 system-command message and two of its command codes, compared against in Hook.
		/// </summary>
		private const int WM_SYSCOMMAND = 0x0112;

		private const int SC_SCREENSAVE = 0xF140;

		private const int SC_MONITORPOWER = 0xF170;

		private SettingsWindow settingswindow;

		private LoaderWindow loaderwindow;

		private App app;

		private Config cfg;

		private Language lang;

		private Recent recent;

		private Resolution resolution;

		/// <summary>
		/// Set to true only when handleFullscreen leaves fullscreen. It is cleared on entering
		/// fullscreen and by updateWindowsResolution, and is read through BackFromFullscreen.
		/// </summary>
		private bool FromFullscreen;

		/// <summary>
		/// Selects which measurement getDim returns.
		/// </summary>
		public enum DimType
		{
			WORK_AREA_WIDTH,
			WORK_AREA_HEIGHT,
			WINDOW_BORDER_WIDTH,
			WINDOW_CAPTION_AND_BORDER_HEIGT
		}

		/// <summary>
		/// Passed to updateVisibillity to switch the menus between the cart-loaded and
		/// cart-unloaded states.
		/// </summary>
		public enum ItemVisibillity
		{
			LOAD,
			UNLOAD
		}
		public bool BackFromFullscreen()
		{
			return FromFullscreen;
		}
		public MainWindow(App _app, Config _cfg, Language _lang)
		{
			InitializeComponent();
			settingswindow = null;
			app = _app;
			cfg = _cfg;
			lang = _lang;
			// Menu lists are built before setConfig because its update methods check items by
			// index in these generated submenus. The resizeWindow call made through
			// updateWindowsResolution also needs the Resolution created in generateResolutionList.
			generateRecentList();
			generateResolutionList();
			generateSpeedList();
			prepareLoadSubMenu();
			setConfig();
			translate();
			FromFullscreen = false;
			// The window handle exists only after SourceInitialized, so the message hook can only
			// be attached here.
			SourceInitialized += delegate (object sender, EventArgs e)
			{
				HwndSource hwndSource = (HwndSource)PresentationSource.FromVisual(this);
				hwndSource.AddHook(Hook);
			};
		}

		/// <summary>
		/// Marks screensaver and monitor-power system commands as handled so they are not carried
		/// out while this window receives them. All other messages pass through untouched. The low
		/// four bits of wParam are masked off before comparing, so 0xF142 becomes 0xF140 and still
		/// matches SC_SCREENSAVE. The return value is always zero; the handled flag is what
		/// decides.
		/// </summary>
		private static IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == WM_SYSCOMMAND)
			{
				long command = (long)wParam & 0xFFF0;
				if (command == SC_SCREENSAVE || command == SC_MONITORPOWER)
				{
					handled = true;
				}
			}
			return IntPtr.Zero;
		}

		private void prepareLoadSubMenu()
		{
			// Hides the SNES load entry when App reports that system as not initialized.
			if (!App.isSystemInitialized(Cart._System.SNES))
			{
				load_snes.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Only sets a check image; callers clear the other icons by setting Icon to null first.
		/// </summary>
		private void checkItem(MenuItem item)
		{
			Image image = new Image();
			image.Source = new BitmapImage(new Uri("images/check.png", UriKind.Relative));
			image.Height = 15.0;
			item.Icon = image;
		}

		/// <summary>
		/// Retranslates this window and any child window that is currently open.
		/// </summary>
		public void translateAll()
		{
			translate();
			if (settingswindow != null)
			{
				settingswindow.translate();
			}
			if (loaderwindow != null)
			{
				loaderwindow.translate();
			}
		}

		public void translate()
		{
			file.Header = lang.get("file");
			video.Header = lang.get("video");
			config.Header = lang.get("config");
			help.Header = lang.get("help");
			load_sms.Header = lang.get("load") + " Sms ";
			load_snes.Header = lang.get("load") + " Snes ";
			unload.Header = lang.get("unload");
			load_state.Header = lang.get("load_state");
			save_state.Header = lang.get("save_state");
			change_slot.Header = lang.get("change_slot");
			cheat_codes.Header = lang.get("cheat_codes");
			power.Header = lang.get("power");
			reset.Header = lang.get("reset");
			recent_roms.Header = lang.get("recent_roms");
			exit.Header = lang.get("exit");
			window_size.Header = lang.get("window_size");
			fullscreen.Header = lang.get("fullscreen_resolution");
			set_fullscreen.Header = lang.get("fullscreen");
			region.Header = lang.get("region");
			video_filter.Header = lang.get("video_filter");
			vsync.Header = lang.get("vsync");
			adjust_video.Header = lang.get("adjust_video");
			set_input.Header = lang.get("set_input");
			set_paths.Header = lang.get("set_paths");
			adjust_audio.Header = lang.get("adjust_audio");
			set_speed.Header = lang.get("set_speed");
			show_fps.Header = lang.get("show_fps");
			audio_active.Header = lang.get("audio_active");
			about.Header = lang.get("about");
			lock_recent.Header = lang.get("lock");
			clear_recent.Header = lang.get("clear");
		}

		protected internal void destroySettingsWindow()
		{
			settingswindow = null;
		}

		/// <summary>
		/// Reuses one settings window. If it is already visible it is restored to Normal in case it
		/// was minimized; otherwise it is shown. selectView receives the clicked menu item so it
		/// can choose what to display.
		/// </summary>
		private void openSettingWindow(object sender, RoutedEventArgs e)
		{
			if (settingswindow == null)
			{
				settingswindow = new SettingsWindow(this, app, lang, cfg);
			}
			if (settingswindow.Visibility == Visibility.Visible)
			{
				settingswindow.WindowState = WindowState.Normal;
			}
			else
			{
				settingswindow.Show();
			}
			settingswindow.selectView(sender, e);
		}

		private void showHelp(object sender, RoutedEventArgs e)
		{
			MessageBox.Show(lang.get("about_desc"), lang.get("about"));
		}

		private void setRegion(object sender, RoutedEventArgs e)
		{
			MenuItem menuItem = (MenuItem)sender;
			// Stores the position of the clicked item within the region submenu, for example 2 for
			// the third entry. updateRegion then checks the item at that position.
			cfg.set("video_region",
				region.Items.IndexOf(menuItem));
			updateRegion();
		}

		private void updateRegion()
		{
			int index = 0;
			foreach (MenuItem menuItem in region.Items)
			{
				menuItem.Icon = null;
				if (cfg.get<int>("video_region") == index)
				{
					checkItem(menuItem);
				}
				index++;
			}
		}

		private void setVsync(object sender, RoutedEventArgs e)
		{
			cfg.toggle("video_vsync");
			updateMenuItemCheck((MenuItem)sender,
				"video_vsync");
			app.updateVideo();
		}

		private void setFps(object sender, RoutedEventArgs e)
		{
			cfg.toggle("show_fps");
			updateMenuItemCheck((MenuItem)sender,
				"show_fps");
			app.updateFpsCounter();
		}

		private void setAudio(object sender, RoutedEventArgs e)
		{
			cfg.toggle("audio_active");
			updateMenuItemCheck((MenuItem)sender,
				"audio_active");
			app.updateAudio();
		}

		private void setHWFilter(object sender, RoutedEventArgs e)
		{
			MenuItem menuItem = (MenuItem)sender;
			// Point and linear must sit at indices 0 and 1 of the filter submenu, because
			// updateHWFilter only knows those two values.
			cfg.set("video_filter_hw", video_filter.Items.IndexOf(menuItem));
			updateHWFilter();
		}

		private void updateHWFilter()
		{
			video_filter_hw_point.Icon = null;
			video_filter_hw_linear.Icon = null;
			// Only 0 and 1 produce a check; any other stored value leaves both items unchecked.
			int filter = cfg.get<int>("video_filter_hw");
			if (filter == 0)
			{
				checkItem(video_filter_hw_point);
			}
			else if (filter == 1)
			{
				checkItem(video_filter_hw_linear);
			}
			app.updateHwFilter();
		}

		private void setSWFilter(object sender, RoutedEventArgs e)
		{
			MenuItem menuItem = (MenuItem)sender;
			// The software-filter items follow three other entries in the filter submenu, so 3 is
			// subtracted. The item at index 3 stores 0 (normal) and the one at index 4 stores 1
			// (ntsc).
			cfg.set("video_filter_sw", video_filter.Items.IndexOf(menuItem) - 3);
			updateSWFilter();
		}

		private void updateSWFilter()
		{
			video_filter_sw_normal.Icon = null;
			video_filter_sw_ntsc.Icon = null;
			int filter = cfg.get<int>("video_filter_sw");
			if (filter == 0)
			{
				checkItem(video_filter_sw_normal);
			}
			else if (filter == 1)
			{
				checkItem(video_filter_sw_ntsc);
			}
			app.updateSwFilter();
		}

		/// <summary>
		/// The stored speed index matches the order of cfg.getSpeedList, because generateSpeedList
		/// added the items in that order. Audio is updated after the check moves.
		/// </summary>
		private void updateSpeed()
		{
			int index = 0;
			foreach (MenuItem menuItem in set_speed.Items)
			{
				menuItem.Icon = null;
				if (cfg.get<int>("speed_select") == index)
				{
					checkItem(menuItem);
				}
				index++;
			}
			app.updateAudio();
		}

		private void setSpeed(object sender, RoutedEventArgs e)
		{
			MenuItem menuItem = (MenuItem)sender;
			cfg.set("speed_select", set_speed.Items.IndexOf(menuItem));
			updateSpeed();
		}

		private void generateSpeedList()
		{
			foreach (Settings settings in cfg.getSpeedList())
			{
				MenuItem menuItem = new MenuItem();
				// The header shows the setting's number followed by a percent sign, for example
				// data 150 gives "150 %".
				menuItem.Header = settings.data.ToString() + " %";
				menuItem.Style = (FindResource("mitem") as Style);
				menuItem.Click += setSpeed;
				set_speed.Items.Add(menuItem);
			}
		}

		private void generateResolutionList()
		{
			Settings[] windowList = cfg.getWindowList();
			Settings[] fullscreenList = cfg.getFullscreenList();
			// resizeWindow and getResolution later read the current size through this object.
			resolution = new Resolution(this, cfg, windowList, fullscreenList);
			MenuItem menuItem;
			foreach (Settings settings in windowList)
			{
				menuItem = new MenuItem();
				menuItem.Header = settings.str_data;
				menuItem.Style = (FindResource("mitem") as Style);
				menuItem.Click += setWindowResolution;
				window_size.Items.Add(menuItem);
			}
			// Clear() below also removes the fullscreen toggle, so it is re-added last. The
			// resolution items then keep indices 0 to n-1, matching the fullscreen list, and the
			// toggle ends up at index n.
			fullscreen.Items.Clear();
			foreach (Settings settings in fullscreenList)
			{
				menuItem = new MenuItem();
				menuItem.Header = settings.str_data;
				menuItem.Style = (FindResource("mitem") as Style);
				menuItem.Click += setFullscreenResolution;
				fullscreen.Items.Add(menuItem);
			}
			fullscreen.Items.Add(set_fullscreen);
		}

		/// <summary>
		/// The loop also visits the set_fullscreen toggle at the last index; it is only checked if
		/// the stored value equals that index.
		/// </summary>
		private void updateFullscreenResolution()
		{
			int index = 0;
			foreach (MenuItem menuItem in fullscreen.Items)
			{
				menuItem.Icon = null;
				if (cfg.get<int>("video_mode_fullscreen") == index)
				{
					checkItem(menuItem);
				}
				index++;
			}
		}

		/// <summary>
		/// After moving the check, it clears FromFullscreen and resizes the window to the chosen
		/// mode, then has App refresh video.
		/// </summary>
		private void updateWindowsResolution()
		{
			int index = 0;
			foreach (MenuItem menuItem in window_size.Items)
			{
				menuItem.Icon = null;
				if (cfg.get<int>("video_mode_window") == index)
				{
					checkItem(menuItem);
				}
				index++;
			}
			FromFullscreen = false;
			resizeWindow();
			app.updateVideo();
		}

		private void setWindowResolution(object sender, RoutedEventArgs e)
		{
			MenuItem menuItem = (MenuItem)sender;
			cfg.set("video_mode_window", window_size.Items.IndexOf(menuItem));
			updateWindowsResolution();
		}

		private void setFullscreenResolution(object sender, RoutedEventArgs e)
		{
			MenuItem menuItem = (MenuItem)sender;
			cfg.set("video_mode_fullscreen", fullscreen.Items.IndexOf(menuItem));
			updateFullscreenResolution();
		}

		private void setFullscreen(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Always enabled; toggleFullscreenExecuted itself checks whether a cart is loaded.
		/// </summary>
		private void toggleFullscreenCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
			e.Handled = true;
		}

		private void pauseEmulation()
		{
			app.pauseEmu();
		}

		private void unpauseEmulation()
		{
			app.unpauseEmu();
		}

		/// <summary>
		/// Only acts while in fullscreen, where it toggles back to windowed mode.
		/// </summary>
		private void minimizer(object sender, EventArgs e)
		{
			if (!cfg.get<bool>("fullscreen"))
			{
				return;
			}
			handleFullscreen();
		}

		private void toggleFullscreenExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			if (!app.isCartLoaded())
			{
				return;
			}
			handleFullscreen();
		}

		/// <summary>
		/// The config flag is toggled first, and the branch applies the state for the new value.
		/// Leaving fullscreen restores the border, menu and cursor and sets FromFullscreen.
		/// Entering fullscreen hides the menu and cursor, sizes the grid to the full primary screen
		/// and keeps the window topmost. App refreshes video in both cases.
		/// </summary>
		private void handleFullscreen()
		{
			cfg.toggle("fullscreen");
			if (!cfg.get<bool>("fullscreen"))
			{
				WindowStyle = WindowStyle.SingleBorderWindow;
				WindowState = WindowState.Normal;
				_Menu.Visibility = Visibility.Visible;
				Topmost = false;
				Mouse.OverrideCursor = null;
				FromFullscreen = true;
			}
			else
			{
				WindowStyle = WindowStyle.None;
				_Menu.Visibility = Visibility.Collapsed;
				_Grid.Height = SystemParameters.FullPrimaryScreenHeight;
				_Grid.Width = SystemParameters.FullPrimaryScreenWidth;
				Topmost = true;
				Mouse.OverrideCursor = Cursors.None;
				FromFullscreen = false;
			}
			app.updateVideo();
		}

		/// <summary>
		/// The host element gets exactly the emulator resolution, and the grid adds the menu's
		/// height and both border thicknesses. For example, 512x448 with a menu height of 20 and
		/// 1-pixel borders gives a grid of 514 by 470.
		/// </summary>
		public void resizeWindow()
		{
			int width = 0;
			int height = 0;
			resolution.getResoltion(ref width, ref height);
			double menuHeight = _Menu.BorderThickness.Top;
			menuHeight += _Menu.BorderThickness.Bottom;
			menuHeight += _Menu.Height;
			double menuWidth = _Menu.BorderThickness.Left + _Menu.BorderThickness.Right;
			_Grid.Height = menuHeight + height;
			_Grid.Width = menuWidth + width;
			ControlHostElement.Height = height;
			ControlHostElement.Width = width;
		}

		/// <summary>
		/// Resumes only if the window itself is active, so menu activation alone does not unpause.
		/// </summary>
		private void _ActivatedMenu(object sender, EventArgs e)
		{
			if (!IsActive)
			{
				return;
			}
			unpauseEmulation();
		}

		private void _DeactivatedMenu(object sender, EventArgs e)
		{
			pauseEmulation();
		}

		/// <summary>
		/// Video is refreshed only in windowed mode; emulation is unpaused either way.
		/// </summary>
		private void _Activated(object sender, EventArgs e)
		{
			if (!cfg.get<bool>("fullscreen"))
			{
				app.updateVideo();
			}
			unpauseEmulation();
		}

		private void _Deactivated(object sender, EventArgs e)
		{
			pauseEmulation();
		}

		private void _FocusChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Minimizing pauses emulation; any other state resumes it.
		/// </summary>
		public void _StateChanged(object sender, EventArgs e)
		{
			switch (WindowState)
			{
				case WindowState.Minimized:
					pauseEmulation();
					break;
				default:
					unpauseEmulation();
					break;
			}
		}

		/// <summary>
		/// Each system value is truncated to int before summing. For example, a vertical frame
		/// border of 3 and a BorderWidth of 1 give 3*2 + 1*2 = 8. The caption case also adds the
		/// menu height. An unmatched value returns 0.
		/// </summary>
		public int getDim(DimType dimtype)
		{
			int result = 0;
			switch (dimtype)
			{
				case DimType.WORK_AREA_WIDTH:
					result = (int)SystemParameters.WorkArea.Width;
					break;
				case DimType.WORK_AREA_HEIGHT:
					result = (int)SystemParameters.WorkArea.Height;
					break;
				case DimType.WINDOW_BORDER_WIDTH:
					result = (int)SystemParameters.FixedFrameVerticalBorderWidth * 2 + (int)SystemParameters.BorderWidth * 2;
					break;
				case DimType.WINDOW_CAPTION_AND_BORDER_HEIGT:
					result = (int)SystemParameters.FixedFrameHorizontalBorderHeight * 2 + (int)SystemParameters.BorderWidth * 2 + (int)SystemParameters.CaptionHeight + (int)_Menu.Height;
					break;
			}
			return result;
		}

		public void getResolution(ref int width, ref int height)
		{
			resolution.getResoltion(ref width, ref height);
		}

		private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			_Window_SizeChanged();
		}

		/// <summary>
		/// Centers the window in the work area. With a work area of width 1920 at left 0 and an
		/// ActualWidth of 800, Left becomes 560.
		/// </summary>
		public void _Window_SizeChanged()
		{
			Left = (SystemParameters.WorkArea.Width - ActualWidth) / 2.0 + SystemParameters.WorkArea.Left;
			Top = (SystemParameters.WorkArea.Height - ActualHeight) / 2.0 + SystemParameters.WorkArea.Top;
		}

		private void generateRecentList()
		{
			// The lock and clear items are captured before Clear so they can be re-added after the
			// separator at the end.
			MenuItem[] kept = new MenuItem[]
			{
			lock_recent,
			clear_recent
			};
			recent_roms.Items.Clear();
			// Recent is created from config only once; after that, each rebuild writes its list
			// back to config.
			if (recent == null)
			{
				recent = new Recent(cfg.getRecentList());
			}
			string[] list = recent.getList();
			cfg.setRecentList(list);
			foreach (string text in list)
			{
				// Empty entries are skipped, so they get no menu item.
				if (text != "")
				{
					MenuItem menuItem = new MenuItem();
					menuItem.Header = text;
					menuItem.Style = (FindResource("mitem") as Style);
					menuItem.Click += loadRecentRom;
					Image image = new Image();
					image.Source = new BitmapImage(new Uri("images/arrow.png", UriKind.Relative));
					image.Height = 16.0;
					menuItem.Icon = image;
					recent_roms.Items.Add(menuItem);
				}
			}
			recent_roms.Items.Add(new Separator());
			foreach (MenuItem newItem in kept)
			{
				recent_roms.Items.Add(newItem);
			}
		}

		private void lockRecent(object sender, RoutedEventArgs e)
		{
			cfg.toggle("lock");
			updateMenuItemCheck((MenuItem)sender,
				"lock");
		}

		private void clearRecent(object sender, RoutedEventArgs e)
		{
			// Answering No leaves the list unchanged.
			if (MessageBox.Show(lang.get("clear_recent"), lang.get("clear_recent"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
			{
				return;
			}
			recent.clear();
			generateRecentList();
		}

		private void loadRomDialogSMS(object sender, RoutedEventArgs e)
		{
			loadRomDialog(Cart._System.SMS);
		}

		private void loadRomDialogSNES(object sender, RoutedEventArgs e)
		{
			loadRomDialog(Cart._System.SNES);
		}

		/// <summary>
		/// The initial folder comes from the per-system path in config; GENESIS sets none. If the
		/// first ShowDialog throws, the dialog is retried once from App.APP_DIR, and a second
		/// failure propagates. The ROM is loaded only when the dialog returns true.
		/// </summary>
		private void loadRomDialog(Cart._System unit)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.DefaultExt = ".zip";
			switch (unit)
			{
				case Cart._System.SMS:
					openFileDialog.InitialDirectory = cfg.get<string>("sms_path_rom");
					openFileDialog.Filter = "SMS (.sms .rar .zip .7z .gz .bz2 .arj .tar) | *.sms; *.rar; *.zip; *.7z; *.gz; *.bz2; *.arj; *.tar|all (*.*) | *.*";
					break;
				case Cart._System.SNES:
					openFileDialog.InitialDirectory = cfg.get<string>("snes_path_rom");
					openFileDialog.Filter = "SNES (.smc .sfc .swc .fig .bs .st .rar .zip .7z .gz .bz2 .arj .tar) | *.smc; *.sfc; *.swc; *.fig; *.bs; *.st; *.rar; *.zip; *.7z; *.gz; *.bz2; *.arj; *.tar|all (*.*) | *.*";
					break;
				case Cart._System.GENESIS:
					openFileDialog.Filter = "GENESIS (.bin .smd .md .rar .zip .7z .gz .bz2 .arj .tar) | *.bin; *.smd; *.md; *.rar; *.zip; *.7z; *.gz; *.bz2; *.arj; *.tar|all (*.*) | *.*";
					break;
			}
			bool? result = false;
			try
			{
				result = openFileDialog.ShowDialog();
			}
			catch
			{
				openFileDialog.InitialDirectory = App.APP_DIR;
				result = openFileDialog.ShowDialog();
			}
			if (result == true)
			{
				loadRom(openFileDialog.FileName, unit);
			}
		}

		/// <summary>
		/// The header is split at '|'. The trimmed first part is matched against the values of
		/// App.systemIdent, and the trimmed second part is loaded as the path. For example, "X |
		/// game.zip" gives the system "X" and the path "game.zip". If no system matches, nothing is
		/// loaded.
		/// </summary>
		private void loadRecentRom(object sender, RoutedEventArgs e)
		{
			MenuItem menuItem = (MenuItem)sender;
			string text = (string)menuItem.Header;
			string[] parts = text.Split('|');
			foreach (KeyValuePair<Cart._System, string> item in App.systemIdent)
			{
				if (item.Value != parts[0].Trim())
				{
					continue;
				}
				loadRom(parts[1].Trim(), item.Key);
				break;
			}
		}

		/// <summary>
		/// LOAD enables unload, power, reset and the fullscreen toggle and locks the region
		/// choices; UNLOAD reverses each of these.
		/// </summary>
		public void updateVisibillity(ItemVisibillity itemVisibillity)
		{
			switch (itemVisibillity)
			{
				case ItemVisibillity.LOAD:
					unload.IsEnabled = true;
					power.IsEnabled = true;
					reset.IsEnabled = true;
					region_auto.IsEnabled = false;
					region_us.IsEnabled = false;
					region_jp.IsEnabled = false;
					region_eu.IsEnabled = false;
					set_fullscreen.IsEnabled = true;
					break;
				case ItemVisibillity.UNLOAD:
					unload.IsEnabled = false;
					power.IsEnabled = false;
					reset.IsEnabled = false;
					region_auto.IsEnabled = true;
					region_us.IsEnabled = true;
					region_jp.IsEnabled = true;
					region_eu.IsEnabled = true;
					set_fullscreen.IsEnabled = false;
					break;
			}
		}

		public void loadRom(string fn, Cart._System unit)
		{
			app.loadRom(fn, unit);
		}

		public void setTitle(string title)
		{
			Title = title;
		}

		/// <summary>
		/// Does nothing while the list is locked. The menu is rebuilt only when recent.add reports
		/// a change.
		/// </summary>
		public void addRecent(string fn)
		{
			if (cfg.get<bool>("lock"))
			{
				return;
			}
			if (recent.add(fn))
			{
				generateRecentList();
			}
		}

		/// <summary>
		/// Shows a check or an uncheck image according to the boolean config value under idx.
		/// </summary>
		private void updateMenuItemCheck(MenuItem item, string idx)
		{
			Image image = new Image();
			image.Source = new BitmapImage(new Uri(cfg.get<bool>(idx) ? "images/check.png" : "images/uncheck.png", UriKind.Relative));
			image.Height = 15.0;
			item.Icon = image;
		}

		/// <summary>
		/// Besides setting icons, these calls resize the window and make App refresh video, filters
		/// and audio to match the loaded config.
		/// </summary>
		private void setConfig()
		{
			updateMenuItemCheck(lock_recent, "lock");
			updateMenuItemCheck(vsync, "video_vsync");
			updateMenuItemCheck(show_fps, "show_fps");
			updateMenuItemCheck(audio_active, "audio_active");
			updateFullscreenResolution();
			updateWindowsResolution();
			updateHWFilter();
			updateSWFilter();
			updateRegion();
			updateSpeed();
		}

		/// <summary>
		/// Closes any open child windows before telling App to shut down.
		/// </summary>
		private void closeWindow(object sender, EventArgs e)
		{
			if (settingswindow != null)
			{
				settingswindow.Close();
			}
			if (loaderwindow != null)
			{
				loaderwindow.Close();
			}
			app.kill();
		}

		private void exitApp(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Resets the title and the menu state before raising the unload job.
		/// </summary>
		private void unloadCart(object sender, RoutedEventArgs e)
		{
			setTitle(App.APP_NAME);
			updateVisibillity(ItemVisibillity.UNLOAD);
			app.raiseEvent(Events.Job.UNLOAD);
		}

		private void powerSystem(object sender, RoutedEventArgs e)
		{
			app.raiseEvent(Events.Job.POWER);
		}

		private void resetSystem(object sender, RoutedEventArgs e)
		{
			app.raiseEvent(Events.Job.RESET);
		}

		public void openLoaderGui(string fn, LoaderWindow.Type type)
		{
			if (loaderwindow == null)
			{
				loaderwindow = new LoaderWindow(this, app, lang, cfg);
				// A window closed from its title bar can't be shown again, so it is dropped too.
				loaderwindow.Closed += delegate { loaderwindow = null; };
			}
			// prepare is called before Show so the window opens already set up for this file and
			// type.
			loaderwindow.prepare(fn, type);
			loaderwindow.Show();
		}

		public void closeLoaderGui()
		{
			if (loaderwindow != null)
			{
				loaderwindow.Close();
				// The loader window is closed and the reference dropped, so the next openLoaderGui
				// creates a new one.
				loaderwindow = null;
			}
		}

	}
}
