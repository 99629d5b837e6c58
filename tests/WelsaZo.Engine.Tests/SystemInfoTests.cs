using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NUnit.Framework;
using WelsaZo.Engine.Core;

namespace WelsaZo.Engine.Tests
{
    /// <summary>
    /// SystemInfo's WMIC records, read from a shell script that the test puts at
    /// %SystemRoot%\System32\wbem\WMIC.exe (a path Mono resolves on Unix).
    /// </summary>
    [TestFixture, Platform("Unix", Reason = "the stand-in WMIC is a shell script")]
    public class SystemInfoTests
    {
        [Test]
        public void EachWmicRecordIsStoredOnce()
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var wmic = Path.Combine(root, "System32", "wbem", "WMIC.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(wmic));
            File.WriteAllText(wmic, "#!/bin/sh\nprintf 'Name=CPU0\\nCores=4\\n\\nName=CPU1\\nCores=8\\n\\nName=CPU2\\n'\n");
            Process.Start("chmod", "+x " + wmic).WaitForExit();
            var systemRoot = Environment.GetEnvironmentVariable("SystemRoot");
            Environment.SetEnvironmentVariable("SystemRoot", root);
            try
            {
                string none = "\0", anonym = "anonym";
                var records = SystemInfo.GetInfo("cpu", ref none, ref none, ref none, ref anonym, ref anonym, ref anonym);

                Assert.That(records.Properties().Select(p => p.Name), Is.EqualTo(new[] { "1#cpu", "2#cpu", "3#cpu" }));
                Assert.That(records.Properties().Select(p => p.Value["data"].ToString(Newtonsoft.Json.Formatting.None)),
                    Is.EqualTo(new[] { "{\"Name\":\"CPU0\",\"Cores\":\"4\"}", "{\"Name\":\"CPU1\",\"Cores\":\"8\"}", "{\"Name\":\"CPU2\"}" }));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SystemRoot", systemRoot);
                Directory.Delete(root, true);
            }
        }
    }
}
