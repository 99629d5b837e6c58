/*
 * Gives a native C++ class an opaque eight-byte managed layout.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace SylaTiaLive
{
    [NativeCppClass]
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct IReferenceCounted
    {
        /// <summary>
        /// Occupies exactly the declared eight bytes.
        /// </summary>
        private long mv;
    }
}
