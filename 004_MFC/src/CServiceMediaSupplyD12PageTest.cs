/*
 * Relays graph point clicks from managed controls to a native CServiceMediaSupplyD12PageTest
 * through a proxy that stores a raw pointer to it and hands sender and arguments to Module1.baa.
 * After detach clears that pointer, OnGraphPointClick throws ArgumentNullException instead of
 * calling through.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;


[StructLayout(LayoutKind.Sequential, Size = 43080)]
[System.Runtime.CompilerServices.UnsafeValueType]
unsafe struct CServiceMediaSupplyD12PageTest
{
	public class delegate_proxy_type
	{
		public delegate_proxy_type( CServiceMediaSupplyD12PageTest* pNativeTarget )
		{
			m_p_native_target = pNativeTarget;
		}

		public void detach()
		{
			m_p_native_target = null;
		}

		public void OnGraphPointClick( System.Object arg0, EventArgs arg1 )
		{
			if ( m_p_native_target == null )
			{
				throw new System.ArgumentNullException( "Delegate call failed: Native sink was not attached or has already detached from the managed proxy (m_p_native_target == NULL). Hint: see if native sink was destructed or not constructed properly" );
			}
			Module1.baa(m_p_native_target,  arg0,  arg1 );
		}

		CServiceMediaSupplyD12PageTest* m_p_native_target;
	};

}
