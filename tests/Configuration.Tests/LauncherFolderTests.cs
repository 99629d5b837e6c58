using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NUnit.Framework;
using SiConfiguration;

namespace Configuration.Tests
{
    /// <summary>
    /// The build puts the launchers 002 and 012 into 021's output folder: beside each stand the
    /// executables its Starter.cs starts, and the libraries 012 loads.
    /// </summary>
    [TestFixture]
    public class LauncherFolderTests
    {
        [Test]
        public void EachLauncherFindsWhatItStartsAndLoadsBesideItself()
        {
            string testDir = TestContext.CurrentContext.TestDirectory;
            string root = Path.GetFullPath(Path.Combine(testDir, "..", "..", "..", ".."));
            string folder = Path.Combine(root, "021_SiCalronorGUI", "bin", Path.GetFileName(testDir));
            var launchers = new[]
            {
                new { Part = "002_BelreTro", Exe = "BelreTro.exe" },
                new { Part = "012_SiInLabStackLauncher", Exe = SiCConfigurationManagerBase.Instance.TranslateProductTypeToLauncherName("ePROD_InLabStack") },
            };
            string[] libraries = typeof(SiCConfigurationManagerBase).Assembly.GetReferencedAssemblies()
                .Select(a => a.Name + ".dll").Where(f => File.Exists(Path.Combine(testDir, f))).Concat(new[] { "SiConfiguration.dll" }).ToArray();

            foreach (var launcher in launchers)
            {
                string starter = File.ReadAllText(Path.Combine(root, launcher.Part, "src", "Starter.cs"));
                string[] started = Regex.Matches(starter, "([^\"\\\\]+\\.exe)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
                Assert.That(started, Has.Length.EqualTo(2));
                Assert.That(started.Append(launcher.Exe).Where(f => !File.Exists(Path.Combine(folder, f))), Is.Empty, launcher.Part);
            }
            Assert.That(libraries.Where(f => !File.Exists(Path.Combine(folder, f))), Is.Empty);
        }
    }
}
