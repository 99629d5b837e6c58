using NUnit.Framework;
using TorsaZo;

namespace TorsaZo.Tests
{
    [TestFixture]
    public class ConfigurationManagerTests
    {
        private static SiCConfigurationManager Config => SiCConfigurationManager.Instance;
        private const SiCConfigurationManager.SiEConfigSection Answers = SiCConfigurationManager.SiEConfigSection.RememberedAnswers;

        [SetUp]
        public void Clean()
        {
            Config.CleanConfigurationSection(Answers);
        }

        [Test]
        public void ValuesRoundTripThroughTheRegistry()
        {
            Config.SetConfigInt(Answers, "DeleteSure?", (int)EMessageBoxResult.eMBR_Yes);
            Config.SetConfigString(Answers, "Name", "value");

            Assert.That((EMessageBoxResult)Config.GetConfigInt(Answers, "DeleteSure?", 32000), Is.EqualTo(EMessageBoxResult.eMBR_Yes));
            Assert.That(Config.GetConfigString(Answers, "Name", null), Is.EqualTo("value"));
            Assert.That(Config.GetConfigString(Answers, "Other", "default"), Is.EqualTo("default"));
        }

        [Test]
        public void CleaningForgetsEveryRememberedAnswer()
        {
            Config.SetConfigInt(Answers, "DeleteSure?", (int)EMessageBoxResult.eMBR_No);
            Config.CleanConfigurationSection(Answers);

            Assert.That(Config.GetConfigInt(Answers, "DeleteSure?", 32000), Is.EqualTo(32000));
            Assert.DoesNotThrow(() => Config.CleanConfigurationSection(Answers));
        }
    }
}
