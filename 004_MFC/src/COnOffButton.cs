/*
 * Lets managed button events call back into a native COnOffButton object held by raw pointer. A
 * delegate_proxy_type is built with that pointer and its handlers are wired to events. After
 * detach clears the pointer, any handler call throws ArgumentNullException. A click passes
 * Module1.bbu's result for the target to Module1.bbt, while a timer tick passes EButtonState.NONE
 * instead.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;


[StructLayout(LayoutKind.Sequential, Size = 288)]
unsafe partial struct COnOffButton
{
	public class delegate_proxy_type
	{
		public delegate_proxy_type( COnOffButton* pNativeTarget )
		{
			m_p_native_target = pNativeTarget;
		}

		public void detach()
		{
			m_p_native_target = null;
		}

		public void OnButtonClicked( System.Object arg0, EventArgs arg1 )
		{
			if ( m_p_native_target == null )
			{
				throw new System.ArgumentNullException( "Delegate call failed: Native sink was not attached or has already detached from the managed proxy (m_p_native_target == NULL). Hint: see if native sink was destructed or not constructed properly" );
			}
			COnOffButton* pThis;
			pThis = m_p_native_target;
			Module1.bbt(pThis,  Module1.bbu(pThis) );
		}

		public void OnButtonTimer( System.Object arg0, EventArgs arg1 )
		{
			if ( m_p_native_target == null )
			{
				throw new System.ArgumentNullException( "Delegate call failed: Native sink was not attached or has already detached from the managed proxy (m_p_native_target == NULL). Hint: see if native sink was destructed or not constructed properly" );
			}
			COnOffButton* pThis;
			pThis = m_p_native_target;
			Module1.bbt(pThis,  COnOffButton.EButtonState.NONE );
		}

		COnOffButton* m_p_native_target;
	};

}
