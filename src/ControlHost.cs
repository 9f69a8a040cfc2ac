/*
 * Embeds a native Win32 "static" child window in a WPF layout and keeps it painted solid black.
 * The size is fixed at construction. BuildWindowCore creates the child under the parent handle WPF
 * supplies and stores the handle for the other members. WndProc answers WM_PAINT by filling the
 * window through setBlack, and DestroyWindowCore tears the window down. The handle is exposed
 * through hwndHostBox so other code can address the native window directly.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace QuaroLor
{
	// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/winui/winui/windowsuserinterface/windowing/windows/windowreference/windowclasses/alistboxclass.asp
	internal class ControlHost : HwndHost
	{
		internal const int 
			WS_CHILD = 0x40000000,
			WS_VISIBLE = 0x10000000,
			LBS_NOTIFY = 0x00000001,
			HOST_ID = 0x00000002,
			LISTBOX_ID = 0x00000001,
			WS_VSCROLL = 0x00200000,
			WS_BORDER = 0x00800000,
			WS_EX_TRANSPARENT = 0x00000020,
			LBN_SELCHANGE = 0x00000001;

		internal const int
			WM_COMMAND = 0x0111,
			WM_CREATE = 0x0001,
			WM_SHOWWINDOW = 0x0018,
			WM_PAINT = 0x000F;
			
		internal const int
			LB_GETCURSEL = 0x0188,
			LB_GETTEXTLEN = 0x018A,
			LB_ADDSTRING = 0x0180,
			LB_GETTEXT = 0x0189,
			LB_DELETESTRING = 0x0182,
			LB_GETCOUNT = 0x018B;

		/// <summary>
		/// Native handle of the child window. It is zero until BuildWindowCore runs and is reset
		/// there before each rebuild.
		/// </summary>
		private IntPtr hwndHost;

		/// <summary>
		/// Pixel size used both to create the window and to size the black fill region.
		/// </summary>
		private int hostHeight, hostWidth;

		#region struct

		/// <summary>
		/// Exists only to give PAINTSTRUCT its Win32 layout, four 32-bit edges in left, top, right,
		/// bottom order, so the fields are never read.
		/// </summary>
		public struct RECT
		{
			private int _Left;
			private int _Top;
			private int _Right;
			private int _Bottom;
		}
		
		/// <summary>
		/// Mirrors the Win32 PAINTSTRUCT field for field; each bool marshals as a 4-byte BOOL and
		/// rgbReserved as an inline 32-byte array, which keeps the struct size right for BeginPaint
		/// and EndPaint.
		/// </summary>
		private struct PAINTSTRUCT
		{
			public IntPtr hdc;
			public bool fErase;
			public RECT rcPaint;
			public bool fRestore;
			public bool fIncUpdate;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] rgbReserved;
		}
		#endregion

		#region Win32

		[DllImport("user32.dll", EntryPoint = "CreateWindowEx", CharSet = CharSet.Unicode)]
		internal static extern IntPtr CreateWindowEx(int dwExStyle, string lpszClassName, string lpszWindowName, int style, int x, int y, int width, int height, IntPtr hwndParent, IntPtr hMenu, IntPtr hInst, [MarshalAs(UnmanagedType.AsAny)] object pvParam);

		[DllImport("user32.dll", EntryPoint = "DestroyWindow", CharSet = CharSet.Unicode)]
		internal static extern bool DestroyWindow(IntPtr hwnd);

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Unicode)]
		internal static extern int SendMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// This overload passes a StringBuilder as a writable wide-character buffer for messages
		/// that copy text out; the caller must size it first.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Unicode)]
		internal static extern int SendMessage(IntPtr hwnd, int msg, int wParam, [MarshalAs(UnmanagedType.LPWStr)]System.Text.StringBuilder lParam);

		/// <summary>
		/// This overload marshals a string as a read-only wide-character pointer for messages that
		/// take text in.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Unicode)]
		internal static extern IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wParam, string lParam);

		[DllImport("user32.dll")]
		private static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
		
		[DllImport("gdi32.dll")]
		private static extern bool FillRgn(IntPtr hdc, IntPtr hrgn, IntPtr hbr);
		
		[DllImport("gdi32.dll")]
		private static extern IntPtr CreateRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

		[DllImport("gdi32.dll")]
		private static extern IntPtr CreateSolidBrush(uint crColor);

		[DllImport("gdi32.dll")]
		private static extern bool DeleteObject(IntPtr hObject);

		[DllImport("user32.dll")]
       	private static extern IntPtr BeginPaint(IntPtr hwnd, out PAINTSTRUCT lpPaint);

        [DllImport("user32.dll")]
        private static extern bool EndPaint(IntPtr hWnd, [In] ref PAINTSTRUCT lpPaint);
		#endregion
 
		/// <summary>
		/// The casts truncate toward zero, so 120.7 by 80.2 becomes a 120 by 80 pixel window.
		/// </summary>
		public ControlHost(double height, double width)
		{
			this.hostHeight = (int)height;
			this.hostWidth = (int)width;
			this.hwndHost = (IntPtr)0;
		}

		public IntPtr hwndHostBox {
			get {
				return this.hwndHost;
			}
		}
 
		/// <summary>
		/// Any window left from an earlier build is destroyed first so the host never holds two
		/// children. For a child window the hMenu slot carries the control ID, here HOST_ID.
		/// </summary>
		protected override System.Runtime.InteropServices.HandleRef BuildWindowCore(System.Runtime.InteropServices.HandleRef hwndParent)
		{
			if(this.hwndHost != (IntPtr)0) {
				DestroyWindow(this.hwndHost);
				this.hwndHost = (IntPtr)0;
			}
			this.hwndHost = CreateWindowEx(
				0, "static", "",
				WS_CHILD | WS_VISIBLE,
				0, 0, this.hostWidth, this.hostHeight,
				hwndParent.Handle,
				(IntPtr)HOST_ID,
				IntPtr.Zero,
				0
			);
			return new HandleRef(this, this.hwndHost);
		}

		/// <summary>
		/// Gets a device context for the whole window, then fills a region from (0,0) to hostWidth
		/// by hostHeight with a black brush. The brush and region are GDI objects the code owns, so
		/// both are deleted after the fill, and the DC is released to the same window it came from.
		/// </summary>
		public void setBlack() {
			IntPtr hdc = GetDC(this.hwndHost);
  			IntPtr hBrush = CreateSolidBrush((uint)System.Drawing.ColorTranslator.ToWin32(System.Drawing.Color.Black));
			IntPtr hRgn = CreateRectRgn(0, 0, this.hostWidth, this.hostHeight);
			FillRgn(hdc, hRgn, hBrush);
			DeleteObject(hRgn);
			DeleteObject(hBrush);
			ReleaseDC(this.hwndHost, hdc);
		}
 
		protected override void DestroyWindowCore(HandleRef hwnd)
		{
			DestroyWindow(hwnd.Handle);
		}
 
		/// <summary>
		/// Only WM_PAINT is marked handled. Every other message returns with handled false, so
		/// WPF's default processing still sees it.
		/// </summary>
		protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			handled = false;
			PAINTSTRUCT ps;
			switch(msg) {
				case WM_PAINT:
					// BeginPaint validates the update region. Without the BeginPaint and EndPaint
					// pair, Windows would keep posting WM_PAINT.
					BeginPaint(hwnd, out ps);
					this.setBlack();
					EndPaint(hwnd, ref ps);
					handled = true;
					break;
			}
 
			return IntPtr.Zero;
		}
	}
}
