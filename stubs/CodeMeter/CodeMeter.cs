/*
 * Stand-in for the CodeMeter .NET API (the licence dongle runtime can't be had: it is a device).
 * It holds only the members the dongle library calls and behaves as a machine with no CodeMeter
 * box: no access is granted, no box or licence entry is found, no info is given, and every remote
 * update is refused. The box lists are empty arrays, as callers read their Length.
 */
namespace CodeMeter
{
    public enum CmAccessOption { Default }
    public enum CmGetBoxesOption { DefaultBoxes }
    public enum CmGetBoxContentsOption { Default }
    public enum CmGetInfoOption { BoxInfo, EntryData, CodeMeterSdkVersion }
    public enum CmGetContextFileOption { ContextFileBuffer }
    public enum CmExecuteRemoteUpdateOption { Default }

    public enum CmEntryDataPio : uint
    {
        SetPio_EntryData = 0x1,
        SetPio_UnitCounter = 0x2,
        SetPio_UsagePeriod = 0x4,
        SetPio_ExpirationTime = 0x8,
        SetPio_ActivationTime = 0x10
    }

    /// <summary>
    /// An access handle.
    /// </summary>
    public class HCMSysEntry
    {
    }

    public class CmBoxInfo
    {
        public ushort BoxMask;
        public uint SerialNumber;
        public byte MajorVersion;
        public byte MinorVersion;
    }

    public class CmAccess
    {
        [System.Flags]
        public enum Option : uint
        {
            NoUserLimit = 0x100,
            Force = 0x400,
            AllowNew = 0x800
        }

        public Option Ctrl;
        public uint FirmCode;
        public uint ProductCode;
        public CmBoxInfo BoxInfo = new CmBoxInfo();
    }

    public class CmAccess2
    {
        public CmAccess.Option Ctrl;
    }

    public class CmTime
    {
        public uint SecondsSince01_01_2000;
        public ushort Year, Month, Day, Hours, Minutes, Seconds;
    }

    public class CmBoxEntry
    {
    }

    public class CmBoxEntry2
    {
        public uint ProductCode;
        public uint FirmAccessCounter;
        public string FirmItemText;
        public ulong SetPios;
        public uint UnitCounter;
        public uint LicenseQuantity;
        public uint UsagePeriodLifeTime;
        public CmTime UsagePeriodStartTime;
        public CmTime ExpirationTime;
        public CmTime ActivationTime;
    }

    public class CmEntryData
    {
        public ulong Ctrl;
        public uint DataLen;
        public byte[] Data;
    }

    public class CmVersion
    {
        public uint Version;
        public uint SubVersion;
    }

    public class CmFas
    {
    }

    public class Api
    {
        public HCMSysEntry CmAccess(CmAccessOption option, CmAccess access) => null;

        public HCMSysEntry CmAccess2(CmAccessOption option, CmAccess2 access) => null;

        public bool CmRelease(HCMSysEntry entry) => entry != null;

        public CmBoxInfo[] CmGetBoxes(HCMSysEntry entry, CmGetBoxesOption option) => new CmBoxInfo[0];

        public CmBoxEntry[] CmGetBoxContents(HCMSysEntry entry, CmGetBoxContentsOption option, uint firmCode, CmBoxInfo box) => new CmBoxEntry[0];

        public CmBoxEntry2[] CmGetBoxContents2(HCMSysEntry entry, CmGetBoxContentsOption option, uint firmCode, CmBoxInfo box) => new CmBoxEntry2[0];

        public object CmGetInfo(HCMSysEntry entry, CmGetInfoOption option) => null;

        public bool CmExecuteRemoteUpdate(HCMSysEntry entry, CmExecuteRemoteUpdateOption option, string buffer, CmAccess2 access, out CmFas[] fas)
        {
            fas = new CmFas[0];
            return false;
        }

        public bool CmSetRemoteUpdateBuffer(HCMSysEntry entry, string buffer) => false;

        public bool CmGetRemoteContextBuffer(HCMSysEntry entry, CmGetContextFileOption option, uint[] firmCodes, out string buffer)
        {
            buffer = "";
            return false;
        }

        public int CmGetLastErrorCode() => 0;
    }
}
