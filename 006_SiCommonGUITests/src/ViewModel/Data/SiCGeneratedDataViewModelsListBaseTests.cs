/*
 * Tests the generic list-item view model base: its defaults, how Update copies group description,
 * group ID, group mode and sort index from an item info, and that setters and Update raise
 * PropertyChanged. The generic UpdateTest first runs the model-based checks from
 * SiCModelBasedViewModelTests on the same target, then the list-specific ones.
 */
using NUnit.Framework;
using VelleVan.Consts;
using SiCommonGUI.ViewModel.Data;
using SiCommonGUITests.Helpers;

namespace SiCommonGUITests.ViewModel.Data
{
	[TestFixture]
	public class SiCGeneratedDataViewModelsListBaseTests
	{
		[Test]
		public void DefaultValuesTest()
		{
			var target = new SiCGeneratedDataViewModelsListBase<SiSListItemInfoBase>();
			Assert.That(target.GroupDescription, Is.Null);
			Assert.That(target.GroupID, Is.Null);
			Assert.That(target.GroupMode, Is.EqualTo(SiEGroupMode.NONE));
			Assert.That(target.SortIndex, Is.EqualTo(0));
		}

		[Test]
		public void UpdateTest()
		{
			var target = new SiCGeneratedDataViewModelsListBase<SiSListItemInfoBase>();
			// Here the shared checks run on the base itself; the constraints also admit any
			// derived view model with its own info type.
			UpdateTest<SiCGeneratedDataViewModelsListBase<SiSListItemInfoBase>, SiSListItemInfoBase>(target);
		}

		[Test]
		public void PropertyChangedTest()
		{
			var target = new SiCGeneratedDataViewModelsListBase<SiSListItemInfoBase>();
			SiSListItemInfoBase updateInfo = new SiSListItemInfoBase();
			// This first Update runs before any helper subscribes, so none of its events are
			// counted below.
			target.Update(updateInfo, true);
			// Each single-property round uses a fresh helper because While detaches and clears the
			// previous one; a round passes if the named event appears, whatever else is raised.
			SiCPropertyChangedHelper.Expect(nameof(SiCGeneratedDataViewModelsListBase<SiSListItemInfoBase>.GroupDescription)).From(target).While(() => target.GroupDescription = "Something");
			SiCPropertyChangedHelper.Expect(nameof(SiCGeneratedDataViewModelsListBase<SiSListItemInfoBase>.GroupID)).From(target).While(() => target.GroupID = "Something");
			SiCPropertyChangedHelper.Expect(nameof(SiCGeneratedDataViewModelsListBase<SiSListItemInfoBase>.GroupMode)).From(target).While(() => target.GroupMode = SiEGroupMode.PINNED);
			SiCPropertyChangedHelper.Expect(nameof(SiCGeneratedDataViewModelsListBase<SiSListItemInfoBase>.SortIndex)).From(target).While(() => target.SortIndex = 23);
			// All of these values differ from those set just above ("Something", PINNED, 23), so
			// each of the four properties changes through Update and must report it.
			SiCPropertyChangedHelper.Expect(nameof(SiCGeneratedDataViewModelsListBase<SiSListItemInfoBase>.GroupDescription), nameof(SiCGeneratedDataViewModelsListBase<SiSListItemInfoBase>.GroupID), nameof(SiCGeneratedDataViewModelsListBase<SiSListItemInfoBase>.GroupMode), nameof(SiCGeneratedDataViewModelsListBase<SiSListItemInfoBase>.SortIndex)).From(target).While(() =>
			{
				updateInfo = new SiSListItemInfoBase();
				updateInfo.m_sGroupDescription = "SomethingElse";
				updateInfo.m_sGroupID = "SomethingElse";
				updateInfo.m_eGroupMode = SiEGroupMode.HIDDEN;
				updateInfo.m_uiSortIndex = 42;
				target.Update(updateInfo, true);
			});
		}

		/// <summary>
		/// Checks four Update cases in order. Plain values are copied. The ignore markers from
		/// SiSStringTemplates.GetIgnore, SiEGroupMode.IGNORE and GetSortIndexIgnore leave every
		/// value as it was. Null strings also leave both strings unchanged. An empty string is
		/// copied as a real value. The null case is compared with the snapshot taken before the
		/// ignore update, e.g. GroupDescription "GroupDesc1".
		/// </summary>
		public void UpdateTest<TViewModel, TListItemInfo>(TViewModel target)
			where TViewModel : SiCGeneratedDataViewModelsListBase<TListItemInfo>
			where TListItemInfo : SiSListItemInfoBase, new()
		{
			new SiCModelBasedViewModelTests().UpdateTest<TViewModel, TListItemInfo>(target);

			var updateInfo = new TListItemInfo();
			updateInfo.m_sGroupDescription = "GroupDesc1";
			updateInfo.m_sGroupID = "GroupID1";
			updateInfo.m_eGroupMode = SiEGroupMode.PINNED;
			updateInfo.m_uiSortIndex = 17;
			target.Update(updateInfo, true);
			Assert.That(target.GroupDescription, Is.EqualTo(updateInfo.m_sGroupDescription));
			Assert.That(target.GroupID, Is.EqualTo(updateInfo.m_sGroupID));
			Assert.That(target.GroupMode, Is.EqualTo(updateInfo.m_eGroupMode));
			Assert.That(target.SortIndex, Is.EqualTo(updateInfo.m_uiSortIndex));

			updateInfo = new TListItemInfo();
			updateInfo.m_sGroupDescription = SiSStringTemplates.GetIgnore();
			updateInfo.m_sGroupID = SiSStringTemplates.GetIgnore();
			updateInfo.m_eGroupMode = SiEGroupMode.IGNORE;
			updateInfo.m_uiSortIndex = SiSListItemInfoBase.GetSortIndexIgnore();
			var groupDescription = target.GroupDescription;
			var groupID = target.GroupID;
			var groupMode = target.GroupMode;
			var sortIndex = target.SortIndex;
			target.Update(updateInfo, true);
			Assert.That(target.GroupDescription, Is.EqualTo(groupDescription));
			Assert.That(target.GroupID, Is.EqualTo(groupID));
			Assert.That(target.GroupMode, Is.EqualTo(groupMode));
			Assert.That(target.SortIndex, Is.EqualTo(sortIndex));

			updateInfo = new TListItemInfo();
			updateInfo.m_sGroupDescription = null;
			updateInfo.m_sGroupID = null;
			target.Update(updateInfo, true);
			Assert.That(target.GroupDescription, Is.EqualTo(groupDescription));
			Assert.That(target.GroupID, Is.EqualTo(groupID));

			updateInfo = new TListItemInfo();
			updateInfo.m_sGroupDescription = string.Empty;
			updateInfo.m_sGroupID = string.Empty;
			target.Update(updateInfo, true);
			Assert.That(target.GroupDescription, Is.EqualTo(string.Empty));
			Assert.That(target.GroupID, Is.EqualTo(string.Empty));
		}
	}
}
