/*
 * Stand-in for the native half of the mixed MFC library, compiled into the part: the Windows SDK
 * handle type, the button state kept by the native COnOffButton, and the native functions that the
 * managed event sinks call. The native MFC dialogs themselves can't be had.
 */
using System;
using System.Windows.Forms;

/// <summary>
/// Opaque native window handle, used only through pointers.
/// </summary>
public struct HWND__
{
	public int unused;
}

unsafe partial struct COnOffButton
{
	public enum EButtonState
	{
		NONE,
		ON,
		OFF
	};

	/// <summary>
	/// The state the native button shows.
	/// </summary>
	internal EButtonState m_eState;
}

unsafe partial class Module1
{
	/// <summary>
	/// Sets the button's state.
	/// </summary>
	internal static void bbt(COnOffButton* pThis, COnOffButton.EButtonState eState)
	{
		pThis->m_eState = eState;
	}

	/// <summary>
	/// The state a click moves to: ON after OFF or NONE, OFF after ON.
	/// </summary>
	internal static COnOffButton.EButtonState bbu(COnOffButton* pThis)
	{
		return (pThis->m_eState == COnOffButton.EButtonState.ON) ? COnOffButton.EButtonState.OFF : COnOffButton.EButtonState.ON;
	}

	/// <summary>
	/// The graph dialog's point click; the sender's Tag holds the 1-based test number.
	/// </summary>
	internal static void atv(CServiceGraphHostDlg* pThis, object sender, EventArgs e)
	{
		Console.WriteLine("Service graph: test {0} clicked", ((Control)sender).Tag);
	}

	/// <summary>
	/// The media supply D12 test page's point click; the sender's Tag holds the 1-based test number.
	/// </summary>
	internal static void baa(CServiceMediaSupplyD12PageTest* pThis, object sender, EventArgs e)
	{
		Console.WriteLine("Media supply D12 test: test {0} clicked", ((Control)sender).Tag);
	}
}
