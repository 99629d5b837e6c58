/*
 * Tests the generic base view model that wraps an item info struct and exposes IsEnabled,
 * IsSelected, IsVisible and Highlight. It also checks that the base type and several concrete view
 * models report the item info type they wrap. The public generic UpdateTest can be reused for any
 * view model derived from SiCModelBasedViewModel<TItemInfo>. It runs three Update passes on the
 * given target: all false, then all true, then nulls that must keep the previous values.
 */
using NUnit.Framework;

using SiCommonGUI.ViewModel;
using SiCommonGUI.ViewModel.Data;
using VelleVan.Consts;

namespace SiCommonGUITests.ViewModel
{
    [TestFixture]
    public class SiCModelBasedViewModelTests
    {
        [Test]
        public void DefaultValuesTest()
        {
            var target = new SiCModelBasedViewModel<SiSItemInfoBase>();

            // Defaults are asymmetric: enabled and visible start true, while selected and
            // highlight start false.
            Assert.That(target.IsEnabled, Is.True);
            Assert.That(target.IsSelected, Is.False);
            Assert.That(target.IsVisible, Is.True);

            Assert.That(target.Highlight, Is.False);
        }

        [Test]
        public void WrappedItemInfoTypeTest()
        {
            // WrappedItemInfoType is read through the SiIModelBasedViewModel interface. It must
            // equal the generic argument for the base class and the matching info struct for each
            // concrete view model.
            Assert.That(((SiIModelBasedViewModel)new SiCModelBasedViewModel<SiSItemInfoBase>()).WrappedItemInfoType,
                Is.EqualTo(typeof(SiSItemInfoBase)));

            Assert.That(((SiIModelBasedViewModel)new SiCModelBasedViewModel<SiSListItemInfoBase>()).WrappedItemInfoType,
                Is.EqualTo(typeof(SiSListItemInfoBase)));

            Assert.That(((SiIModelBasedViewModel)new SiCBlockInfoViewModel()).WrappedItemInfoType,
                Is.EqualTo(typeof(SiSBlockInfo)));

            Assert.That(((SiIModelBasedViewModel)new SiCConfigParametersInfoViewModel()).WrappedItemInfoType,
                Is.EqualTo(typeof(SiSConfigParametersInfo)));

            Assert.That(((SiIModelBasedViewModel)new SiCScanBodyOnePieceInfoViewModel()).WrappedItemInfoType,
                Is.EqualTo(typeof( SiSScanBodyOnePieceInfo)));
        }

        [Test]
        public void UpdateTest()
        {
            var target = new SiCModelBasedViewModel<SiSItemInfoBase>();

            // The base class has only the four common properties, so the shared sequence is the
            // whole test.
            UpdateTest<SiCModelBasedViewModel<SiSItemInfoBase>, SiSItemInfoBase>(target);

            // SiCModelBasedViewModel base does not have further properties
        }

        [Test]
        public void PropertyChangedTest()
        {
            var target = new SiCModelBasedViewModel<SiSItemInfoBase>();
            var updateInfo = new SiSItemInfoBase();

            // Forces all four properties to false first, so that setting them to true below is a
            // real change for every one of them.
            updateInfo.isEnabled = false;
            updateInfo.isSelected = false;
            updateInfo.isVisible = false;
            updateInfo.m_bHighlight = false;
            target.Update(updateInfo, fulfilCommands: true);

            Helpers.SiCPropertyChangedHelper.Expect(nameof(target.IsEnabled),
                                          nameof(target.IsVisible),
                                          nameof(target.IsSelected),
                                          nameof(target.Highlight))
                .From(target)
                .While(() =>
                {
                    target.IsEnabled = true;
                    target.IsVisible = true;
                    target.IsSelected = true;
                    target.Highlight = true;
                });

            Helpers.SiCPropertyChangedHelper.Expect(nameof(target.IsEnabled),
                                          nameof(target.IsSelected),
                                          nameof(target.IsVisible),
                                          nameof(target.Highlight))
                .From(target)
                .While(() =>
                {
                    updateInfo = new SiSItemInfoBase();

                    // Negating the current values guarantees that Update changes all four
                    // properties again.
                    updateInfo.isEnabled = !target.IsEnabled;
                    updateInfo.isSelected = !target.IsSelected;
                    updateInfo.isVisible = !target.IsVisible;
                    updateInfo.m_bHighlight = !target.Highlight;

                    target.Update(updateInfo, fulfilCommands: true);
                });
        }

        /// <summary>
        /// Generic over both types so that derived view models can run the same three passes. The
        /// new() constraint lets the method build a fresh info for each pass.
        /// </summary>
        public void UpdateTest<TViewModel, TItemInfo>(TViewModel target)
            where TViewModel : SiCModelBasedViewModel<TItemInfo>
            where TItemInfo : SiSItemInfoBase, new()
        {
            var info = new TItemInfo();

            info.isEnabled = false;
            info.isSelected = false;
            info.isVisible = false;
            info.m_bHighlight = false;
            // The first pass writes false to all four flags, so the true values of the next pass
            // are a visible change.
            target.Update(info, fulfilCommands: true);

            Assert.That(target.IsEnabled, Is.False);
            Assert.That(target.IsSelected, Is.False);
            Assert.That(target.IsVisible, Is.False);
            Assert.That(target.Highlight, Is.False);

            info = new TItemInfo();

            info.isEnabled = true;
            info.isSelected = true;
            info.isVisible = true;
            info.m_bHighlight = true;
            target.Update(info, fulfilCommands: true);

            Assert.That(target.IsEnabled, Is.True);
            Assert.That(target.IsSelected, Is.True);
            Assert.That(target.IsVisible, Is.True);
            Assert.That(target.Highlight, Is.True);

            info = new TItemInfo();

            // The third pass sets only the three nullable flags to null. Each must keep the true
            // from the previous pass, and Highlight is not checked here.
            info.isEnabled = null;
            info.isSelected = null;
            info.isVisible = null;
            target.Update(info, fulfilCommands: true);

            Assert.That(target.IsEnabled, Is.True);
            Assert.That(target.IsSelected, Is.True);
            Assert.That(target.IsVisible, Is.True);
        }
    }
}
