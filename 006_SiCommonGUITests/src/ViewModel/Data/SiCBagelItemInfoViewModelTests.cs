/*
 * Checks SiCBagelItemInfoViewModel: the defaults of a new instance, how Update copies an
 * SiSBagelItemInfo record into the properties, and which record values count as "no new value".
 * NONE enum members, a null compact-view flag and a NaN range value all leave the current property
 * unchanged. The property change test first sets every property directly. It then sends a record
 * through Update and expects a notification for each field that record carries.
 */
using NUnit.Framework;

using VelleVan.Consts;

using SiCommonGUI.ViewModel.Data;

using SiCommonGUITests.Helpers;


namespace SiCommonGUITests.ViewModel.Data
{
    [TestFixture]
    public class SiCBagelItemInfoViewModelTests
    {
        [Test]
        public void DefaultValuesTest()
        {
            var target = new SiCBagelItemInfoViewModel();
            Assert.That(target.BagelItemList, Is.Null);
            Assert.That(target.AddonIcon, Is.EqualTo(SiEAddonIconType.SiCOMMON_EAIT_NONE));
            Assert.That(target.DisabledToolTip, Is.EqualTo(SiEDisabledToolTip.SiCOMMON_EDTT_NONE));
            Assert.That(target.ToolTip, Is.EqualTo(SiEToolTip.SiCOMMON_ETT_NONE));
            Assert.That(target.IsCompactViewItem, Is.False);
            // Unlike BagelItemList, RangeInfo is already set on a new instance, so
            // RangeInfo.m_dValue can be read without a null check.
            Assert.That(target.RangeInfo, Is.Not.Null);
        }

        [Test]
        public void UpdateTest()
        {
            var testObject = new SiCBagelItemInfoViewModel();
            var baseTests = new SiCGeneratedDataViewModelsListBaseTests();
            // Runs the shared generic Update checks on this instance before the field-specific
            // checks.
            baseTests.UpdateTest<SiCBagelItemInfoViewModel, SiSBagelItemInfo>(testObject);

            var data = new SiSBagelItemInfo();
            data.m_eAddonIcon = SiEAddonIconType.SiCOMMON_EAIT_NEW_PROCESS;
            data.m_eBagelItemType = SiEBagelItemType.SiCOMMON_EBIT_RESET_TABLE;
            data.m_eDisabledToolTip = SiEDisabledToolTip.SiCOMMON_EDTT_MES_PREPROCESS_NOT_COMPLETED;
            data.m_eToolTip = SiEToolTip.SiCOMMON_ETT_COMPACT_VIEW;
            data.m_isCompactViewItem = true;
            // The range value arrives as a nested record whose message action is CHANGED. Only its
            // m_dValue of 42 is asserted afterwards.
            data.m_rangeInfo = new SiSRangeInfo();
            data.m_rangeInfo.eMsgAction = SiEMessageAction.SiCOMMON_EMA_CHANGED;
            data.m_rangeInfo.m_dValue = 42;
            testObject.Update(data, shouldNotifyOnPropertyChanged: true);

            Assert.That(testObject.AddonIcon, Is.EqualTo(SiEAddonIconType.SiCOMMON_EAIT_NEW_PROCESS));
            Assert.That(testObject.BagelItemType, Is.EqualTo(SiEBagelItemType.SiCOMMON_EBIT_RESET_TABLE));
            Assert.That(testObject.DisabledToolTip, Is.EqualTo(SiEDisabledToolTip.SiCOMMON_EDTT_MES_PREPROCESS_NOT_COMPLETED));
            Assert.That(testObject.ToolTip, Is.EqualTo(SiEToolTip.SiCOMMON_ETT_COMPACT_VIEW));
            Assert.That(testObject.IsCompactViewItem, Is.True);
            Assert.That(testObject.RangeInfo, Is.Not.Null);
            Assert.That(testObject.RangeInfo.m_dValue, Is.EqualTo(42));

			// This record holds the "empty" marker for each field: NONE for the enums, null for
			// the nullable flag and NaN for the range value.
			data = new SiSBagelItemInfo();
			data.m_eAddonIcon = SiEAddonIconType.SiCOMMON_EAIT_NONE;
			data.m_eDisabledToolTip = SiEDisabledToolTip.SiCOMMON_EDTT_NONE;
			data.m_eToolTip = SiEToolTip.SiCOMMON_ETT_NONE;
			data.m_isCompactViewItem = null;
			data.m_rangeInfo = new SiSRangeInfo();
			data.m_rangeInfo.eMsgAction = SiEMessageAction.SiCOMMON_EMA_CHANGED;
			data.m_rangeInfo.m_dValue = double.NaN;
			testObject.Update(data, shouldNotifyOnPropertyChanged: true);

			// Each assertion expects the value from the first update. For example, AddonIcon stays
			// NEW_PROCESS although the record holds NONE, and m_dValue stays 42 despite the NaN.
			Assert.That(testObject.AddonIcon, Is.EqualTo(SiEAddonIconType.SiCOMMON_EAIT_NEW_PROCESS));
			Assert.That(testObject.DisabledToolTip, Is.EqualTo(SiEDisabledToolTip.SiCOMMON_EDTT_MES_PREPROCESS_NOT_COMPLETED));
			Assert.That(testObject.ToolTip, Is.EqualTo(SiEToolTip.SiCOMMON_ETT_COMPACT_VIEW));
			Assert.That(testObject.IsCompactViewItem, Is.True);
			Assert.That(testObject.RangeInfo, Is.Not.Null);
			Assert.That(testObject.RangeInfo.m_dValue, Is.EqualTo(42));
		}

        [Test]
        public void PropertyChangedTest()
        {
            var target = new SiCBagelItemInfoViewModel();
            SiCPropertyChangedHelper.Expect(new string[] { "AddonIcon", "BagelItemType", "DisabledToolTip", "ToolTip", "IsCompactViewItem", "RangeInfo" }).From(target)
                .While(() =>
                {
                    target.AddonIcon = SiEAddonIconType.SiCOMMON_EAIT_USER_INPUT;
                    target.BagelItemType = SiEBagelItemType.SiCOMMON_EBIT_PASTE;
                    target.DisabledToolTip = SiEDisabledToolTip.SiCOMMON_EDTT_START_PROCESS_STEP;
                    target.ToolTip = SiEToolTip.SiCOMMON_ETT_MUST_INPUT_VALUE;
                    // Negating the current flag guarantees a real change, whatever its default is.
                    target.IsCompactViewItem = !target.IsCompactViewItem;
                    target.RangeInfo = new SiSRangeInfo();
                });
            // RangeInfo is left out of this list because the record below never sets m_rangeInfo.
            SiCPropertyChangedHelper.Expect(new string[] { "AddonIcon", "BagelItemType", "DisabledToolTip", "ToolTip", "IsCompactViewItem" }).From(target)
                .While(() =>
                {
                    var data = new SiSBagelItemInfo();
                    data.m_eAddonIcon = SiEAddonIconType.SiCOMMON_EAIT_NEW_PROCESS;
                    data.m_eBagelItemType = SiEBagelItemType.SiCOMMON_EBIT_RESET_TABLE;
                    data.m_eDisabledToolTip = SiEDisabledToolTip.SiCOMMON_EDTT_MES_PREPROCESS_NOT_COMPLETED;
                    data.m_eToolTip = SiEToolTip.SiCOMMON_ETT_COMPACT_VIEW;
                    // Negating again yields a value different from the one set in the block above,
                    // so IsCompactViewItem changes once more.
                    data.m_isCompactViewItem = !target.IsCompactViewItem;
                    target.Update(data, shouldNotifyOnPropertyChanged: true);
                });
        }
    }
}
