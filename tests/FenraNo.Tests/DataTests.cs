using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNo.Base;
using FenraNo.Helpers;
using NUnit.Framework;

namespace FenraNo.Tests
{
    [TestFixture]
    public class DataTests
    {
        public class Info
        {
            [DefaultValue("none")]
            public string Name;
            public int Count;
        }

        [System.Flags]
        public enum Parts { None = 0, Crown = 1, Inlay = 2, Bridge = 4 }

        [Test]
        public void DataMergerTakesDefaultsThenTheFieldsOfTheData()
        {
            var merger = new SiCDynamicObject();
            merger.Initialize(typeof(Info));
            var data = (IDictionary<string, object>)merger.Data;
            Assert.That(data["Name"], Is.EqualTo("none"));
            Assert.That(data["Count"], Is.EqualTo(0));

            merger.Update(new Info { Name = "crown", Count = 3 });

            Assert.That(data["Name"], Is.EqualTo("crown"));
            Assert.That(((Info)merger.SourceData).Count, Is.EqualTo(3));
            Assert.That(() => merger.Update(null), Throws.ArgumentNullException);
        }

        [Test]
        public void EnumToFlagsSetsEachFlagOfTheValue()
        {
            var flags = new SiCDynamicObject();
            flags.EnumToFlags(Parts.Crown | Parts.Inlay);
            var data = (IDictionary<string, object>)flags.Data;

            Assert.That(new[] { "None", "Crown", "Inlay", "Bridge" }.Select(n => data[n]), Is.EqualTo(new[] { false, true, true, false }));
        }

        [Test]
        public void CountryListNamesEachCountryInTheAskedLanguage()
        {
            var germany = SiCRegionCollection.List.Single(r => r.ThreeLetterCode == "DEU");

            Assert.That(germany.NumericCodeInt(), Is.EqualTo(276));
            Assert.That(germany.LocalizedName("de-DE"), Is.EqualTo("Deutschland"));
            Assert.That(germany.LocalizedName("pt-BR"), Is.EqualTo(germany.EnUSName));
            Assert.That(SiCRegionCollection.List.Select(r => r.ThreeLetterCode), Is.Unique);
        }
    }
}
