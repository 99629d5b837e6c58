/*
 * Wraps a native window handle as an IWin32Window, so Windows Forms calls can take that window as
 * owner.
 */
using System;
using System.Windows.Forms;

namespace Microsoft.VisualC.MFC
{
  public class CWin32Window
    : IWin32Window
  {
    public unsafe CWin32Window(HWND__* hWnd)
    {
      m_hWnd = hWnd;
    }
    public virtual unsafe IntPtr Handle
    {
      get
      {
        IntPtr handle = (IntPtr)(void*)m_hWnd;
        return handle;
      }
    }

    private unsafe HWND__* m_hWnd;
  }
}
