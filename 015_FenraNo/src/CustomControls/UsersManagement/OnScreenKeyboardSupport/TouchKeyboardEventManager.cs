/*
 * Gives access to the Windows input pane (the touch keyboard) of one window. The pane is asked for
 * through the WinRT InputPane class's interop interface; where Windows has none (before Windows 10,
 * or on other systems), TouchkeyboardSupported is false.
 */
using System;
using System.Runtime.InteropServices;

namespace FenraNo.CustomControls.OnScreenKeyboardSupport
{
    public class TouchKeyboardEventManager : IDisposable
    {
        private const string InputPaneClassName = "Windows.UI.ViewManagement.InputPane";
        private IInputPane2 _inputPane;

        public TouchKeyboardEventManager(IntPtr hwnd)
        {
            IntPtr className = IntPtr.Zero;
            try
            {
                WindowsCreateString(InputPaneClassName, InputPaneClassName.Length, out className);
                Guid interopIid = typeof(IInputPaneInterop).GUID;
                RoGetActivationFactory(className, ref interopIid, out IInputPaneInterop interop);
                Guid paneIid = typeof(IInputPane2).GUID;
                _inputPane = (IInputPane2)interop.GetForWindow(hwnd, ref paneIid);
            }
            catch (Exception e) when (e is COMException || e is DllNotFoundException || e is EntryPointNotFoundException || e is InvalidCastException)
            {
                _inputPane = null;
            }
            finally
            {
                if (className != IntPtr.Zero)
                {
                    WindowsDeleteString(className);
                }
            }
        }

        /// <summary>
        /// <c>true</c> when Windows gave an input pane for the window.
        /// </summary>
        public bool TouchkeyboardSupported => _inputPane != null;

        public IInputPane2 GetInputPane()
        {
            return _inputPane;
        }

        public void Dispose()
        {
            if (_inputPane != null)
            {
                Marshal.ReleaseComObject(_inputPane);
                _inputPane = null;
            }
        }

        [DllImport("combase.dll", PreserveSig = false)]
        private static extern void RoGetActivationFactory(IntPtr activatableClassId, [In] ref Guid iid, [MarshalAs(UnmanagedType.Interface)] out IInputPaneInterop factory);

        [DllImport("combase.dll", PreserveSig = false)]
        private static extern void WindowsCreateString([MarshalAs(UnmanagedType.LPWStr)] string sourceString, int length, out IntPtr hstring);

        [DllImport("combase.dll", PreserveSig = false)]
        private static extern void WindowsDeleteString(IntPtr hstring);

        [ComImport, Guid("75CF2C57-9195-4931-8332-F0B409E916AF"), InterfaceType(ComInterfaceType.InterfaceIsIInspectable)]
        private interface IInputPaneInterop
        {
            [return: MarshalAs(UnmanagedType.IInspectable)]
            object GetForWindow(IntPtr appWindow, [In] ref Guid riid);
        }

        /// <summary>
        /// The input pane: shows or hides the touch keyboard.
        /// </summary>
        [ComImport, Guid("8A6B3F26-7090-4793-944C-C3F2CDE26276"), InterfaceType(ComInterfaceType.InterfaceIsIInspectable)]
        public interface IInputPane2
        {
            [return: MarshalAs(UnmanagedType.U1)]
            bool TryShow();

            [return: MarshalAs(UnmanagedType.U1)]
            bool TryHide();
        }
    }
}
