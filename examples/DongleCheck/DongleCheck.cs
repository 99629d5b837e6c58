/*
 * Example: runs the dongle library's licence calls for a firm code (first argument, default 0)
 * and prints what it finds. With the CodeMeter stand-in there is no box, so nothing is licensed.
 */
using System;
using NASDongle;

static class DongleCheck
{
    static void Main(string[] args)
    {
        uint firmCode = args.Length > 0 ? uint.Parse(args[0]) : 0;
        var dongle = new SiCASDongle(firmCode);

        var boxes = dongle.getBoxes(true, firmCode);
        Console.WriteLine("Boxes with firm code {0}: {1}", firmCode, boxes.Count);
        foreach (var box in boxes)
        {
            box.FillDongleInformations(firmCode, true);
            Console.WriteLine("Box {0}-{1}: {2} products, locked {3}", box.BoxMask, box.Serialnumber, box.FirmCodeItems.Products.Count, box.IsLocked);
        }
        dongle.FillDongleInformations(firmCode, true);
        Console.WriteLine("Products: {0}, locked: {1}", dongle.FirmCodeItems.Products.Count, dongle.IsLocked);
        Console.WriteLine("Firmware older than 2.0: {0}", dongle.CheckDongleFirmwareVersion(new Version(2, 0)));
        Console.WriteLine("Activation accepted: {0}", dongle.doActivateKey(""));
        Console.WriteLine("Context file: \"{0}\"", dongle.getFileBuffer(new[] { firmCode }));
    }
}
