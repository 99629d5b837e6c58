/*
 * Holds one 8-byte field at offset zero; the layout attribute pads the rest to 16 bytes.
 */
using System.Runtime.InteropServices;

namespace SylaTiaConnect
{
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	unsafe struct CbVariant
	{
		long adf;
	}
}
