/*
 * Turns the configured window and fullscreen size strings into pixel sizes and picks the one in
 * use. The constructor parses each list once and shrinks window sizes so that the window plus its
 * border and caption fits the work area. getResoltion then picks an entry by the fullscreen flag
 * and the matching mode index from Config.
 */
using System;
using System.Windows;
using System.Text.RegularExpressions;

namespace QuaroLor
{
    class Resolution
    {
		struct ResParams
		{
			public int width;
			public int height;
		}

		private ResParams[] winResParams;
		private ResParams[] fsResParams;
		private Config cfg;
		private MainWindow mainwindow;

		public Resolution(MainWindow mainwindow, Config cfg, Settings[] windowRes, Settings[] fullscreenRes)
		{
			this.cfg = cfg;
			this.mainwindow = mainwindow;

			// Five slots each, matching the five entries Config creates for each list.
			winResParams = new ResParams[5];
			fsResParams = new ResParams[5];

			int i = 0;
			foreach(var res in windowRes)
			{
				int width = 0, height = 0;
				// A string that fails parsing leaves width and height at 0.
				convertResolutionToInt(res.str_data, ref width, ref height);
				ShrinkToMaxResolution(ref width, ref height);
				
				winResParams[i].width = width;
				winResParams[i++].height = height;
			}

			i = 0;
			foreach(var res in fullscreenRes)
			{
				int width = 0, height = 0;
				convertResolutionToInt(res.str_data, ref width, ref height);
				fsResParams[i].width = width;
				fsResParams[i++].height = height;
			}
		}

		public void getResoltion(ref int width, ref int height)
		{
			bool isFullscreen = cfg.get<bool>("fullscreen");
			int value = !isFullscreen ? cfg.get<int>("video_mode_window")
					  : cfg.get<int>("video_mode_fullscreen");
			var resolution = !isFullscreen ? winResParams[value] : fsResParams[value];

			width = resolution.width;
			height = resolution.height;
		}

		public void ShrinkToMaxResolution(ref int width, ref int height)
		{
			int workArea_width = mainwindow.getDim(MainWindow.DimType.WORK_AREA_WIDTH);
			int workArea_height = mainwindow.getDim(MainWindow.DimType.WORK_AREA_HEIGHT);
			int windowOffset_x = mainwindow.getDim(MainWindow.DimType.WINDOW_BORDER_WIDTH);
			int windowOffset_y = mainwindow.getDim(MainWindow.DimType.WINDOW_CAPTION_AND_BORDER_HEIGT);

			// For example, a work area 1366 wide with a 16-pixel border and width 1500 gives 1350.
			if(windowOffset_x + width > workArea_width)
			{
				width = workArea_width - windowOffset_x;
			}

			if(windowOffset_y + height > workArea_height)
			{
				height = workArea_height - windowOffset_y;
			}
		}

		public static bool convertResolutionToInt(string resolution, ref int width, ref int height)
		{
			if(isResolution(resolution) == false) return false;
			// Once isResolution has passed, this finds exactly two numbers: width first, then
			// height.
			Regex regex = new Regex(@"[1-9]{1}[0-9]{2,3}");
			var matches = regex.Matches(resolution);
			int count = 0;
			foreach(var match in matches)
			{
				if(count == 0) width = Convert.ToInt32(match.ToString());
				else if(count == 1) height = Convert.ToInt32(match.ToString());
				count++;
			}

			if(count != 2) return false;
			return true;
		}

		public static bool isResolution(string data)
		{
			// Each side needs 3 or 4 digits without a leading zero, joined by a lowercase x.
			// "1280x720" passes, while "80x60" and "1280X720" do not.
			Regex regex = new Regex(@"^[1-9]{1}[0-9]{2,3}[x][1-9]{1}[0-9]{2,3}$");
			if(regex.IsMatch(data, 0))
			{
				return true;
			}
			return false;
		}
    }
}
