/*
 * Collects the visible, titled top-level windows of one process by enumerating all top-level
 * windows through user32 P/Invoke. The callback filters each handle in turn and records the
 * matching ones in a dictionary from handle to title. Every branch returns true, so the
 * enumeration always runs to the last window.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Shared.Util {
	public static class GTWindowHandleInfoUtil {
	
		private delegate bool GTEnumWindowsProcess(IntPtr hWnd, int lParam);

		public static IDictionary<IntPtr, string> GetOpenWindowsFromPid(int processId) {
            var hShellWindow = GTSafeNativeMethods.GetShellWindow();
			var dictWindows = new Dictionary<IntPtr, string>();
			// EnumWindows calls the anonymous callback synchronously, so dictWindows is complete
			// once this call returns.
			GTSafeNativeMethods.EnumWindows(delegate(IntPtr hWnd, int lParam) {
				if (hWnd == hShellWindow) return true; //Skip
				if (!GTSafeNativeMethods.IsWindowVisible(hWnd)) return true; //Skip
				var length = GTSafeNativeMethods.GetWindowTextLength(hWnd);
				if (length == 0) return true; //Skip

				uint windowPid;
				GTSafeNativeMethods.GetWindowThreadProcessId(hWnd, out windowPid);
				if (windowPid != processId) return true; //Skip

				var stringBuilder = new StringBuilder(length);
				// nMaxCount counts the terminating null, so length + 1 lets a title of length
				// characters be copied whole.
				GTSafeNativeMethods.GetWindowText(hWnd, stringBuilder, length + 1);
				dictWindows.Add(hWnd, stringBuilder.ToString());
				return true;
			}, 0);
			return dictWindows;
		}

        /// <summary>
        /// GetWindowText is declared with CharSet.Unicode, so titles are read as UTF-16 through the
        /// wide entry point.
        /// </summary>
        private static class GTSafeNativeMethods {
            [DllImport("user32.dll", EntryPoint = "EnumWindows")]
            internal static extern bool EnumWindows(GTEnumWindowsProcess enumFunc, int lParam);

            [DllImport("user32.dll", EntryPoint = "GetShellWindow")]
            internal static extern IntPtr GetShellWindow();

            [DllImport("user32.dll", EntryPoint = "GetWindowText", CharSet = CharSet.Unicode)]
            internal static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

            [DllImport("user32.dll", EntryPoint = "GetWindowTextLength")]
            internal static extern int GetWindowTextLength(IntPtr hWnd);

            [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId", SetLastError = true)]
            internal static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

            [DllImport("user32.dll", EntryPoint = "IsWindowVisible")]
            internal static extern bool IsWindowVisible(IntPtr hWnd);
        }
	}
}
