using System.IO;
using NUnit.Framework;

namespace TorsaZo.Tests
{
    [TestFixture]
    public class IniFileTests
    {
        private string path;

        [SetUp]
        public void WriteFile()
        {
            path = Path.GetTempFileName();
            File.WriteAllText(path, "orphan=dropped\n; whole line comment\n[Sec] ; section comment\na = 1\nA = 2\nb=x;rest\nc=\nx\n[Other]\nk=v\n");
        }

        [TearDown]
        public void DeleteFile()
        {
            File.Delete(path);
        }

        [Test]
        public void ReadsSectionsKeysAndComments()
        {
            var ini = new IniFile(path);

            Assert.That(ini.Read(), Is.True);
            Assert.That(ini.Find("sec", "a"), Is.EqualTo("1"));
            Assert.That(ini.Find("Sec", "b"), Is.EqualTo("x"));
            Assert.That(ini.Find("Sec", "c"), Is.EqualTo(""));
            Assert.That(ini.Find("Other"), Has.Count.EqualTo(1));
            Assert.That(ini.GetAll().ConvertAll(c => c.First), Is.EqualTo(new[] { "Sec", "Other" }));
        }

        [Test]
        public void CaseSensitiveLookupSeesTheSecondKey()
        {
            var ini = new IniFile(path);
            ini.Read();

            Assert.That(ini.Find("Sec", "A", true), Is.EqualTo("2"));
            Assert.That(ini.Find("sec", "a", true), Is.Null);
            Assert.That(ini.Find("sec", true), Is.Empty);
        }

        [Test]
        public void MissingFileOrKeyGivesNothing()
        {
            var ini = new IniFile(path + ".missing");

            Assert.That(ini.Read(), Is.False);
            Assert.That(ini.Find("Sec"), Is.Empty);
            Assert.That(ini.Find("Sec", "a"), Is.Null);
        }
    }
}
