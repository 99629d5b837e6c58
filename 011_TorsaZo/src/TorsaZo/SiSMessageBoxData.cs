using System;

namespace TorsaZo
{
    /// <summary>
    /// Answer of a message box. The values are stored as remembered answers, so they stay fixed.
    /// </summary>
    public enum EMessageBoxResult
    {
        eMBR_Ok = 1,
        eMBR_Cancel = 2,
        eMBR_Abort = 3,
        eMBR_Retry = 4,
        eMBR_Ignore = 5,
        eMBR_Yes = 6,
        eMBR_No = 7,
        eMBR_Continue = 11
    }

    /// <summary>
    /// Button set (low four bits), icon and default button of a message box. The icon and
    /// default-button groups use one bit each, so testing one member never matches another.
    /// </summary>
    [Flags]
    public enum EMessageBoxType
    {
        eMBT_DefaultButton1 = 0x0000,
        eMBT_OkCancel = 0x0001,
        eMBT_AbortRetryIgnore = 0x0002,
        eMBT_YesNoCancel = 0x0003,
        eMBT_YesNo = 0x0004,
        eMBT_RetryCancel = 0x0005,
        eMBT_CancelRetryContinue = 0x0006,
        eMBT_IconStop = 0x0010,
        eMBT_IconError = eMBT_IconStop,
        eMBT_IconHand = eMBT_IconStop,
        eMBT_IconQuestion = 0x0020,
        eMBT_IconWarning = 0x0040,
        eMBT_IconExclamation = eMBT_IconWarning,
        eMBT_DefaultButton2 = 0x0100,
        eMBT_DefaultButton3 = 0x0200,
        eMBT_DefaultButton4 = 0x0400
    }

    [Flags]
    public enum EMessageBoxFlags
    {
        eMBF_RememberAnswer = 0x1,
        eMBF_HideButtons = 0x2
    }

    /// <summary>
    /// Colour scheme of the message box panel.
    /// </summary>
    public enum EColorSchemes
    {
        Default,
        Dark,
        Mint
    }

    /// <summary>
    /// Everything a message box shows; the answer comes back in eResult.
    /// </summary>
    public class SiSMessageBoxData
    {
        public EMessageBoxFlags eFlags;
        public EMessageBoxType eType;
        public EMessageBoxResult eResult;
        public string sCaption;
        public string sText;
        public string sErrorCode;
        public EColorSchemes useColorScheme;
    }
}
