/* Stands in for the Windows user32.dll functions that the program's start (DrawStandalone) and the editor call
   by P/Invoke, so that those calls run under Mono on Linux. Mono loads this library for
   [DllImport("user32.dll")] as libuser32.so from the folder of the calling assembly (other spellings
   of the name through the dllmap in DrawStandalone's App.config). Only the functions called are exported. */

/* GetGuiResources: the count of GDI (uiFlags 0) or USER (uiFlags 1) objects a process holds. This
   system keeps no such objects, so the count is 0 (also what Windows returns when it cannot tell). */
int GetGuiResources(void *hProcess, unsigned int uiFlags)
{
    (void)hProcess; (void)uiFlags;
    return 0;
}

/* SetForegroundWindow: Mono's window handles are not windows this library knows, so the window is
   not brought forward and 0 (not done) is returned, as Windows does when it refuses. */
int SetForegroundWindow(void *hWnd)
{
    (void)hWnd;
    return 0;
}

/* SetClipboardViewer / ChangeClipboardChain (the editor's structure resolver dialog): this system keeps no
   clipboard viewer chain, so the window joins none, no WM_DRAWCLIPBOARD follows, and the next viewer is NULL. */
void *SetClipboardViewer(void *hWndNewViewer)
{
    (void)hWndNewViewer;
    return 0;
}

int ChangeClipboardChain(void *hWndRemove, void *hWndNewNext)
{
    (void)hWndRemove; (void)hWndNewNext;
    return 1;
}
