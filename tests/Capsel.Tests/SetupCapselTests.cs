using NUnit.Framework;
using WelsaZo.Base.Capsel;

namespace Capsel.Tests
{
    [TestFixture]
    public class SetupCapselTests
    {
        [Test]
        public void RecordFormatsVersionsAndCarriesPhaseTiming()
        {
            var capsel = new SetupCapsel(1, 2, 3, 4, "family", "full name", 22, 1, 0, 7,
                "/s", @"C:\setup", "pc", "brand", "dist", "model", "Pro", "details", "10.0", "yes");
            capsel.setup_stage = new PhaseInfo_Ms { name = "install", error_code = "0", state = "done", duration = 1500 };

            Assert.That(capsel.launcher_ver, Is.EqualTo("1.2.3.4"));
            Assert.That(capsel.prod_ver, Is.EqualTo("22.1.0.7"));
            Assert.That(capsel.hw_brand, Is.EqualTo("brand"));
            Assert.That(capsel.file_id, Is.Empty);
            Assert.That(((PhaseInfo_Ms)capsel.setup_stage).duration, Is.EqualTo(1500));
        }
    }
}
