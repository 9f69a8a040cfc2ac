/*
 * Runs the emulator: the constructor reads the config and language, builds the current cart plus
 * per-system settings and input, starts a background emulation thread and then shows the main
 * window. The threads share the events queue: callers post jobs through raiseEvent, and the
 * emulation thread handles them between core steps in processEvents. Loading is staged: loadRom
 * fills newCart, completeLoad checks the core library and raises LOAD, and the emulation thread
 * swaps newCart into cart in startEmulation. Shutdown goes through kill, which waits for the
 * emulation thread to clear emu.
 */
using System;
using System.Windows;
using System.Threading;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Collections.Generic;

namespace QuaroLor 
{
	public partial class App : Application
	{
		public const string CONFIG_FILE = "QuaroLor.ini";
		public const string LANGUAGE_DIR = "language/";
		public const string LANGUAGE_FILE = "english.xml";
		public const string APP_NAME = "QuaroLor 1.0 beta";

		/// <summary>
		/// Maps each system to its short ident, used as a prefix for config and language keys and
		/// in recent-file labels; the constructor adds only SMS.
		/// </summary>
		public static Dictionary<Cart._System,string> systemIdent = new Dictionary<Cart._System,string>();
		public static string APP_DIR = AppDomain.CurrentDomain.BaseDirectory;

		private MainWindow mainwindow;
		private Config cfg;
		private Cart cart;
		/// <summary>
		/// Cart being loaded, kept apart from cart until the LOAD job runs startEmulation, so a
		/// pending or failed load leaves the running cart untouched.
		/// </summary>
		private Cart newCart;
		public Language lang;
		/// <summary>
		/// Set to null by run when its loop ends; volatile so the spin in kill sees that write.
		/// </summary>
		private volatile Thread emu;
		// Built with the App, before the emulation thread, so a job raised at any time finds it.
		private Events events = new Events();
		private bool _pause;
		private IntPtr wih_viewport,wih;

		public IntPtr viewHwndHandle {
			get { return wih_viewport; }
			set { wih_viewport = value; }
		}
		public IntPtr mainHwndHandle {
			get { return wih; }
			set { wih = value; }
		}

		public bool isCartLoaded()
		{
			return cart.isLoaded();
		}

		public App()
		{
			systemIdent[Cart._System.SMS] = "sms";

			// A start-up failure goes through kill; if it came before the thread started, emu is
			// still null and the wait in kill ends at once.
			try {
				cfg = new Config(APP_DIR + CONFIG_FILE);

				// lang must exist before the warning, since the warning text comes from it.
				if (!cfg.load()) {
					lang = new Language(LANGUAGE_FILE);
					this.showWarning(lang.get("cfg_load"));
				} else {
					lang = new Language(cfg.get<string>("language_file"));
				}

				cart = new Cart(this,cfg,lang);

				// These objects are not stored here; startEmulation and updateSettings look them
				// up later by system through getInputByIdent and getSettingByIdent.
				foreach (KeyValuePair<Cart._System,string> kvp in systemIdent) {
					new EmuSettings(cfg,kvp.Key);
					new Input(cfg,this,kvp.Key);
				}

				// Until a cart is loaded, run only sleeps and polls events; IsBackground keeps the
				// thread from holding the process open.
				emu = new Thread(run);
				emu.IsBackground = true;
				emu.Start();

				mainwindow = new MainWindow(this,cfg,lang);
				mainwindow.setTitle(APP_NAME);
				mainwindow.Show();

				mainHwndHandle = new WindowInteropHelper(mainwindow).Handle;
			} catch (Exception error) {
				this.showError(error.Message);
				this.kill();
			}
		}

		public static bool isSystemInitialized(Cart._System unit)
		{
			foreach (KeyValuePair<Cart._System,string> kvp in systemIdent) {
				if (kvp.Key==unit)
					return true;
			}
			return false;
		}

		public void loadRom(string fn,Cart._System unit)
		{
			newCart = new Cart(this,cfg,lang);

			// Only a successful load goes into the recent list, labelled like "sms | game.sms"; a
			// unit without an ident throws here.
			if (newCart.load(fn,unit)) {
				fn = systemIdent[unit]+" | "+fn;
				mainwindow.addRecent(fn);
			}
		}

		public void raiseEvent(Events.Job job)
		{
			events.raise(job);
		}

		public void setTitle(string title)
		{
			mainwindow.setTitle(title);
		}

		/// <summary>
		/// coreTest is called to surface DllNotFoundException when the native core library is
		/// absent; the message key is built from newCart's ident, e.g. "sms_core_dll".
		/// </summary>
		private bool checkCoreDll()
		{
			try {
				DLLCore.coreTest();
			} catch (DllNotFoundException) {
				showError(lang.get(App.systemIdent[newCart.getSystem()]+"_core_dll"));
				return false;
			}
			return true;
		}

		public void completeLoad()
		{
			// The core is switched first so the probe tests the new system's library; on failure
			// it is switched back to the running cart's system and nothing else changes.
			DLLCore.assignCore(newCart.getSystem());

			if (!checkCoreDll()) {
				DLLCore.assignCore(cart.getSystem());
				return;
			}

			setTitle(newCart.getName());
			mainwindow.updateVisibillity(QuaroLor.MainWindow.ItemVisibillity.LOAD);
			mainwindow.closeLoaderGui();
			DLLCore.setHwnd(mainHwndHandle);
			raiseEvent(Events.Job.LOAD);
		}

		public void startEmulation()
		{
			// Runs on the emulation thread from processEvents: the old cart is unloaded before the
			// swap, and settings, including video init, are applied before map and power.
			unload();
			cart = newCart;
			cart.pinning();
			updateSettings();
			// Genesis gets ROM and SRAM, SMS adds slot A ROM, SNES adds RTC and both slots' ROM
			// and SRAM; only SMS reads a unit value from config for map.
			switch (cart.getSystem()) {
			case Cart._System.GENESIS:
				DLLCore.genSetCartMemory(cart.getMemoryRom().getData(),cart.getMemoryRom().getSize(),cart.getMemorySram().getData(),cart.getMemorySram().getSize());
				DLLCore.map(cart.getType(),cart.getCfgRegion(),0);
				break;
			case Cart._System.SMS:
				DLLCore.smsSetCartMemory(cart.getMemoryRom().getData(),cart.getMemoryRom().getSize(),cart.getMemorySram().getData(),cart.getMemorySram().getSize(),cart.getMemorySlotArom().getData(),cart.getMemorySlotArom().getSize());
				DLLCore.map(cart.getType(),cart.getCfgRegion(),(uint)cfg.get<int>("sms_unit"));
				break;
			case Cart._System.SNES:
				DLLCore.snesSetCartMemory(cart.getMemoryRom().getData(),cart.getMemoryRom().getSize(),cart.getMemorySram().getData(),cart.getMemorySram().getSize(),cart.getMemoryRtc().getData(),cart.getMemoryRtc().getSize(),cart.getMemorySlotArom().getData(),cart.getMemorySlotArom().getSize(),cart.getMemorySlotAsram().getData(),cart.getMemorySlotAsram().getSize(),cart.getMemorySlotBrom().getData(),cart.getMemorySlotBrom().getSize(),cart.getMemorySlotBsram().getData(),cart.getMemorySlotBsram().getSize());
				DLLCore.map(cart.getType(),cart.getCfgRegion(),0);
				break;
			}
			Input.getInputByIdent(cart.getSystem()).init();
			power();
		}

		public void power()
		{
			DLLCore.power();
		}

		public void reset()
		{
			DLLCore.reset();
		}

		public void unload()
		{
			if (this.isCartLoaded()) {
				DLLCore.clearVideo();
				DLLCore.clearAudio();
			}
			cart.unload();
		}

		public void kill()
		{
			// Only run clears emu, so on the emulation thread kill is handed to the UI thread.
			if (Thread.CurrentThread==emu) {
				Current.Dispatcher.BeginInvoke(new Action(kill));
				return;
			}
			// UNLOAD is raised before EXIT; the wait below holds Shutdown until run has returned
			// and set emu to null.
			raiseEvent(Events.Job.UNLOAD);
			raiseEvent(Events.Job.EXIT);

			while (emu!=null)
				Thread.Sleep(1);

			Current.Shutdown();
		}

		public void openLoaderGui(string fn,LoaderWindow.Type type)
		{
			mainwindow.openLoaderGui(fn,type);
		}

		/// <summary>
		/// Each update method marks one group in EmuSettings and queues SETTINGS, so the emulation
		/// thread applies only the marked groups.
		/// </summary>
		public void updateVideo()
		{
			EmuSettings.updateResolutions();
			raiseEvent(Events.Job.SETTINGS);
		}

		public void updateScanline()
		{
			EmuSettings.updateScanlines();
			raiseEvent(Events.Job.SETTINGS);
		}

		public void updateFpsCounter()
		{
			EmuSettings.updateFpsCounters();
			raiseEvent(Events.Job.SETTINGS);
		}

		public void updateAudio()
		{
			EmuSettings.updateAudios();
			raiseEvent(Events.Job.SETTINGS);
		}

		public void updateSwFilter()
		{
			EmuSettings.updateSwFilters();
			raiseEvent(Events.Job.SETTINGS);
		}

		public void updateHwFilter()
		{
			EmuSettings.updateHwFilters();
			raiseEvent(Events.Job.SETTINGS);
		}

		public void loadFromLoaderGui(string slota,string slotb,LoaderWindow.Type type)
		{
			switch (type) {
			case LoaderWindow.Type.SUFAMI_TURBO:
				newCart.loadSufamiTurbo(slota,slotb);
				break;
			case LoaderWindow.Type.BSX:
				newCart.loadBsx(slota);
				break;
			case LoaderWindow.Type.BSX_SLOTTED:
				newCart.loadBsxSlotted(slota);
				break;
			}
		}

		public void updateHwndHost()
		{
			int width = 0, height = 0;
			mainwindow.getResolution(ref width, ref height);
			var host = new ControlHost(height, width);
			mainwindow.ControlHostElement.Child = host;
			viewHwndHandle = host.hwndHostBox;
		}

		/// <summary>
		/// Called from updateSettings on the emulation thread; Invoke blocks it until the UI thread
		/// has rebuilt the host and initialised video, so the core has a valid handle before it
		/// goes on.
		/// </summary>
		public void _initVideo()
		{
			mainwindow.Dispatcher.Invoke(DispatcherPriority.Normal, new DispatcherOperationCallback(
				delegate
			{
				bool _fs = cfg.get<bool>("fullscreen");
				updateHwndHost();
				mainHwndHandle = new WindowInteropHelper(mainwindow).Handle;
				int width = 0, height = 0;
				mainwindow.getResolution(ref width, ref height);
				// Fullscreen renders into the main window, windowed mode into the hosted viewport.
				if (!DLLCore.initVideo(_fs?mainHwndHandle:viewHwndHandle, width, height, cfg.get<bool>("video_vsync"), _fs)) {
					showError(lang.get("d3d_error"));
					// Queued, as the emulation thread waits for this Invoke and kill waits for it.
					Current.Dispatcher.BeginInvoke(new Action(kill));
				}
				if (mainwindow.BackFromFullscreen()) {
					mainwindow.resizeWindow();
				}
				return null;
			}), null);
			mainwindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(
				delegate
			{
				if (mainwindow.BackFromFullscreen()) {
					Thread.Sleep(400);
					mainwindow._Window_SizeChanged();
				}
				return null;
			}), null);
		}

		/// <summary>
		/// Skipped without a loaded cart; the audio frequency key takes the ident as prefix, e.g.
		/// "sms_audio_frequency".
		/// </summary>
		private void updateSettings()
		{
			if (!this.isCartLoaded())
				return;

			EmuSettings settings = EmuSettings.getSettingByIdent(cart.getSystem());

			string _systemIdent = systemIdent[cart.getSystem()];

			if (settings.isResolutionUpdated()) {
				_initVideo();
			}
			if (settings.isScanlineUpdated()) {
				DLLCore.setScanlines(cfg.get<bool>("video_scanlines"), (uint)cfg.get<int>("video_scanline_intensity"));
			}
			if (settings.isSwFilterUpdated()) {
				DLLCore.updateColor(cfg.get<int>("video_contrast"), cfg.get<int>("video_gamma"), cfg.get<int>("video_brightness"), cfg.get<int>("video_filter_sw"), cfg.get<int>("ntsc_filter"), cfg.get<bool>("ntsc_filter_merge"));
			}
			if (settings.isHwFilterUpdated()) {
				DLLCore.setHwFilter(cfg.get<int>("video_filter_hw"));
			}
			if (settings.isAudioUpdated() && !DLLCore.initSound(cfg.get<bool>("audio_active"),cfg.getSpeed(),(uint)cfg.get<int>(_systemIdent+"_audio_frequency"),(uint)cfg.get<int>("audio_volume"))) {
				showError(lang.get("dsound_error"));
				// Reached on the emulation thread here, so kill reposts itself to the UI thread.
				kill();
			}
			if (settings.isFpsCounterUpdated()) {
				DLLCore.setCounter(cfg.get<bool>("show_fps"));
			}
		}

		public void pauseEmu()
		{
			if (!this.isCartLoaded())
				return;

			_pause = true;
			DLLCore.pauseAudio();
		}

		public void unpauseEmu()
		{
			if (!this.isCartLoaded())
				return;

			_pause = false;
			DLLCore.playAudio();
		}

		public void run()
		{
			do {
				if (this.isCartLoaded()&&!_pause) {
					DLLCore.enter();
				} else {
					Thread.Sleep(1);
				}
			} while (processEvents());

			emu = null;
		}

		private bool processEvents()
		{
			// Handles one job per call and recurses until NOTHING, so the whole queue is drained
			// before the next core step; EXIT returns false through the chain and ends run.
			switch (events.checkForUnfinishedJobs()) {
			case Events.Job.NOTHING:
			default:
				break;
			case Events.Job.LOAD:
				startEmulation();
				return processEvents();
			case Events.Job.UNLOAD:
				unload();
				return processEvents();
			case Events.Job.SETTINGS:
				updateSettings();
				return processEvents();
			case Events.Job.POWER:
				power();
				return processEvents();
			case Events.Job.RESET:
				reset();
				return processEvents();
			case Events.Job.EXIT:
				return false;
			}
			return true;
		}

		public void showError(string error)
		{
			MessageBox.Show(error, "Error");
		}

		public void showWarning(string warning)
		{
			MessageBox.Show(warning, "Warning");
		}

		/// <summary>
		/// lang is only set after cfg was created, so this check also guards cfg.
		/// </summary>
		~App()
		{
			if (lang!=null) {
				if (!cfg.save())
					this.showWarning(lang.get("cfg_save"));
			}
		}
	}
}
