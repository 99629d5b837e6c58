using System;

using System.Runtime.InteropServices;

namespace FenraNo.Helper
{
   internal struct RAWINPUTDEVICELIST
   {
      public IntPtr hDevice;
      public RawInputDeviceType Type;
   }

   internal enum RawInputDeviceInformationCommand
   {
      RIDI_DEVICENAME = 0x20000007,
      RIDI_DEVICEINFO = 0x2000000b,
      RIDI_PREPARSEDDATA = 0x20000005,
   }

   internal enum RawInputDeviceType
   {
      RIM_TYPEMOUSE = 0,
      RIM_TYPEKEYBOARD = 1,
      RIM_TYPEHID = 2
   }

   [StructLayout(LayoutKind.Explicit)]
   internal struct RID_DEVICE_INFO
   {
      [FieldOffset(0)]
      public int cbSize;

      /// <summary>
      /// The type of input device
      /// </summary>
      [FieldOffset(4)]
      public RawInputDeviceType dwType;

      /// <summary>
      /// The mouse specific data of the device.
      /// Valid if <see cref="dwType"/> is <see cref="RawInputDeviceType.RIM_TYPEMOUSE"/>.
      /// </summary>
      [FieldOffset(8)]
      public RID_DEVICE_INFO_MOUSE mouse;

      /// <summary>
      /// Keyboard specific device information. This data is considered valid
      /// if <see cref="dwType"/> is equal to <see cref="RawInputDeviceType.RIM_TYPEKEYBOARD"/>
      /// </summary>
      [FieldOffset(8)]
      public RID_DEVICE_INFO_KEYBOARD keyboard;

      /// <summary>
      /// Human Interface Device (HID) specific device information. This data
      /// is considered valid if <see cref="dwType"/> is equal to <see cref="RawInputDeviceType.RIM_TYPEHID"/>
      /// </summary>
      [FieldOffset(8)]
      public RID_DEVICE_INFO_HID hid;
   }

   internal struct RID_DEVICE_INFO_HID
   {
      /// <summary>
      /// The Vendor ID for the HID device.
      /// </summary>
      public int dwVendorId;

      /// <summary>
      /// The Product ID for the HID device.
      /// </summary>
      public int dwProductId;

      /// <summary>
      /// The Version Number for the HID device.
      /// </summary>
      public int dwVersionNumber;

      /// <summary>
      /// The top-level collection Usage Page for the device.
      /// </summary>
      public UInt16 usUsagePage;

      /// <summary>
      /// The top-level collection Usage for the device.
      /// </summary>
      public UInt16 usUsage;
   }

   /// <summary>
   ///     Defines the keyboard specific data contained in <see cref="RID_DEVICE_INFO"/>
   /// </summary>
   internal struct RID_DEVICE_INFO_KEYBOARD
   {
      /// <summary>
      ///     The type of the keyboard. For example: Type="4" Subtype="12" for the Microsoft Natural Ergonomic keyboard.
      /// </summary>
      public Int32 dwType;

      /// <summary>
      ///     The subtype of the keyboard.
      /// </summary>
      public Int32 dwSubType;

      /// <summary>
      ///     The scan code mode of the keyboard.
      /// </summary>
      public Int32 dwKeyboardMode;

      /// <summary>
      ///     The number of function keys on the keyboard.
      /// </summary>
      public Int32 dwNumberOfFunctionKeys;

      /// <summary>
      ///     The number of LED indicators on the keyboard.
      /// </summary>
      public Int32 dwNumberOfIndicators;

      /// <summary>
      ///     The total number of keys on the keyboard.
      /// </summary>
      public Int32 dwNumberOfKeysTotal;
   }

   internal struct RID_DEVICE_INFO_MOUSE
   {
      /// <summary>
      /// <c>Id</c> for the mouse device.
      /// </summary>
      public Int32 dwId;

      /// <summary>
      /// Number of buttons for the mouse.
      /// </summary>
      public Int32 dwNumberOfButtons;

      /// <summary>
      /// Number of data points per second. This information may not be applicable for every mouse device.
      /// </summary>
      public Int32 dwSampleRate;

      /// <summary>
      /// Defines whether horizontal mouse wheel present.
      /// </summary>
      [MarshalAs(UnmanagedType.Bool)]
      public Boolean fHasHorizontalWheel;
   }
}
