/*
 * Shows or hides the process console window through Win32 calls. Show creates a console when the
 * process has none, or else makes the existing window visible. Hide hides whatever window
 * GetConsoleWindow returns.
 */
using System;
using System.Runtime.InteropServices;

namespace RG.fio_allenbradley
{
    static class ConsoleWindow
    {
        const int SW_HIDE = 0;
        const int SW_SHOW = 5;

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool AllocConsole();

        [DllImport("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();
        
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public static void Show()
        {
            var handle = GetConsoleWindow();

            // A zero handle means no console is attached, so one is allocated instead of shown.
            if (handle == IntPtr.Zero)
            {
                AllocConsole();
            }
            else
            {
                ShowWindow(handle, SW_SHOW);
            }
        }

        public static void Hide()
        {
            var handle = GetConsoleWindow();
            ShowWindow(handle, SW_HIDE);
        }
    }
}
