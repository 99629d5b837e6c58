/*
 * Checks SiCBlockInfoViewModel, whose eleven properties covered here are filled from an
 * SiSBlockInfo record. The tests cover the defaults of a new instance and the copying of every
 * field through Update. They also check which record values Update treats as absent:
 * ignore-template or null strings, null flags and the UNKNOWN status icon all keep the previous
 * property value. The property change test expects a notification for all eleven properties, first
 * from the setters and then from a single Update call.
 */
using NUnit.Framework;

using VelleVan.Consts;

using SiCommonGUI.ViewModel.Data;

using SiCommonGUITests.Helpers;


namespace SiCommonGUITests.ViewModel.Data
{
    [TestFixture]
    public class SiCBlockInfoViewModelTests
    {
        [Test]
        public void DefaultValuesTest()
        {
            // A new instance has null strings, zero numbers and false flags. StatusIcon is the
            // only property used later whose default is not asserted here.
            var target = new SiCBlockInfoViewModel();
            Assert.That(target.ID, Is.EqualTo(0));
            Assert.That(target.Name, Is.Null);
            Assert.That(target.BlockCompanyName, Is.Null);
            Assert.That(target.BlockMaterialName, Is.Null);
            Assert.That(target.Attrs, Is.EqualTo(0));
            Assert.That(target.ShowCheckbox, Is.False);
            Assert.That(target.IsChecked, Is.False);
            Assert.That(target.ImageID, Is.Null);
            Assert.That(target.IsRonde, Is.False);
            Assert.That(target.IsCompactViewItem, Is.False);
        }

        [Test]
        public void UpdateTest()
        {
            var testObject = new SiCBlockInfoViewModel();
            var baseTests = new SiCGeneratedDataViewModelsListBaseTests();
            // Runs the shared generic Update checks on this same instance before the
            // field-specific checks.
            baseTests.UpdateTest<SiCBlockInfoViewModel, SiSBlockInfo>(testObject);

            var data = new SiSBlockInfo();
            data.nID = 23;
            data.sName = "SomeName";
            data.sBlockCompanyName = "SomeCompanyName";
            data.sBlockMaterialName = "SomeMaterialName";
            data.nAttrs = 42;
            // The record's flags are nullable, so true here is a real value, unlike the null sent
            // in the second update.
            data.m_tsShowCheckbox = true;
            data.m_tsIsChecked = true;
            data.sImageID = "SomeImageID";
            data.m_isRonde = true;
            data.eStatusIcon = SiEBlockStatusIcon.SiCOMMON_EBST_NOT_PROCESSED;
            data.m_isCompactViewItem = true;
            testObject.Update(data, shouldNotifyOnPropertyChanged: true);

            Assert.That(testObject.ID, Is.EqualTo(23));
            Assert.That(testObject.Name, Is.EqualTo("SomeName"));
            Assert.That(testObject.BlockCompanyName, Is.EqualTo("SomeCompanyName"));
            Assert.That(testObject.BlockMaterialName, Is.EqualTo("SomeMaterialName"));
            Assert.That(testObject.Attrs, Is.EqualTo(42));
            Assert.That(testObject.ShowCheckbox, Is.True);
            Assert.That(testObject.IsChecked, Is.True);
            Assert.That(testObject.ImageID, Is.EqualTo("SomeImageID"));
            Assert.That(testObject.IsRonde, Is.True);
            Assert.That(testObject.StatusIcon, Is.EqualTo(SiEBlockStatusIcon.SiCOMMON_EBST_NOT_PROCESSED));
            Assert.That(testObject.IsCompactViewItem, Is.True);
            
            // This record mixes both kinds of absent string, the ignore template and null. It
            // leaves nID and nAttrs unset, and ID and Attrs are not asserted afterwards.
            data = new SiSBlockInfo();
            data.sName = SiSStringTemplates.GetIgnore();
            data.sBlockCompanyName = null;
            data.sBlockMaterialName = SiSStringTemplates.GetIgnore();
            data.m_tsShowCheckbox = null;
            data.m_tsIsChecked = null;
            data.sImageID = null;
            data.m_isRonde = null;
            // UNKNOWN acts as "no value" for the status icon, so StatusIcon keeps NOT_PROCESSED.
            data.eStatusIcon = SiEBlockStatusIcon.SiCOMMON_EBST_UNKNOWN;
            data.m_isCompactViewItem = null;
            testObject.Update(data, shouldNotifyOnPropertyChanged: true);

            // Every checked property still holds the first update's value. For example,
            // BlockCompanyName stays "SomeCompanyName" although the record carries null.
            Assert.That(testObject.Name, Is.EqualTo("SomeName"));
            Assert.That(testObject.BlockCompanyName, Is.EqualTo("SomeCompanyName"));
            Assert.That(testObject.BlockMaterialName, Is.EqualTo("SomeMaterialName"));
            Assert.That(testObject.ShowCheckbox, Is.True);
            Assert.That(testObject.IsChecked, Is.True);
            Assert.That(testObject.ImageID, Is.EqualTo("SomeImageID"));
            Assert.That(testObject.IsRonde, Is.True);
            Assert.That(testObject.StatusIcon, Is.EqualTo(SiEBlockStatusIcon.SiCOMMON_EBST_NOT_PROCESSED));
            Assert.That(testObject.IsCompactViewItem, Is.True);
        }

        [Test]
        public void PropertyChangedTest()
        {
            var target = new SiCBlockInfoViewModel();
            // The setters move each property off its default, so all eleven names must be raised.
            SiCPropertyChangedHelper.Expect(new string[] { "ID", "Name", "BlockCompanyName", "BlockMaterialName", "Attrs",
                "ShowCheckbox", "IsChecked", "ImageID", "IsRonde", "StatusIcon", "IsCompactViewItem" })
                .From(target)
                .While(() =>
                {
                    target.ID = 23;
                    target.Name = "SomeName";
                    target.BlockCompanyName = "SomeCompanyName";
                    target.BlockMaterialName = "SomeMaterialName";
                    target.Attrs = 42;
                    target.ShowCheckbox = true;
                    target.IsChecked = true;
                    target.ImageID = "SomeImageID";
                    target.IsRonde = true;
                    target.StatusIcon = SiEBlockStatusIcon.SiCOMMON_EBST_NOT_PROCESSED;
                    target.IsCompactViewItem = true;
                });
            SiCPropertyChangedHelper.Expect(new string[] { "ID", "Name", "BlockCompanyName", "BlockMaterialName", "Attrs",
                "ShowCheckbox", "IsChecked", "ImageID", "IsRonde", "StatusIcon", "IsCompactViewItem" })
                .From(target)
                .While(() =>
                {
                    // The record holds values that differ from those just set: other strings,
                    // swapped numbers (42 and 23), negated flags and another status icon. Update
                    // therefore changes every property and must notify for each one.
                    var data = new SiSBlockInfo();
                    data.nID = 42;
                    data.sName = "SomeOtherName";
                    data.sBlockCompanyName = "SomeOtherCompanyName";
                    data.sBlockMaterialName = "SomeOtherMaterialName";
                    data.nAttrs = 23;
                    data.m_tsShowCheckbox = !target.ShowCheckbox;
                    data.m_tsIsChecked = !target.IsChecked;
                    data.sImageID = "SomeOtherImageID";
                    data.m_isRonde = !target.IsRonde;
                    data.eStatusIcon = SiEBlockStatusIcon.SiCOMMON_EBST_BLOCK_NOT_FINISHED;
                    data.m_isCompactViewItem = !target.IsCompactViewItem;
                    // The expectation depends on shouldNotifyOnPropertyChanged being true, so that
                    // Update raises the notifications.
                    target.Update(data, shouldNotifyOnPropertyChanged: true);
                });
        }
    }
}
