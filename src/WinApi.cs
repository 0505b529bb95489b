/*
 * Win32 constants and user32 imports covering window animation, message sending, painting through
 * window device contexts, and mouse capture.
 */
using System.Runtime.InteropServices;

namespace Dalrazo.Rf
{
    internal static class WinApi
    {
        /// <summary>
        /// AnimateWindow flags are separate bits and combine with OR. For example, AW_SLIDE |
        /// AW_HOR_POSITIVE is 0x40001.
        /// </summary>
        public const int AW_HOR_POSITIVE = 0x00000001;
        public const int AW_HOR_NEGATIVE = 0x00000002;
        public const int AW_VER_POSITIVE = 0x00000004;
        public const int AW_VER_NEGATIVE = 0x00000008;
        public const int AW_CENTER = 0x00000010;
        public const int AW_HIDE = 0x00010000;
        public const int AW_ACTIVATE = 0x00020000;
        public const int AW_SLIDE = 0x00040000;
        public const int AW_BLEND = 0x00080000;

        public const int WM_NCPAINT = 0x85;
        public const int WM_ERASEBKGND = (0x14); 
        public const int WM_PAINT = 0xF; 

        /// <summary>
        /// GetDCEx options. DCX_WINDOW asks for a DC covering the whole window, including the
        /// non-client area that WM_NCPAINT repaints.
        /// </summary>
        public const int DCX_WINDOW = 0x1; 
        public const int DCX_CACHE = 0x2; 
        public const int DCX_PARENTCLIP = 0x20; 

        public const int WS_EX_CLIENTEDGE = 0x200;
        public const int WS_BORDER = 0x00800000; 
        
        /// <summary>
        /// WM_SETREDRAW with wParam 0 stops a window from redrawing, and with 1 lets it redraw
        /// again.
        /// </summary>
        public const int WM_SETREDRAW = 0x0B; 

        /// <summary>
        /// WM_NCLBUTTONDOWN with HTCAPTION reports a left-button press on the title bar.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HTCAPTION = 2; 

        [DllImport("user32.dll")]
        public static extern int AnimateWindow(System.IntPtr hwnd, int dwTime, int dwFlags);

        /// <summary>
        /// This declaration takes int parameters, so wParam and lParam carry only 32-bit values.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SendMessage(System.IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        /*
         * hwnd: El manejador (handle) de la ventana...
         * fdwOptions: Son las opciones... 
         */ 
        public static extern System.IntPtr GetDCEx(System.IntPtr hwnd, System.IntPtr hrgnclip, uint fdwOptions);

        [DllImport("user32.dll")]
        /*
         * hwnd: El handle del control (o el formulario) que crea la DC. 
         * hdc : El handle de la DC que temporalmente creamos y que debemos liberar manualmente...
         */
        public static extern int ReleaseDC(System.IntPtr hwnd, System.IntPtr hDC);

        /// <summary>
        /// Releases the mouse capture held by a window of the calling thread.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern bool ReleaseCapture();
    }
}
