/* Stand-in for the Windows user32 library, built with gcc as libuser32.so so that Mono finds it
 * for "user32.dll". It exports only AnimateWindow, which FormularioCuadroMensaje calls to fade the
 * message box in and out; here the window simply shows or hides without the animation. */
int AnimateWindow(void *hwnd, int dwTime, int dwFlags)
{
    (void)hwnd;
    (void)dwTime;
    (void)dwFlags;
    return 1;
}
