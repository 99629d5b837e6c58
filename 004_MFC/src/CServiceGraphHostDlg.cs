/*
 * Relays a managed point-click event to a native CServiceGraphHostDlg through a proxy holding a
 * raw pointer to it, passing sender and arguments unchanged to Module1.atv. Once detach clears the
 * pointer, OnPointClick throws ArgumentNullException.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;


[StructLayout(LayoutKind.Sequential, Size = 592)]
unsafe struct CServiceGraphHostDlg
{
	public class delegate_proxy_type
	{
		public delegate_proxy_type( CServiceGraphHostDlg* pNativeTarget )
		{
			m_p_native_target = pNativeTarget;
		}

		public void detach()
		{
			m_p_native_target = null;
		}

		public void OnPointClick( System.Object arg0, EventArgs arg1 )
		{
			if ( m_p_native_target == null )
			{
				throw new System.ArgumentNullException( "Delegate call failed: Native sink was not attached or has already detached from the managed proxy (m_p_native_target == NULL). Hint: see if native sink was destructed or not constructed properly" );
			}
			Module1.atv(m_p_native_target,  arg0,  arg1 );
		}

		CServiceGraphHostDlg* m_p_native_target;
	};

}
