/*
 * Checks SiCAdhesiveCapInfoViewModel. A new instance starts with a null name and a zero ID, and
 * Update copies the name and ID from an SiSAdhesiveCapInfo record. An ignore-template name or a
 * null name leaves the stored name unchanged. The property change test expects both properties to
 * report changes, both from their setters and from Update with notification on.
 */
using NUnit.Framework;

using VelleVan.Consts;

using SiCommonGUI.ViewModel.Data;

using SiCommonGUITests.Helpers;


namespace SiCommonGUITests.ViewModel.Data
{
    [TestFixture]
    public class SiCAdhesiveCapInfoViewModelTests
    {
        [Test]
        public void DefaultValuesTest()
        {
            var target = new SiCAdhesiveCapInfoViewModel();
            Assert.That(target.AdhesiveCapName, Is.Null);
            Assert.That(target.AdhesiveCapID, Is.EqualTo(0));
        }

        [Test]
        public void UpdateTest()
        {
            var testObject = new SiCAdhesiveCapInfoViewModel();
            var baseTests = new SiCGeneratedDataViewModelsListBaseTests();
            // Runs the shared generic Update checks on this same instance before the
            // field-specific checks below.
            baseTests.UpdateTest<SiCAdhesiveCapInfoViewModel, SiSAdhesiveCapInfo>(testObject);

            var data = new SiSAdhesiveCapInfo();
            data.m_sAdhesiveCapName = "SomeName";
            data.m_uiAdhesiveCapID = 42;
            testObject.Update(data, shouldNotifyOnPropertyChanged: true);

            Assert.That(testObject.AdhesiveCapName, Is.EqualTo("SomeName"));
            Assert.That(testObject.AdhesiveCapID, Is.EqualTo(42));

            data = new SiSAdhesiveCapInfo();
            // An ignore-template name means "no new value", so the earlier "SomeName" must survive
            // this update.
            data.m_sAdhesiveCapName = SiSStringTemplates.GetIgnore();
            testObject.Update(data, shouldNotifyOnPropertyChanged: true);

            Assert.That(testObject.AdhesiveCapName, Is.EqualTo("SomeName"));

			data = new SiSAdhesiveCapInfo();
			// A null name is handled the same way as the ignore template: the stored name stays
			// "SomeName".
			data.m_sAdhesiveCapName = null;
			testObject.Update(data, shouldNotifyOnPropertyChanged: true);

			Assert.That(testObject.AdhesiveCapName, Is.EqualTo("SomeName"));
		}

        [Test]
        public void PropertyChangedTest()
        {
            var target = new SiCAdhesiveCapInfoViewModel();
            
            // Both values differ from the defaults (null and 0), so each setter really changes its
            // property and both names must be raised.
            SiCPropertyChangedHelper.Expect(new string[] { "AdhesiveCapName", "AdhesiveCapID" }).From(target)
                .While(() =>
                {
                    target.AdhesiveCapName = "Something";
                    target.AdhesiveCapID = 23;
                });
            
            SiCPropertyChangedHelper.Expect(new string[] { "AdhesiveCapName", "AdhesiveCapID" }).From(target)
                .While(() =>
                {
                    var data = new SiSAdhesiveCapInfo();
                    data.m_sAdhesiveCapName = "SomethingElse";
                    data.m_uiAdhesiveCapID = 42;
                    target.Update(data, shouldNotifyOnPropertyChanged: true);
                });
        }
    }
}
