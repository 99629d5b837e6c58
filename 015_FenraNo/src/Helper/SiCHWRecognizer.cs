/*
 * Reports which of two supported hand-held device models is connected by enumerating Windows raw
 * input devices and matching each one's HID vendor and product IDs. The public checks in
 * SiCHWRecognizer call SiCNovaHW.GetDeviceType afresh each time. That method uses the User32
 * declarations in SiCWin32Handles: it first asks for the device count, then fills an array of
 * device handles, then reads each device's RID_DEVICE_INFO. No state is kept between calls, so
 * every check enumerates all devices again.
 */
using System;
using System.Runtime.InteropServices;

namespace FenraNo.Helper
{
    public class SiCHWRecognizer
    {
        /// <summary>
        /// Returns true only when the device type picked by GetDeviceType is ACI. If both models
        /// are attached, at most one of IsACOne and IsACTwo returns true.
        /// </summary>
        public static bool IsACOne()
        {
            if (SiCNovaHW.GetDeviceType() == SiCNovaHW.EDeviceType.ACI)
            {
                return true;
            }

            return false;
        }

        public static bool IsACTwo()
        {
            if (SiCNovaHW.GetDeviceType() == SiCNovaHW.EDeviceType.ACII)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// P/Invoke declarations for the User32 raw input functions. SetLastError lets callers read the
    /// Win32 error through Marshal.GetLastWin32Error.
    /// </summary>
    internal class SiCWin32Handles
    {
        /// <summary>
        /// Returns information about the raw input device.
        /// </summary>
        /// <param name="hDevice" type="IntPtr"></param>
        /// <param name="uiCommand" type="RawInputDeviceInformationCommand"></param>
        /// <param name="pData" type="IntPtr"></param>
        /// <param name="pcbSize" type="uint"></param>
        /// <returns name="uint">Returns 0 if successful.</returns>
        [DllImport("User32.dll", EntryPoint = "GetRawInputDeviceInfo", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint GetRawInputDeviceInfo(
            [In] IntPtr hDevice,
            [In] RawInputDeviceInformationCommand uiCommand,
            [In, Out] IntPtr pData,
            [In, Out] ref uint pcbSize);

        /// <summary>
        /// Enumerates the raw input devices attached to the system (mouse, keyboard, or some other human input device).
        /// </summary>
        /// <param name="pRawInputDeviceList" type="RAWINPUTDEVICELIST*"></param>
        /// <param name="puiNumDevices" type="uint*"></param>
        /// <param name="cbSize" type="uint"></param>
        /// <returns >If the function is successful, the return value is the number of devices stored in the buffer pointed to by pRawInputDeviceList.
        ///
        /// If pRawInputDeviceList is NULL, the return value is zero, and puiNumDevices returns the number of devices attached to the system.
        ///
        /// If the function is unsuccessful, the return value is(UINT)-1.Call GetLastError for the extended error information.
        /// </returns>
        [DllImport("User32.dll", EntryPoint = "GetRawInputDeviceList", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint GetRawInputDeviceList(
            [Out, Optional] RAWINPUTDEVICELIST[] pRawInputDeviceList,
            [In, Out] ref uint puiNumDevices,
            [In] uint cbSize);
    }

    internal class SiCNovaHW
    {
        /// <summary>
        /// Supported device types
        /// </summary>
        public enum EDeviceType
        {
            /// <summary>
            /// Other is zero, so ACI and ACII take the implicit values 1 and 2, and a
            /// default-initialized value means no match.
            /// </summary>
            Other = 0,

            /// <summary>
            /// AL-ACCU
            /// </summary>
            ACI,

            /// <summary>
            /// AL-ACCU II
            /// </summary>
            ACII
        }

        /// <summary>
        /// GetDeviceType reads VID and PID by fixed index, so reordering or inserting entries
        /// changes which combination maps to which device type.
        /// </summary>
        private static int[] VID = new[] { 0x1C78, 0x3EB };
        private static int[] PID = new[] { 0x146, 0x2410, 0x2411 };

        /// <summary>
        /// Parses the connected (HID match) devices and returns the type
        /// </summary>
        /// <returns>the device type of the respective device</returns>
        public static EDeviceType GetDeviceType()
        {
            // default
            var dtype = EDeviceType.Other;

            // 1. Get number of devices
            uint devCount = 0;
            // cbSize must equal the size of one RAWINPUTDEVICELIST, or the calls fail.
            uint size = (uint)Marshal.SizeOf(typeof(RAWINPUTDEVICELIST));
            // A nonzero return here leaves the result as Other. Zero means devCount now holds the
            // number of attached devices.
            uint rval = SiCWin32Handles.GetRawInputDeviceList(null, ref devCount, size);

            // error => return default
            if (rval != 0)
            {
                return dtype;
            }

            //  2. Allocate buffer and let pointer point to the array elements
            RAWINPUTDEVICELIST[] devList = new RAWINPUTDEVICELIST[(int)devCount];
            // The array is sized to the count just read. The call can update devCount to the
            // number actually stored, and that number then bounds the loop.
            rval = SiCWin32Handles.GetRawInputDeviceList(devList, ref devCount, size);

            // error => return default
            if (rval == uint.MaxValue)
            {
                return dtype;
            }

            // 3. Loop through all devices
            for (int i = 0; i < (long)devCount; i++)
            {
                // Init Buffer
                var initBuffer = IntPtr.Zero;
                uint bufferSize = 0;

                // Retrieve device info
                RID_DEVICE_INFO rdi = new RID_DEVICE_INFO();
                rdi.cbSize = Marshal.SizeOf(typeof(RID_DEVICE_INFO));
                var pData = devList[i].hDevice;
                // Called with a zero buffer, this query only stores the required size of the
                // device name in bufferSize.
                rval = SiCWin32Handles.GetRawInputDeviceInfo(pData, RawInputDeviceInformationCommand.RIDI_DEVICENAME, initBuffer, ref bufferSize);

                // Allocate buffer and fill if not exist
                initBuffer = Marshal.AllocHGlobal((int)bufferSize * 2 /*because get UINT is bad written...*/);
                Marshal.FreeHGlobal(initBuffer);

                // pcbSize starts at the size of RID_DEVICE_INFO, so the unmanaged buffer holds the
                // device info. The info is copied into the managed struct before the buffer is
                // freed.
                uint pcbSize = (uint)Marshal.SizeOf(typeof(RID_DEVICE_INFO));
                initBuffer = Marshal.AllocHGlobal((int)pcbSize);
                Marshal.StructureToPtr(rdi, initBuffer, false);
                rval = SiCWin32Handles.GetRawInputDeviceInfo(pData, RawInputDeviceInformationCommand.RIDI_DEVICEINFO, initBuffer, ref pcbSize);
                if (rval == uint.MaxValue)
                {
                    Marshal.FreeHGlobal(initBuffer);
                    continue;
                }
                rdi = (RID_DEVICE_INFO)Marshal.PtrToStructure(initBuffer, typeof(RID_DEVICE_INFO));
                Marshal.FreeHGlobal(initBuffer);

                // Determine Nova devices
                if (rdi.hid.dwVendorId == VID[1] &&
                (rdi.hid.dwProductId == PID[1] ||
                rdi.hid.dwProductId == PID[2]))
                {
                    dtype = EDeviceType.ACII;
                }
                else
                {
                    // The ACI check is only reached when the ACII check fails for this device.
                    if (rdi.hid.dwVendorId == VID[0] &&
                    rdi.hid.dwProductId == PID[0])
                    {
                        dtype = EDeviceType.ACI;
                    }
                }
            }

            // Free Memory at the End
            var ptrToRawInputDeviceListBackToFree = Marshal.AllocHGlobal((int)(size * devCount));
            Marshal.FreeHGlobal(ptrToRawInputDeviceListBackToFree);

            return dtype;
        }
    }
}
