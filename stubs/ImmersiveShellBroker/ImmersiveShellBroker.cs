// Stand-in for the Windows shell's ImmersiveShellBroker COM class (the touch keyboard host), compiled into
// FenraNo. This machine has no such shell: the broker reports the touch keyboard as not shown, at an empty
// location, so SiCTouchKeyboardManager runs its show path as on a machine whose keyboard is closed.
using System;

namespace FenraNo.Manager
{
   class ImmersiveShellBroker : IImmersiveShellBroker
   {
      public void Dummy()
      {
      }

      public IInputHostManagerBroker GetInputHostManagerBroker()
      {
         return new InputHostManagerBroker();
      }

      private class InputHostManagerBroker : IInputHostManagerBroker
      {
         public void GetIhmLocation(out Helpers.SiCWin32Helper.Types.RECT rect, out DisplayMode mode)
         {
            rect = new Helpers.SiCWin32Helper.Types.RECT();
            mode = DisplayMode.NotSupported;
         }
      }
   }
}
