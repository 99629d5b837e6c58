using System;
using NASDongle;
using NUnit.Framework;

namespace Misc.Tests
{
    [TestFixture]
    public class SiCASDongleTests
    {
        const uint FirmCode = 6000123;

        [Test]
        public void FindsNoBoxAndNoLicenceWithoutCodeMeter()
        {
            var dongle = new SiCASDongle(FirmCode);

            dongle.FillDongleInformations(FirmCode, true);
            dongle.CheckDongleFAC();

            Assert.That(dongle.getBoxes(true, 10), Is.Empty);
            Assert.That(dongle.FirmCodeItems.Products, Is.Empty);
            Assert.That(dongle.IsLocked, Is.False);
            Assert.That(dongle.CheckDongleFirmwareVersion(new Version(1, 0)), Is.True);
        }

        [Test]
        public void RefusesActivationAndGivesNoContextFile()
        {
            var dongle = new SiCASDongle(0x1234, 1000);

            Assert.That(dongle.BoxMask, Is.EqualTo(0x1234));
            Assert.That(dongle.doActivateKey("update"), Is.False);
            Assert.That(dongle.getFileBuffer(new[] { FirmCode }), Is.Empty);
        }
    }
}
