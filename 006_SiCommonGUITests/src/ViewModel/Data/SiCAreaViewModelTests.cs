/*
 * Tests two area-info view models: the one for the add-area entry (area type and a content flag)
 * and the one for a full area entry (area types, selection type, seven flags and a thumbnail).
 * Each fixture has the same three checks. It checks defaults on a new instance, checks that Update
 * copies the fields of a plain info struct into the view model's properties, and checks that
 * property changes are announced. The update tests rely on nullable flags in the info struct,
 * where a null entry leaves the property's current value in place. The property-changed tests
 * negate the current values so that every listed property really changes.
 */
using NUnit.Framework;
using SiCommonGUI.ViewModel.Data;
using SiCommonGUITests.Helpers;

using CAIAreaType = VelleVan.Consts.ECAIAreaType;
using SiSAcqAddAreaInfo = VelleVan.Consts.SiSAcqAddAreaInfo;

namespace SiCommonGUITests.ViewModel.Data
{
    /// <summary>
    /// Covers the view model for the add-area entry, which exposes only AreaType and HasContent.
    /// </summary>
    [TestFixture]
    public class SiCAcqAddAreaInfoViewModelTests
    {
        [Test]
        public void DefaultValuesTest()
        {
            var target = new SiCAcqAddAreaInfoViewModel();

            // A new instance reports no content, so the toggles below start from false.
            Assert.That(target.HasContent, Is.False);
        }

        [Test]
        public void UpdateTest()
        {
            var target = new SiCAcqAddAreaInfoViewModel();

            // Runs the generic UpdateTest of SiCGeneratedDataViewModelsListBaseTests on this same
            // instance first, so the checks below start from a target that has already gone
            // through that shared sequence.
            new SiCGeneratedDataViewModelsListBaseTests().UpdateTest<SiCAcqAddAreaInfoViewModel, SiSAcqAddAreaInfo>(target);

            var info = new SiSAcqAddAreaInfo();

            // First pass: a concrete area type and true, so both properties leave their defaults.
            info.m_eAreaType = CAIAreaType.ROCAreaTypeC;
            info.m_hasContent = true;
            target.Update(info, fulfilCommands: true);

            Assert.That(target.AreaType, Is.EqualTo(CAIAreaType.ROCAreaTypeC));
            Assert.That(target.HasContent, Is.True);

            info = new SiSAcqAddAreaInfo();

            // Second pass changes both values again, so a target that kept the first values would
            // fail here.
            info.m_eAreaType = CAIAreaType.ECAIAreaTypeLast;
            info.m_hasContent = false;
            target.Update(info, fulfilCommands: true);

            Assert.That(target.AreaType, Is.EqualTo(CAIAreaType.ECAIAreaTypeLast));
            Assert.That(target.HasContent, Is.False);

            // Sets HasContent to true so the next step can show that null does not overwrite it.
            info = new SiSAcqAddAreaInfo();
            info.m_hasContent = true;
            target.Update(info, fulfilCommands: true);

            info = new SiSAcqAddAreaInfo();
            // A null m_hasContent means "no change": after this Update, HasContent still holds the
            // true from the previous pass.
            info.m_hasContent = null;
            target.Update(info, fulfilCommands: true);

            Assert.That(target.HasContent, Is.True);
        }

        [Test]
        public void PropertyChangedTest()
        {
            var target = new SiCAcqAddAreaInfoViewModel();

            // The Expect list names the properties whose change notifications must come from
            // target while the lambda runs. Both property setters and Update are checked this way.
            Helpers.SiCPropertyChangedHelper.Expect(nameof(target.AreaType), nameof(target.HasContent))
                .From(target).While(() =>
                {
                    target.AreaType = CAIAreaType.ROCAreaTypeX;
                    // Negating the current value guarantees a real change whatever state the
                    // earlier block left.
                    target.HasContent = !target.HasContent;
                });

            Helpers.SiCPropertyChangedHelper.Expect(nameof(target.AreaType), nameof(target.HasContent))
                .From(target).While(() =>
                {
                    var info = new SiSAcqAddAreaInfo();

                    // CAICSICompoundArea differs from the ROCAreaTypeX set in the first block, so
                    // AreaType changes through Update as well.
                    info.m_eAreaType = CAIAreaType.CAICSICompoundArea;
                    // Built from the negated current value so that HasContent changes again.
                    info.m_hasContent = !target.HasContent;
                    target.Update(info, fulfilCommands: true);
                });
        }
    }

    /// <summary>
    /// Covers the view model for a full area entry: three enum properties, seven nullable flags and
    /// a thumbnail.
    /// </summary>
    [TestFixture]
    public class SiCAcqAreaInfoViewModelTests
    {
        [Test]
        public void DefaultValuesTest()
        {
            var target = new SiCAcqAreaInfoViewModel();

            // The type properties and Thumbnail have no default asserted; only the seven flags are
            // expected to start false.
            Assert.That(target.HasUnmergedClusters, Is.False);
            Assert.That(target.IsDragableCopyMove, Is.False);
            Assert.That(target.IsDragableDelete, Is.False);
            Assert.That(target.IsImmutable, Is.False);
            Assert.That(target.IsLocked, Is.False);
            Assert.That(target.IsObligatory, Is.False);
            Assert.That(target.IsThumbnailBarActive, Is.False);
        }

        [Test]
        public void UpdateTest()
        {
            var target = new SiCAcqAreaInfoViewModel();

            // Runs the shared update sequence with SiSAcqAreaInfo as the info type before the
            // area-specific fields are checked.
            new SiCGeneratedDataViewModelsListBaseTests().UpdateTest<SiCAcqAreaInfoViewModel, VelleVan.Consts.SiSAcqAreaInfo>(target);

            var info = new VelleVan.Consts.SiSAcqAreaInfo();

            info.m_eAreaType = VelleVan.Consts.ECAIAreaType.ROCAreaTypeH;
            info.m_eDestinationAreaType = VelleVan.Consts.ECAIAreaType.ROCAreaTypeG;
            info.m_eSelectionType = VelleVan.Consts.SiEAreaSelectionType.SEAST_Multi;
            info.m_hasUnmergedClusters = true;
            info.m_isDragableCopyMove = true;
            info.m_isDragableDelete = true;
            info.m_isImmutable = true;
            info.m_isLocked = true;
            info.m_isObligatory = true;
            info.m_isThumbnailBarActive = true;
            // A fresh thumbnail object; the assertion below only needs Thumbnail to compare equal
            // to it after Update.
            info.m_thumbnail = new VelleVan.Consts.SiSThumbnailInfo();
            target.Update(info, fulfilCommands: true);

            Assert.That(target.AreaType, Is.EqualTo(VelleVan.Consts.ECAIAreaType.ROCAreaTypeH));
            Assert.That(target.DestinationAreaType, Is.EqualTo(VelleVan.Consts.ECAIAreaType.ROCAreaTypeG));
            Assert.That(target.SelectionType, Is.EqualTo(VelleVan.Consts.SiEAreaSelectionType.SEAST_Multi));

            Assert.That(target.HasUnmergedClusters, Is.True);
            Assert.That(target.IsDragableCopyMove, Is.True);
            Assert.That(target.IsDragableDelete, Is.True);
            Assert.That(target.IsImmutable, Is.True);
            Assert.That(target.IsLocked, Is.True);
            Assert.That(target.IsObligatory, Is.True);
            Assert.That(target.IsThumbnailBarActive, Is.True);
            Assert.That(target.Thumbnail, Is.EqualTo(info.m_thumbnail));

            info = new VelleVan.Consts.SiSAcqAreaInfo();

            // Every flag is null here, while the enum fields and thumbnail are left at their
            // struct defaults and are not asserted afterwards.
            info.m_hasUnmergedClusters = null;
            info.m_isDragableCopyMove = null;
            info.m_isDragableDelete = null;
            info.m_isImmutable = null;
            info.m_isLocked = null;
            info.m_isObligatory = null;
            info.m_isThumbnailBarActive = null;
            target.Update(info, fulfilCommands: true);

            // All seven flags keep the true values from the first pass, which shows that each null
            // entry is ignored and none is reset to false.
            Assert.That(target.HasUnmergedClusters, Is.True);
            Assert.That(target.IsDragableCopyMove, Is.True);
            Assert.That(target.IsDragableDelete, Is.True);
            Assert.That(target.IsImmutable, Is.True);
            Assert.That(target.IsLocked, Is.True);
            Assert.That(target.IsObligatory, Is.True);
            Assert.That(target.IsThumbnailBarActive, Is.True);
        }

        [Test]
        public void PropertyChangedTest()
        {
            var target = new SiCAcqAreaInfoViewModel();

            // Eleven properties must each announce a change: three enums, seven flags and the
            // thumbnail.
            Helpers.SiCPropertyChangedHelper.Expect(nameof(target.AreaType),
                                          nameof(target.DestinationAreaType),
                                          nameof(target.SelectionType),

                                          nameof(target.HasUnmergedClusters),
                                          nameof(target.IsDragableCopyMove),
                                          nameof(target.IsDragableDelete),
                                          nameof(target.IsImmutable),
                                          nameof(target.IsLocked),
                                          nameof(target.IsObligatory),
                                          nameof(target.IsThumbnailBarActive),

                                          nameof(target.Thumbnail)
                                          )
                .From(target).While(() =>
                {
                    // The enum values set here differ from those Update supplies in the second
                    // block (H, G and Multi), so the second block changes them again.
                    target.AreaType = VelleVan.Consts.ECAIAreaType.ROCAreaTypeB;
                    target.DestinationAreaType = VelleVan.Consts.ECAIAreaType.ECAIAreaTypeM;
                    target.SelectionType = VelleVan.Consts.SiEAreaSelectionType.SEAST_AsOneDefectOccurrence;

                    // Each flag is set to its own negation so that a notification is due
                    // regardless of its prior value.
                    target.HasUnmergedClusters = !target.HasUnmergedClusters;
                    target.IsDragableCopyMove = !target.IsDragableCopyMove;
                    target.IsDragableDelete = !target.IsDragableDelete;
                    target.IsImmutable = !target.IsImmutable;
                    target.IsLocked = !target.IsLocked;
                    target.IsObligatory = !target.IsObligatory;
                    target.IsThumbnailBarActive = !target.IsThumbnailBarActive;

                    target.Thumbnail = new VelleVan.Consts.SiSThumbnailInfo();
                });

            Helpers.SiCPropertyChangedHelper.Expect(nameof(target.AreaType),
                                          nameof(target.DestinationAreaType),
                                          nameof(target.SelectionType),

                                          nameof(target.HasUnmergedClusters),
                                          nameof(target.IsDragableCopyMove),
                                          nameof(target.IsDragableDelete),
                                          nameof(target.IsImmutable),
                                          nameof(target.IsLocked),
                                          nameof(target.IsObligatory),
                                          nameof(target.IsThumbnailBarActive),

                                          nameof(target.Thumbnail)
                                          )
                .From(target).While(() =>
                {
                    var info = new VelleVan.Consts.SiSAcqAreaInfo();

                    info.m_eAreaType = VelleVan.Consts.ECAIAreaType.ROCAreaTypeH;
                    info.m_eDestinationAreaType = VelleVan.Consts.ECAIAreaType.ROCAreaTypeG;
                    info.m_eSelectionType = VelleVan.Consts.SiEAreaSelectionType.SEAST_Multi;

                    // Negating the state left by the first block makes each flag flip a second
                    // time, this time through Update.
                    info.m_hasUnmergedClusters = !target.HasUnmergedClusters;
                    info.m_isDragableCopyMove = !target.IsDragableCopyMove;
                    info.m_isDragableDelete = !target.IsDragableDelete;
                    info.m_isImmutable = !target.IsImmutable;
                    info.m_isLocked = !target.IsLocked;
                    info.m_isObligatory = !target.IsObligatory;
                    info.m_isThumbnailBarActive = !target.IsThumbnailBarActive;

                    // A new thumbnail instance is passed through Update, and Thumbnail must report
                    // a change for it.
                    info.m_thumbnail = new VelleVan.Consts.SiSThumbnailInfo();
                    target.Update(info, fulfilCommands: true);
                });
        }
    }
}
