/*
 * Registers system-wide hotkeys through the Win32 RegisterHotKey API and calls back .NET handlers
 * when they are pressed. Each instance holds one key combination for one window. Init derives an
 * id from the modifier and key, registers it, and records the instance in a static table keyed by
 * that id. The first instance added to an empty table hooks its window's message loop, and that
 * one static hook looks up the pressed id and runs the matching instance's handlers. Reregister
 * and Unregister remove the old id from both Windows and the table, and the finalizer also
 * unregisters.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using com.Drareno.Resource;

/// <summary>
/// 载入快捷键
/// </summary>
public sealed partial class HotKeyRegistration
{
    /// <summary>
    /// 声明 API 函數
    /// </summary>
    /// <param name="hWnd"></param>
    /// <param name="id"></param>
    /// <param name="fsModifiers"></param>
    /// <param name="vk"></param>
    /// <returns></returns>
    [DllImport("user32", EntryPoint = "RegisterHotKey")]
    private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

    /// <summary>
    /// 解除热键
    /// </summary>
    /// <param name="hWnd"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    [DllImport("user32", EntryPoint = "UnregisterHotKey")]
    private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

    // Fields
    private int _hotKeyId;
    /// <summary>
    /// Handle of the owning window; RegisterHotKey, UnregisterHotKey and the hook lookup all use
    /// it.
    /// </summary>
    private IntPtr _windowHandle;
    private Window _window;

    private uint _modifier;
    private uint _vk;

    //唯一热键ID和HotKey映射表
    private static Hashtable hotKeyTable = new Hashtable();

    /// <summary>
    /// 検出快捷鍵的響應事件
    /// </summary>
    public delegate void HotKeyPressedHandler();

    /// <summary>
    /// PressedHandler 委托
    /// </summary>
    private HotKeyPressedHandler PressedHandler;

    /// <summary>
    /// 接收快捷键响应事件
    /// </summary>
    /// <param name="Handler"></param>
    public void AddPressedHandler(HotKeyPressedHandler Handler)
    {
        // Adds the handler without a lock: the combined delegate is stored only if the field still
        // holds the value just read, otherwise the loop retries with the newer value.
        HotKeyPressedHandler pressedHandle = PressedHandler;
        HotKeyPressedHandler tmpHandler;
        do
        {
            tmpHandler = pressedHandle;
            HotKeyPressedHandler combinedHandler = (HotKeyPressedHandler)Delegate.Combine(tmpHandler, Handler);
            pressedHandle = System.Threading.Interlocked.CompareExchange<HotKeyPressedHandler>(ref PressedHandler, combinedHandler, tmpHandler);
        }
        while (pressedHandle != tmpHandler);
    }

    /// <summary>
    /// 释放HotKey对象接收到的事件
    /// </summary>
    /// <param name="Handler"></param>
    public void RemovePressedHandler(HotKeyPressedHandler Handler)
    {
        HotKeyPressedHandler pressedHandle = PressedHandler;
        HotKeyPressedHandler tmpHandler;
        do
        {
            tmpHandler = pressedHandle;
            HotKeyPressedHandler removeHandler = (HotKeyPressedHandler)Delegate.Remove(tmpHandler, Handler);
            pressedHandle = System.Threading.Interlocked.CompareExchange<HotKeyPressedHandler>(ref PressedHandler, removeHandler, tmpHandler);
        }
        while (pressedHandle != tmpHandler);
    }

    /// <summary>
    /// 注册快捷键
    /// </summary>
    /// <param name="window"></param>
    /// <param name="mod"></param>
    /// <param name="vk"></param>
    /// <param name="ShortCutStr"></param>
    public HotKeyRegistration(Window window, ModifierKeys mod, Keys vk, string ShortCutStr)
    {
        Init(window, mod, vk, ShortCutStr);
    }

    /// <summary>
    /// 修改已经注册的快捷键
    /// </summary>
    /// <param name="window"></param>
    /// <param name="mod"></param>
    /// <param name="vk"></param>
    /// <param name="ShortCutStr"></param>
    public void Reregister(Window window, ModifierKeys mod, Keys vk, string ShortCutStr)
    {
        //先解除原来的快捷鍵
        UnregisterHotKey(_windowHandle, _hotKeyId);
        hotKeyTable.Remove(_hotKeyId);

        //再注册新的快捷鍵
        Init(window, mod, vk, ShortCutStr);
    }

    public void Unregister(Window window, ModifierKeys mod, Keys vk)
    {
        //先解除原来的快捷鍵
        UnregisterHotKey(_windowHandle, _hotKeyId);
        hotKeyTable.Remove(_hotKeyId);
    }

    /// <summary>
    /// 翻译快捷键提示文本
    /// </summary>
    /// <param name="rs"></param>
    /// <returns></returns>
    private string Translate(string rs)
    {
        return libLan.I18N(rs);
    }

    private void Init(Window window, ModifierKeys mod, Keys vk, string ShortCutStr)
    {
        _windowHandle = new WindowInteropHelper(window).Handle;
        _window = window;
        _modifier = (uint)mod;
        _vk = (uint)vk;
        // The WPF ModifierKeys flags (Alt 1, Control 2, Shift 4, Windows 8) fit in the low four
        // bits, so multiplying the key by 16 keeps ids apart; for Ctrl+A, 2 + 65 * 16 = 1042.
        _hotKeyId = (int)_modifier + (int)_vk * 16;

        // A combination with no modifier or no key is not registered with Windows, but it still
        // goes into the table below.
        if ((int)mod != 0 && vk != 0)
        {
            // A second instance with an identical combination is rejected before Windows is asked,
            // with the shortcut text inserted into the localized message.
            if (hotKeyTable.ContainsKey(_hotKeyId))
            {
                throw new Exception(String.Format(Translate("txtKeymap0001"), ShortCutStr));
            }

            if (!RegisterHotKey(_windowHandle, _hotKeyId, _modifier, _vk))
            {
                throw new Exception(String.Format(Translate("txtKeymap0002"), ShortCutStr));
            }
        }

        // Only the first entry hooks a window; later registrations rely on that single hook, which
        // serves every id in the table.
        if (hotKeyTable.Count == 0)
        {
            if (!HookWindow(this))
            {
                throw new Exception(String.Format(Translate("txtKeymap0003"), ShortCutStr));
            }
        }
        hotKeyTable[_hotKeyId] = this;
    }

    /// <summary>
    /// Hooks the window.
    /// </summary>
    /// <param name="hotKey">The hot key.</param>
    /// <returns>True if we have hooked the window, False if we havent.</returns>
    private static bool HookWindow(HotKeyRegistration hotKey)
    {
        if (hotKey._window == null || hotKey._windowHandle == IntPtr.Zero)
            return false;

        HwndSource source = HwndSource.FromHwnd(hotKey._windowHandle);
        if (source == null)
            return false;

        source.AddHook(HotKeyWindowHook);
        return true;
    }


    ~HotKeyRegistration()
    {
        try
        {
            UnregisterHotKey(_windowHandle, _hotKeyId);
        }
        catch { }
    }

    /// <summary>
    /// WM_HOTKEY carries the registered id in wParam, which is the table key. The message is never
    /// marked handled, and zero is returned for every message.
    /// </summary>
    private static IntPtr HotKeyWindowHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        //0x0312 WM_HOTKEY
        if (msg == 0x0312)
        {
            HotKeyRegistration hotKey = (HotKeyRegistration)hotKeyTable[(int)wParam];
            if (hotKey.PressedHandler != null)
            {
                hotKey.PressedHandler();
            }
        }
        return IntPtr.Zero;
    }
}
