/*
 * Example: a caller of 011's message box (WPF, Windows). Shows the given caption and text with the
 * given buttons and prints the answer. With "remember" the box offers to remember the answer; once
 * that is ticked, a later run with "remember" and the same caption and text (the remembered-answer
 * key, stored under HKCU\Software\Evvovik\TorsaZo\RememberedAnswers) prints it without the dialog.
 * Start: MessageBoxExample.exe <caption> <text> <Ok|OkCancel|AbortRetryIgnore|YesNoCancel|YesNo|RetryCancel|CancelRetryContinue> [remember]
 */
using System;
using TorsaZo;

static class MessageBoxExample
{
    [STAThread]
    static void Main(string[] args)
    {
        var data = new SiSMessageBoxData
        {
            sCaption = args[0],
            sText = args[1],
            eType = args[2] == "Ok" ? EMessageBoxType.eMBT_DefaultButton1 : (EMessageBoxType)Enum.Parse(typeof(EMessageBoxType), "eMBT_" + args[2]),
            eFlags = args.Length > 3 && args[3] == "remember" ? EMessageBoxFlags.eMBF_RememberAnswer : 0
        };
        SiCMessageBoxWindow.Show(null, data, IntPtr.Zero);
        Console.WriteLine("Answer: " + data.eResult.ToString().Substring("eMBR_".Length));
    }
}
