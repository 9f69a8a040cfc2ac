/*
 * Defines the program's named settings and reads and writes them as a plain-text "name = value"
 * file at the path given to the constructor. The constructor creates every setting with its
 * default through the private init(). The five window sizes, five fullscreen sizes, five speeds
 * and ten recent entries are also kept in arrays. get, set, toggle and init(name) find any setting
 * by exact name through Settings.getList(). load only changes settings that init created, and save
 * writes a commented block for each saveable setting in a form load reads back. Numeric and flag
 * values live in data and text in str_data.
 */
using System;
using static QuaroLor.Cart;
using System.Linq;
using System.IO;

namespace QuaroLor
{
	public class Config
	{
		/// <summary>
		/// File used by both load and save; it is fixed at construction.
		/// </summary>
		private string path;
		/// <summary>
		/// Ten string settings, recent0 to recent9, filled in order by setRecentList.
		/// </summary>
		private Settings[] recentSettings;
		/// <summary>
		/// Five window sizes as "WxH" text; Resolution reads them once in its constructor, and
		/// video_mode_window picks one by index.
		/// </summary>
		private Settings[] windowResolutions;
		/// <summary>
		/// Five fullscreen sizes as "WxH" text, picked by video_mode_fullscreen.
		/// </summary>
		private Settings[] fullscreenResolutions;
		/// <summary>
		/// Five speed settings whose data getSpeed returns, chosen by speed_select.
		/// </summary>
		private Settings[] speedSettings;

		/// <summary>
		/// Building a Config creates all settings with their defaults through init(); values from
		/// the file only arrive when load is called afterwards.
		/// </summary>
		public Config(string _path)
		{
			path = _path;
			init();
		}

		/// <summary>
		/// Reads speed_select as an index into speedSettings and returns that entry's data. For
		/// example, speed_select 2 with speed_2 still at its default of 75 gives 75. An index
		/// outside 0 to 4 throws IndexOutOfRangeException.
		/// </summary>
		public uint getSpeed()
		{
			int speed_select = get<int>("speed_select");
			return (uint)speedSettings[speed_select].data;
		}

		/// <summary>
		/// These four getters return the arrays themselves, not copies, so callers see and change
		/// the same Settings objects that load, save and get use.
		/// </summary>
		public Settings[] getWindowList()
		{
			return windowResolutions;
		}

		public Settings[] getFullscreenList()
		{
			return fullscreenResolutions;
		}

		public Settings[] getRecentList()
		{
			return recentSettings;
		}

		public Settings[] getSpeedList()
		{
			return speedSettings;
		}

		/// <summary>
		/// Copies strings into recentSettings in order, from recent0 upward. A shorter list leaves
		/// the later entries as they were. The list may hold at most ten items, because a longer
		/// one runs past the array and throws IndexOutOfRangeException.
		/// </summary>
		public void setRecentList(string[] recentlist)
		{
			int i = 0;
			foreach(var recent in recentlist)
			{
				recentSettings[i++].str_data = recent;
			}
		}		

		/// <summary>
		/// Looks the setting up by exact name and lets Settings.toggle change it; an unknown name
		/// throws from findSetting.
		/// </summary>
		public void toggle(string name)
		{
			var setting = findSetting(name);
			setting.toggle();
		}

		/// <summary>
		/// This overload takes a name and calls set_init on that one setting. It differs from the
		/// private parameterless init, which creates all settings.
		/// </summary>
		public void init(string name)
		{
			var setting = findSetting(name);
			setting.set_init();
		}

		/// <summary>
		/// Supports only string, int and bool. string returns str_data, int returns data, and bool
		/// is false for data 0 and true for any other value, so 2 reads as true. Any other T throws
		/// a plain Exception after the lookup. The name must match exactly, case included.
		/// </summary>
		public T get<T>(string name)
		{
			var setting = findSetting(name);
			if(typeof(T) == typeof(string))
			{
				return (T)Convert.ChangeType(setting.str_data, typeof(string));
			}
			else if(typeof(T) == typeof(int))
			{
				return (T)Convert.ChangeType(setting.data, typeof(int));
			}
			else if(typeof(T) == typeof(bool))
			{
				if(setting.data == 0) return (T)Convert.ChangeType(false, typeof(bool));
				return (T)Convert.ChangeType(true, typeof(bool));
			}
			throw new Exception();
		}

		/// <summary>
		/// Mirror of get: string writes str_data, int writes data, and bool stores 1 for true and 0
		/// for false. For any other T the setting is still looked up, so an unknown name throws,
		/// but nothing is written.
		/// </summary>
		public void set<T>(string name, T value)
		{
			var setting = findSetting(name);
			if(typeof(T) == typeof(string))
			{
				setting.str_data = (string)Convert.ChangeType(value, typeof(string));
			}
			else if(typeof(T) == typeof(int))
			{
				setting.data = (int)Convert.ChangeType(value, typeof(int));
			}
			else if(typeof(T) == typeof(bool))
			{
				setting.data = (
					(((bool)Convert.ChangeType(value, typeof(bool))) == false) ? 0 : 1);
			}
		}

		/// <summary>
		/// Overwrites matching settings from the file. It returns false only when the file cannot
		/// be opened, and then every setting keeps its current value. Lines that match no setting,
		/// or that lack an '=', are skipped without notice.
		/// </summary>
		public bool load()
		{
			StreamReader reader;
			var list = Settings.getList();
			try
			{
				reader = new StreamReader(path);
			}
			catch
			{
				return false;
			}

			for(string line = reader.ReadLine(); line != null; line = reader.ReadLine())
			{
				// Tabs and both kinds of quote are removed from the whole line, value included, so
				// a value written as "abc" loads as abc.
				line = line.Replace("\n", string.Empty);
				line = line.Replace("\t", string.Empty);
				line = line.Replace("\"", string.Empty);
				line = line.Replace("'", string.Empty);
				// Skips empty lines and lines starting with ';', which is how save writes its
				// description and separator lines.
				if(line.Length == 0) continue;
				if(line.ElementAt(0) == ';') continue;
				// Only the text between the first and second '=' is used as the value, so a value
				// that itself contains '=' ends there.
				var split_name = line.Split('=');
				if(split_name.Count() < 2) continue;
				// All spaces are removed from the key, while the value only loses spaces at its
				// ends; " show_fps = on " gives key show_fps and value on.
				split_name[0] = split_name[0].Replace(" ", string.Empty);
				split_name[1] = split_name[1].Trim();

				foreach(var setting in list)
				{
					// Keys match case-insensitively here, unlike findSetting, so "SHOW_FPS = on"
					// sets show_fps. Only the first matching setting is changed.
					if(split_name[0].ToLower() == setting.name.ToLower())
					{
						// Non-string settings go through string_to_int, which returns the default
						// for unreadable text. A bad value therefore resets the setting rather
						// than keeping its current value.
						if(setting.type != Settings.TYPE.STRING)
						{
							setting.data = string_to_int(setting, split_name[1]);
							break;
						}
						else if(Resolution.isResolution(setting.str_init))
						{
							// A string setting whose default is a resolution only accepts another
							// resolution. "1280x720" is taken, but "1280 x 720" fails isResolution
							// and the current value stays.
							if(!Resolution.isResolution(split_name[1]))
							{
								break;
							}
							setting.str_data = split_name[1];
							break;
						}
						else
						{
							// Other string settings, such as paths, the language file and recent
							// entries, take any text, including an empty one.
							setting.str_data = split_name[1];
							break;
						}
					}
				}
			}
			reader.Close();
			return true;
		}

		/// <summary>
		/// Rewrites the file from scratch, since append is false, and returns false only if it
		/// cannot be opened. Each block it writes suits load: its ';' lines are skipped there and
		/// its "name = value" line is parsed.
		/// </summary>
		public bool save()
		{
			StreamWriter writer;
			var list = Settings.getList();
			try
			{
				writer = new StreamWriter(path, false);
			}
			catch
			{
				return false;
			}

			foreach(var setting in list)
			{
				// Settings with saveable false are left out of the file.
				if(setting.saveable == false) continue;
				// Each line of the description becomes its own "; " comment line. A description
				// ending in "\n", such as "Adjust audio volume\n", also yields an empty "; " line.
				var splitter = setting.desc.Split(new char[]{'\n','\r'});
				writer.WriteLine(";--------------------------------------------------");
				for(int i = 0; i < splitter.Count(); i++)
				{
					writer.WriteLine("; " + splitter[i]);
				}
				// Non-string values are written through int_to_string so the text matches what
				// string_to_int accepts. For example, a WORD value of 31 is written as 0x001F and
				// read back as 31.
				if(setting.type != Settings.TYPE.STRING)
				{
					writer.WriteLine("; default = " + int_to_string(setting.type, setting.init));
					writer.WriteLine(";--------------------------------------------------");
					// The trailing "\n" plus WriteLine's own line end leaves a blank line after
					// each value, which load skips as empty.
					writer.WriteLine(setting.name + " = "
						+ int_to_string(setting.type, setting.data) + "\n");
				}
				else
				{
					writer.WriteLine("; default = " + setting.str_init);
					writer.WriteLine(";--------------------------------------------------");
					writer.WriteLine(setting.name + " = "
						+ setting.str_data + "\n");
				}
			}
			writer.Close();
			return true;
		}

		/// <summary>
		/// Linear search by exact, case-sensitive name; the first match wins and a missing name
		/// throws an Exception naming it.
		/// </summary>
		private Settings findSetting(string name)
		{
			var list = Settings.getList();
			foreach(var setting in list)
			{
				if(name != setting.name) continue;
				return setting;
			}
			throw new Exception("Setting name: " + name + " is not found");
		}

		/// <summary>
		/// INT and any type not listed give plain decimal. BOOL gives "true" only for 1 and "false"
		/// for anything else. WORD gives "0x" and at least four uppercase hex digits, so 255
		/// becomes 0x00FF.
		/// </summary>
		private string int_to_string(Settings.TYPE type, int input)
		{
			switch(type)
			{
				default:
				case Settings.TYPE.INT:
					return input.ToString();
				case Settings.TYPE.BOOL:
					return input == 1 ? "true" : "false";
				case Settings.TYPE.WORD:
					return "0x" + input.ToString("X4");
			}
		}

		/// <summary>
		/// Parses a value read by load according to the setting's type. It returns setting.init,
		/// the default, whenever the text is not accepted.
		/// </summary>
		private int string_to_int(Settings setting, string data)
		{
			switch(setting.type)
			{
				// Only these exact lowercase words count, since load lowercases the key but not
				// the value. "Yes" or "TRUE" match neither list and fall back to the default.
				case Settings.TYPE.BOOL:
					if(data == "true" || data == "enabled"
						|| data == "on" || data == "yes" || data == "1")
					{
						return 1;
					}
					else if(data == "false" || data == "disabled"
						|| data == "off" || data == "no" || data == "0")
					{
						return 0;
					}
					break;
				case Settings.TYPE.WORD:
					// Only a lowercase "0x" prefix is removed here before the rest is read as hex.
					if(data.Length >= 2 && data.Substring(0, 2) == "0x")
					{
						data = data.Substring(2);
					}
					try
					{
						// The value is parsed as an unsigned 16-bit number, so "8000" reads as 32768
						// and anything longer than four hex digits falls back to the default.
						return Convert.ToUInt16(data, 16);
					}
					catch
					{
						break;
					}
				case Settings.TYPE.INT:
					try
					{
						// Text that is not a whole decimal number, such as "12.5" or an empty
						// value, throws here and the catch yields the default.
						var value = Convert.ToInt32(data);
						// Values below 0 or above the limit fall back to the default.
						if(value > setting.limit || value < 0) break;
						return value;
					}
					catch
					{
						break;
					}
			}
			// Reached after every rejected value, and for any type with no case above.
			return setting.init;
		}

		/// <summary>
		/// Creates every setting with its name, description, default and further arguments. Most
		/// objects are not kept in a field; the rest of this class reaches them only through
		/// Settings.getList().
		/// </summary>
		private void init()
		{
			// Two-argument form with name and default only, as also used for fullscreen,
			// speed_select and speed_0.
			new Settings("save_slot", 0);

			// The window and fullscreen mode selectors index into the five-entry arrays below,
			// through Resolution.getResoltion.
			new Settings("video_mode_window", "window size at startup", 0, Settings.LIMIT.GUI, 4);
			new Settings("video_mode_fullscreen", "active fullscreen resolution",
				0, Settings.LIMIT.GUI, 4);
			// Read as bool by Resolution to choose between the window and fullscreen lists.
			new Settings("fullscreen", 0);
			// These defaults are resolutions, so load later accepts only WxH text for them.
			// Resolution also shrinks each of these sizes to fit the work area.
			windowResolutions = new Settings[]
			{
				new Settings("window_mode_0", "window mode 0", "300x225"),
				new Settings("window_mode_1", "window mode 1", "600x450"),
				new Settings("window_mode_2", "window mode 2", "900x675"),
				new Settings("window_mode_3", "window mode 3", "1200x900"),
				new Settings("window_mode_4", "window mode 4 ", "1500x1125")
			};
			// Resolution uses the fullscreen sizes as given, without shrinking.
			fullscreenResolutions = new Settings[]
			{
				new Settings("fullscreen_mode_0", "fullscreen mode 0", "800x600"),
				new Settings("fullscreen_mode_1", "fullscreen mode 1", "1024x768"),
				new Settings("fullscreen_mode_2", "fullscreen mode 2", "1600x900"),
				new Settings("fullscreen_mode_3", "fullscreen mode 3", "1680x1050"),
				new Settings("fullscreen_mode_4", "fullscreen mode 4", "1920x1080")
			};

			new Settings("video_vsync", "Use Vsync", 0, Settings.LIMIT.BOOL, 0);

			// SNES settings exist only when that system is initialized. Otherwise get or set on a
			// snes_ name throws from findSetting, and load ignores snes_ keys in the file.
			if(App.isSystemInitialized(_System.SNES))
			{
				new Settings("snes_audio_frequency", "Adjust snes audio frequency\n", 300, Settings.LIMIT.GUI, 600);
			}
			new Settings("sms_audio_frequency", "Adjust sms audio frequency\n", 300, Settings.LIMIT.GUI, 600);
			new Settings("audio_volume", "Adjust audio volume\n", 50, Settings.LIMIT.GUI, 100);

			new Settings("video_region", "Select video region usage\n  0 = auto\n  1 = usa\n  2 = japanese\n 3 = europe", 0, Settings.LIMIT.GUI, 3);
			new Settings("video_filter_hw", "Select hardware filter for video\n  0 = Point\n  1 = Linear", 0, Settings.LIMIT.GUI, 1);
			new Settings("video_filter_sw", "Select software filter for video\n  0 = Normal (no filter)\n  1 = NTSC", 0, Settings.LIMIT.GUI, 1);
			new Settings("ntsc_filter_merge", "merge fields", 1, Settings.LIMIT.BOOL, 0);
			new Settings("ntsc_filter", "Select ntsc filter output\n  0 = Composite TV cable\n  1 = SVideo TV cable\n  2 = RGB TV cable", 0, Settings.LIMIT.GUI, 2);
			new Settings("video_scanlines", "Enable Scanlines", 0, Settings.LIMIT.BOOL, 0);
			new Settings("video_scanline_intensity", "Set Scanline intensity in %", 0, Settings.LIMIT.GUI, 100);
			new Settings("video_contrast", "Set Contrast\n  range 0 - 200\n  < 100 = lower contrast\n  > 100 = higher contrast", 100, Settings.LIMIT.GUI, 200);
			new Settings("video_brightness", "Set Brightness\n  range 0 - 200\n  < 100 = darker image\n  > 100 = brighter image", 100, Settings.LIMIT.GUI, 200);
			// Gamma is held as an integer percent, so 100 stands for 1.0 and 350 for 3.5, as the
			// description says.
			new Settings("video_gamma", "Set Gamme\n  range 0.5 - 3.5\n  multiply value with 100", 100, Settings.LIMIT.GUI, 350);

			new Settings("audio_active", "Enable audio output", 1, Settings.LIMIT.BOOL, 0);
			new Settings("show_fps", "Show framerate bottom right", 1, Settings.LIMIT.BOOL, 0);

			// Index into speedSettings for getSpeed, so it must stay within 0 to 4.
			new Settings("speed_select", 0);

			// getSpeed returns data from these, so speed_select 4 gives 200 while speed_4 keeps
			// its default.
			speedSettings = new Settings[]
			{
				new Settings("speed_0", 100),
				new Settings("speed_1", "custom speed in %", 50, Settings.LIMIT.GUI, 500),
				new Settings("speed_2", "custom speed in %", 75, Settings.LIMIT.GUI, 500),
				new Settings("speed_3", "custom speed in %", 150, Settings.LIMIT.GUI, 500),
				new Settings("speed_4", "custom speed in %", 200, Settings.LIMIT.GUI, 500)
			};
	
			// The default comes from App.LANGUAGE_FILE. It is not WxH text, so load accepts any
			// text for it.
			new Settings("language_file", "setup a language file\nall language files must be stored in a folder named language, relative to the emu path", App.LANGUAGE_FILE);
			if(App.isSystemInitialized(_System.SNES))
			{
				// Input bindings are WORD settings, saved as "0x" plus four hex digits and read
				// back as 16-bit hex.
				new Settings("snes_joypad_1_up", "Joypad1 up", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_1_down", "Joypad1 down", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_1_left", "Joypad1 left", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_1_right", "Joypad1 right", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_1_a", "Joypad1 A", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_1_b", "Joypad1 B", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_1_x", "Joypad1 X", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_1_y", "Joypad1 Y", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_1_l", "Joypad1 L", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_1_r", "Joypad1 R", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_1_select", "Joypad1 select", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_1_start", "Joypad1 start", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_2_up", "Joypad2 up", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_2_down", "Joypad2 down", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_2_left", "Joypad2 left", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_2_right", "Joypad2 right", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_2_a", "Joypad2 A", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_2_b", "Joypad2 B", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_2_x", "Joypad2 X", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_2_y", "Joypad2 Y", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_2_l", "Joypad2 L", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_2_r", "Joypad2 R", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_2_select", "Joypad2 select", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_joypad_2_start", "Joypad2 start", 0, Settings.LIMIT.WORD, 0);
	
				new Settings("snes_multitapa_1_up", "MultiTap1a up", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_1_down", "MultiTap1a down", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_1_left", "MultiTap1a left", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_1_right", "MultiTap1a right", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_1_a", "MultiTap1a A", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_1_b", "MultiTap1a B", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_1_x", "MultiTap1a X", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_1_y", "MultiTap1a Y", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_1_l", "MultiTap1a L", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_1_r", "MultiTap1a R", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_1_select", "MultiTap1a select", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_1_start", "MultiTap1a start", 0, Settings.LIMIT.WORD, 0);
	
				new Settings("snes_multitapb_1_up", "MultiTap1b up", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_1_down", "MultiTap1b down", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_1_left", "MultiTap1b left", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_1_right", "MultiTap1b right", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_1_a", "MultiTap1b A", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_1_b", "MultiTap1b B", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_1_x", "MultiTap1b X", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_1_y", "MultiTap1b Y", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_1_l", "MultiTap1b L", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_1_r", "MultiTap1b R", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_1_select", "MultiTap1b select", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_1_start", "MultiTap1b start", 0, Settings.LIMIT.WORD, 0);
	
				new Settings("snes_multitapc_1_up", "MultiTap1c up", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_1_down", "MultiTap1c down", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_1_left", "MultiTap1c left", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_1_right", "MultiTap1c right", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_1_a", "MultiTap1c A", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_1_b", "MultiTap1c B", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_1_x", "MultiTap1c X", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_1_y", "MultiTap1c Y", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_1_l", "MultiTap1c L", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_1_r", "MultiTap1c R", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_1_select", "MultiTap1c select", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_1_start", "MultiTap1c start", 0, Settings.LIMIT.WORD, 0);
	
				new Settings("snes_multitapd_1_up", "MultiTap1d up", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_1_down", "MultiTap1d down", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_1_left", "MultiTap1d left", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_1_right", "MultiTap1d right", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_1_a", "MultiTap1d A", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_1_b", "MultiTap1d B", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_1_x", "MultiTap1d X", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_1_y", "MultiTap1d Y", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_1_l", "MultiTap1d L", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_1_r", "MultiTap1d R", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_1_select", "MultiTap1d select", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_1_start", "MultiTap1d start", 0, Settings.LIMIT.WORD, 0);
	
				new Settings("snes_multitapa_2_up", "MultiTap2a up", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_2_down", "MultiTap2a down", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_2_left", "MultiTap2a left", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_2_right", "MultiTap2a right", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_2_a", "MultiTap2a A", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_2_b", "MultiTap2a B", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_2_x", "MultiTap2a X", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_2_y", "MultiTap2a Y", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_2_l", "MultiTap2a L", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_2_r", "MultiTap2a R", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_2_select", "MultiTap2a select", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapa_2_start", "MultiTap2a start", 0, Settings.LIMIT.WORD, 0);
	
				new Settings("snes_multitapb_2_up", "MultiTap2b up", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_2_down", "MultiTap2b down", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_2_left", "MultiTap2b left", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_2_right", "MultiTap2b right", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_2_a", "MultiTap2b A", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_2_b", "MultiTap2b B", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_2_x", "MultiTap2b X", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_2_y", "MultiTap2b Y", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_2_l", "MultiTap2b L", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_2_r", "MultiTap2b R", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_2_select", "MultiTap2b select", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapb_2_start", "MultiTap2b start", 0, Settings.LIMIT.WORD, 0);
	
				new Settings("snes_multitapc_2_up", "MultiTap2c up", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_2_down", "MultiTap2c down", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_2_left", "MultiTap2c left", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_2_right", "MultiTap2c right", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_2_a", "MultiTap2c A", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_2_b", "MultiTap2c B", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_2_x", "MultiTap2c X", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_2_y", "MultiTap2c Y", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_2_l", "MultiTap2c L", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_2_r", "MultiTap2c R", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_2_select", "MultiTap2c select", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapc_2_start", "MultiTap2c start", 0, Settings.LIMIT.WORD, 0);
	
				new Settings("snes_multitapd_2_up", "MultiTap2d up", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_2_down", "MultiTap2d down", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_2_left", "MultiTap2d left", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_2_right", "MultiTap2d right", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_2_a", "MultiTap2d A", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_2_b", "MultiTap2d B", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_2_x", "MultiTap2d X", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_2_y", "MultiTap2d Y", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_2_l", "MultiTap2d L", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_2_r", "MultiTap2d R", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_2_select", "MultiTap2d select", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_multitapd_2_start", "MultiTap2d start", 0, Settings.LIMIT.WORD, 0);
	
				new Settings("snes_mouse_1_x", "Mouse1 x", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_mouse_1_y", "Mouse1 y", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_mouse_1_l", "Mouse1 l", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_mouse_1_r", "Mouse1 r", 0, Settings.LIMIT.WORD, 0);
	
				new Settings("snes_mouse_2_x", "Mouse2 x", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_mouse_2_y", "Mouse2 y", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_mouse_2_l", "Mouse2 l", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_mouse_2_r", "Mouse2 r", 0, Settings.LIMIT.WORD, 0);
	
				new Settings("snes_superscope_2_x", "SuperScope x", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_superscope_2_y", "SuperScope y", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_superscope_2_trigger", "SuperScope trigger", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_superscope_2_cursor", "SuperScope cursor", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_superscope_2_turbo", "SuperScope turbo", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_superscope_2_pause", "SuperScope pause", 0, Settings.LIMIT.WORD, 0);
	
				new Settings("snes_justifier1_2_x", "Justifier1 x", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_justifier1_2_y", "Justifier1 y", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_justifier1_2_trigger", "Justifier1 trigger", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_justifier1_2_start", "Justifier1 start", 0, Settings.LIMIT.WORD, 0);
	
				new Settings("snes_justifier2_2_x", "Justifier2 x", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_justifier2_2_y", "Justifier2 y", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_justifier2_2_trigger", "Justifier2 trigger", 0, Settings.LIMIT.WORD, 0);
				new Settings("snes_justifier2_2_start", "Justifier2 start", 0, Settings.LIMIT.WORD, 0);
	
				// Port selectors are WORD settings too, so they are saved in hex form; port 1
				// starts at 1 and port 2 at 0.
				new Settings("snes_port_1", "Select Controller for Port 1\n",
					1, Settings.LIMIT.WORD, 0);
				new Settings("snes_port_2", "Select Controller for Port 2\n",
					0, Settings.LIMIT.WORD, 0);

				// Path settings default to empty text. Empty text is not a resolution, so load
				// stores whatever the file gives.
				new Settings("snes_path_rom", "setup standard path for rom (game) files", "");
				new Settings("snes_path_sram", "setup path for sram (battery) files\nno path means sram folder relative to app", "");
				new Settings("snes_path_savestate", "setup path for savestate files\nno path means savestate folder relative to app", "");
				new Settings("snes_path_cheat", "setup path for cheat files\nno path means cheat folder relative to app", "");
				new Settings("snes_path_sufami_turbo_bios", "Bios file for Sufami Turbo", "");
				new Settings("snes_path_bsx_bios", "Bios file for BS-X", "");
			}
			// SMS settings are created whether or not any system is initialized, so their names
			// are always found.
			new Settings("sms_joypad_1_up", "Joypad1 up", 0, Settings.LIMIT.WORD, 0);
			new Settings("sms_joypad_1_down", "Joypad1 down", 0, Settings.LIMIT.WORD, 0);
			new Settings("sms_joypad_1_left", "Joypad1 left", 0, Settings.LIMIT.WORD, 0);
			new Settings("sms_joypad_1_right", "Joypad1 right", 0, Settings.LIMIT.WORD, 0);
			new Settings("sms_joypad_1_a", "Joypad1 A", 0, Settings.LIMIT.WORD, 0);
			new Settings("sms_joypad_1_b", "Joypad1 B", 0, Settings.LIMIT.WORD, 0);

			new Settings("sms_joypad_2_up", "Joypad2 up", 0, Settings.LIMIT.WORD, 0);
			new Settings("sms_joypad_2_down", "Joypad2 down", 0, Settings.LIMIT.WORD, 0);
			new Settings("sms_joypad_2_left", "Joypad2 left", 0, Settings.LIMIT.WORD, 0);
			new Settings("sms_joypad_2_right", "Joypad2 right", 0, Settings.LIMIT.WORD, 0);
			new Settings("sms_joypad_2_a", "Joypad2 A", 0, Settings.LIMIT.WORD, 0);
			new Settings("sms_joypad_2_b", "Joypad2 B", 0, Settings.LIMIT.WORD, 0);

			new Settings("sms_lightgun_1_x-axis", "Lightgun1 x", 0, Settings.LIMIT.WORD, 0);
			new Settings("sms_lightgun_1_y-axis", "Lightgun1 y", 0, Settings.LIMIT.WORD, 0);
			new Settings("sms_lightgun_1_trigger", "Lightgun1 trigger", 0, Settings.LIMIT.WORD, 0);

			new Settings("sms_lightgun_2_x-axis", "Lightgun2 x", 0, Settings.LIMIT.WORD, 0);
			new Settings("sms_lightgun_2_y-axis", "Lightgun2 y", 0, Settings.LIMIT.WORD, 0);
			new Settings("sms_lightgun_2_trigger", "Lightgun2 trigger", 0, Settings.LIMIT.WORD, 0);

			new Settings("sms_pause_0_pause", "Pause", 0, Settings.LIMIT.WORD, 0);
	
			new Settings("sms_port_1", "Select Controller for Port 1\n",
				1, Settings.LIMIT.WORD, 0);
			new Settings("sms_port_2", "Select Controller for Port 2\n",
				0, Settings.LIMIT.WORD, 0);

			new Settings("sms_path_rom", "setup standard path for rom (game) files", "");
			new Settings("sms_path_sram", "setup path for sram (battery) files\nno path means sram folder relative to app", "");
			new Settings("sms_path_jp_bios", "japanese/korean Bios file for SMS", "");
			new Settings("sms_path_us_bios", "us/eu Bios file for SMS", "");
			new Settings("sms_path_savestate", "setup path for savestate files\nno path means savestate folder relative to app", "");
			new Settings("sms_path_cheat", "setup path for cheat files\nno path means cheat folder relative to app", "");

			new Settings("sms_unit", "Select SMS Base Unit\n  0 = SMS Unit 1  1 = SMS Unit 2",
				1, Settings.LIMIT.GUI, 1);
			new Settings("sms_use_bios", "Use prepared Bios files\n  0 = off  1 = on",
				1, Settings.LIMIT.BOOL, 0);

			// Ten recent entries; their count is the most setRecentList can take.
			recentSettings = new Settings[]
			{
				new Settings("recent0", "recently loaded roms", ""),
				new Settings("recent1", "recently loaded roms", ""),
				new Settings("recent2", "recently loaded roms", ""),
				new Settings("recent3", "recently loaded roms", ""),
				new Settings("recent4", "recently loaded roms", ""),
				new Settings("recent5", "recently loaded roms", ""),
				new Settings("recent6", "recently loaded roms", ""),
				new Settings("recent7", "recently loaded roms", ""),
				new Settings("recent8", "recently loaded roms", ""),
				new Settings("recent9", "recently loaded roms", "")
			};

			new Settings("lock", "dont change current rom list", 0, Settings.LIMIT.BOOL, 0);
		}
	}
}
