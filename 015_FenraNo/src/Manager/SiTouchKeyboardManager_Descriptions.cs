using System;

using System.Runtime.InteropServices;

using static FenraNo.Helpers.SiCWin32Helper;

namespace FenraNo.Manager
{
   enum DisplayMode
   {
      NotSupported = 0,
      Floating = 2,
      Docked = 3
   }

   [
       ComImport,
       Guid("37c994e7-432b-4834-a2f7-dce1f13b834b"),
       InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
   ]
   interface ITipInvocation
   {
      /// <summary>
      /// Shows the touch keyboard if it was hidden, hides it if it was visible. Despite the name, this API is a toggle.
      /// </summary>
      /// <param name="hwnd">The HWND.</param>
      void Toggle(IntPtr hwnd);
   }

   [
       ComImport,
       Guid("2166ee67-71df-4476-8394-0ced2ed05274"),
       InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
   ]
   interface IInputHostManagerBroker
   {
      void GetIhmLocation(out Helpers.SiCWin32Helper.Types.RECT rect, out DisplayMode mode);
   }

   [
       ComImport,
       Guid("9767060c-9476-42e2-8f7b-2f10fd13765c"),
       InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
   ]
   interface IImmersiveShellBroker
   {
      void Dummy();
      IInputHostManagerBroker GetInputHostManagerBroker();
   }

   /// <summary>
   /// The Windows shell's broker (COM class) that hands out the touch keyboard's input host manager.
   /// </summary>
   [
       ComImport,
       Guid("228826af-02e1-4226-a9e0-99a855e455a6")
   ]
   class ImmersiveShellBroker
   {
   }
}
