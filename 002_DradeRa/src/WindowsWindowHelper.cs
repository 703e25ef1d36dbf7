/*
 * Calls Win32 user32 and shell32 functions to find, focus, minimize, move and restyle a window and
 * to read taskbar state. The restyle methods read the window's current rectangle and rewrite its
 * GWL_STYLE bits. They then call SetWindowPos with SWP_FRAMECHANGED so the new frame is applied
 * while the top-left corner stays put. In the editor they return false without touching the
 * window.
 */
using System;
using System.Runtime.InteropServices;

using UnityEngine;

public static class WindowsWindowHelper
{
    /// <summary>
    /// Fields are marshalled in declared order, so this order must stay as it is for
    /// SHAppBarMessage to read it.
    /// </summary>
    public struct APPBARDATA
    {
        public uint cbSize;
        public IntPtr hWnd;
        public uint uCallbackMessage;
        public uint uEdge;
        public RectUser32 rc;
        public int lParam;
    }

    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public struct RectUser32
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public const int GWL_STYLE = -16;

    [DllImport("user32.dll")]
    public static extern IntPtr GetActiveWindow();
    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);
    [DllImport("user32.dll")]
    private static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);
    [DllImport("user32.dll")]
    public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
    [DllImport("user32.dll")]
    public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hwnd, int nCmdShow);
    /// <summary>
    /// These are two declarations of the same entry point. A uint message picks the IntPtr version,
    /// used for the taskbar rectangle, and an int message picks the int version, used for the state
    /// bits.
    /// </summary>
    [DllImport("shell32.dll", SetLastError = true)]
    private static extern IntPtr SHAppBarMessage(UInt32 dwMessage, ref APPBARDATA pData);
    [DllImport("shell32.dll", SetLastError = true)]
    private static extern int SHAppBarMessage(int dwMessage, ref APPBARDATA pData);
    [DllImport("user32.dll", SetLastError = true)]
    public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
    [DllImport("user32.dll")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
    [DllImport("user32.dll")]
    static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    [DllImport("user32.dll")]
    private static extern bool AdjustWindowRect (ref RECT lpRect, uint dwStyle, bool bMenu);
    
    /// <summary>
    /// This constant is uint and ABM_GETSTATE is int, which selects the matching SHAppBarMessage
    /// overload.
    /// </summary>
    const uint ABM_GETTASKBARPOS = 0x00000005;

    const int ABM_GETSTATE = 0x00000004;
    
    //state
    const int ABS_AUTOHIDE = 0x1;
    const int ABS_ALWAYSONTOP = 0x2;
    
    public const int WS_BORDER = 0x00800000;   // Window has a thin-line border
    public const int WS_DLGFRAME = 0x00400000; // Window has a double border
    public const int WS_CAPTION = WS_BORDER | WS_DLGFRAME;  // Window has a title bar
    public const int WS_SYSMENU = 0x00080000;  // Window has a window menu on its title bar
    public const int WS_MAXIMIZEBOX = 0x10000;
    public const int WS_MINIMIZEBOX = 0x20000;
    
    /// <summary>
    /// These are uint because WS_POPUP is above int's maximum, which is why the style math below
    /// uses unchecked casts.
    /// </summary>
    public const uint WS_VISIBLE = 0x10000000;
    public const uint WS_POPUP = 0x80000000;
    public const uint WS_OVERLAPPED = 0x00000000;
    public const uint WS_THICKFRAME = 0x00040000;

    /// <summary>
    /// Equals WS_CAPTION | WS_SYSMENU | WS_MINIMIZEBOX: 0xC00000 + 0x80000 + 0x20000, with no
    /// maximize box or resizing frame.
    /// </summary>
    public const int WS_BORDERED = 0x00CA0000;
    
    const UInt32 SWP_NOSIZE = 0x0001;
    const UInt32 SWP_NOMOVE = 0x0002;
    const UInt32 SWP_NOZORDER = 0x0004;
    const UInt32 SWP_FRAMECHANGED = 0x0020;
    const UInt32 SWP_SHOWWINDOW = 0x0040;

    public static IntPtr GetWindowHandle(string windowName)
    {
        return FindWindow(null, windowName);
    }
    
    public static void BringToForeground(IntPtr hWnd)
    {
        SetForegroundWindow(hWnd);
    }

    public static void MinimizeActiveWindow()
    {
        // 2 is SW_SHOWMINIMIZED.
        ShowWindow(GetActiveWindow(), 2);
    }

    public static bool IsTaskbarAutoHide()
    {
        APPBARDATA abd = new APPBARDATA();
        abd.cbSize = (uint) Marshal.SizeOf(abd);
        int uState = SHAppBarMessage(ABM_GETSTATE, ref abd);
        // For instance, state 0x3 (auto-hide and always-on-top) masks to 0x1, so the result is
        // true.
        return ((uState & ABS_AUTOHIDE) == ABS_AUTOHIDE);
	}

    public static int GetTaskbarHeight()
	{
        APPBARDATA abd = new APPBARDATA();
        abd.cbSize = (uint) Marshal.SizeOf(abd);

        // A zero result means the query failed, and 0 is returned as the size.
        if(SHAppBarMessage(ABM_GETTASKBARPOS, ref abd) != IntPtr.Zero)
        {
            return abd.rc.Bottom - abd.rc.Top;
        }
        return 0;
	}

    public static int GetTaskbarWidth()
    {
        APPBARDATA abd = new APPBARDATA();
        abd.cbSize = (uint) Marshal.SizeOf(abd);

        if(SHAppBarMessage(ABM_GETTASKBARPOS, ref abd) != IntPtr.Zero)
        {
            return abd.rc.Right - abd.rc.Left;
        }
        return 0;
    }

    public static Vector2Int GetBorderedFrameSize()
    {
        RECT frameSize = new RECT();
        // AdjustWindowRect grows the all-zero client rectangle outward by the frame, so Left and
        // Top turn negative. For example, (-8, -31, 8, 8) gives a frame size of 16 by 39.
        if(!AdjustWindowRect(ref frameSize, WS_VISIBLE | (uint) WS_BORDERED, false))
        {
            return Vector2Int.zero;
        }

        return new Vector2Int(frameSize.Right - frameSize.Left, frameSize.Bottom - frameSize.Top);
    }

    public static bool SetWindowBordered(IntPtr hWnd, int clientWidth, int clientHeight)
    {
        if(Application.isEditor){
            return false;
        }

        RECT r;
        // Keeps the current top-left so the restyle does not move the window.
        GetWindowRect(hWnd, out r);
        
        int wLong = GetWindowLong(hWnd, GWL_STYLE);
        // Drops popup, resizing frame and maximize box, then adds visible plus the bordered bits.
        wLong &= unchecked((int) (~( WS_POPUP | WS_THICKFRAME | WS_MAXIMIZEBOX)));
        wLong |= unchecked((int) (WS_VISIBLE | (uint) WS_BORDERED));
        SetWindowLong(hWnd, GWL_STYLE, (uint) wLong);

        Vector2Int frameSize = GetBorderedFrameSize();
        // The outer size adds the frame to the requested client size, so 1280 by 720 with a 16 by
        // 39 frame becomes 1296 by 759. SWP_NOZORDER keeps the z-order, so the zero insert-after
        // handle is ignored.
        SetWindowPos(hWnd, IntPtr.Zero, r.Left, r.Top, clientWidth + frameSize.x, clientHeight + frameSize.y, SWP_NOZORDER | SWP_FRAMECHANGED | SWP_SHOWWINDOW);

        return true;
    }

    public static bool SetWindowBorderless(IntPtr hWnd, int width, int height)
    {
        if(Application.isEditor){
            return false;
        }

        RECT r;
        GetWindowRect(hWnd, out r);
        
        int wLong = GetWindowLong(hWnd, GWL_STYLE);
        // Removes caption, system menu, minimize and maximize boxes and the resizing frame.
        wLong &= unchecked((int) ~(WS_CAPTION | WS_MAXIMIZEBOX | WS_MINIMIZEBOX | WS_SYSMENU | (int) WS_THICKFRAME));
        wLong |= unchecked((int) (WS_VISIBLE | WS_POPUP));
        SetWindowLong(hWnd, GWL_STYLE, (uint) wLong);

        // No frame is added here, so width and height become the whole window size.
        SetWindowPos(hWnd, IntPtr.Zero, r.Left, r.Top, width, height, SWP_NOZORDER | SWP_FRAMECHANGED | SWP_SHOWWINDOW);

        return true;
    }

    public static void RefreshWindowPosition(IntPtr hWnd, int width, int height)
    {
        RECT r;
        GetWindowRect(hWnd, out r);
        // Moves one pixel right and up, then back, so the window ends at its original corner with
        // the given size.
        MoveWindow(hWnd, r.Left + 1, r.Top -1, width, height, true);
        MoveWindow(hWnd, r.Left, r.Top, width, height, true);
    }
}
