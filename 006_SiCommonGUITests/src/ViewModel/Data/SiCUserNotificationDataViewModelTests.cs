/*
 * Tests the user notification view model: its defaults, how Update copies every field of a
 * SiSUserNotificationData, and which string inputs Update skips. It also checks that both the
 * property setters and Update raise PropertyChanged for all twelve properties. Each test builds
 * its own view model, so no state is shared between tests.
 */
using System;
using NUnit.Framework;
using VelleVan.Consts;
using SiCommonGUI.ViewModel.Data;
using SiCommonGUITests.Helpers;

namespace SiCommonGUITests.ViewModel.Data
{
	[TestFixture]
	public class SiCUserNotificationDataViewModelTests
	{
		[Test]
		public void DefaultValuesTest()
		{
			var target = new SiCUserNotificationDataViewModel();
			// Only the four strings and two numbers are checked for defaults; the six enum
			// properties are not asserted here.
			Assert.That(target.CallGUID, Is.Null);
			Assert.That(target.ConfirmTooltip, Is.Null);
			Assert.That(target.NotificationID, Is.Null);
			Assert.That(target.TargetID, Is.Null);
			Assert.That(target.AutoConfirmTimeout, Is.EqualTo(0));
			Assert.That(target.ThreadID, Is.EqualTo(0));
		}

		[Test]
		public void UpdateTest()
		{
			SiCUserNotificationDataViewModel target = new SiCUserNotificationDataViewModel();
			SiSUserNotificationData updateInfo = new SiSUserNotificationData();
			// Every field gets a value before the first Update, so each of the twelve assertions
			// below tests a copied field.
			updateInfo.eAction = EUserNotificationAction.CONFIRM;
			updateInfo.eFlags = EUserNotificationFlags.BLOCK_RELEASE;
			updateInfo.eResult = EUserNotificationResult.TIMEOUT;
			updateInfo.eSubsystem = EUserNotificationSubsystem.GUI_TECHNICAL;
			updateInfo.eTargetArea = EUserNotificationTargetArea.EVENT_LOG;
			updateInfo.eType = EUserNotificationType.SYSTEM;
			// The GUID is kept in a local so that the later ignore-case check can compare against
			// the same string.
			var guid = Guid.NewGuid().ToString();
			updateInfo.sCallGUID = guid;
			updateInfo.sConfirmTooltip = "SomeTooltip";
			updateInfo.sNotificationID = "SomeNotificationID";
			updateInfo.sTargetID = "SomeTargetID";
			// 42 and 23 are distinct values, so a swap of timeout and thread ID inside Update
			// would fail the two numeric assertions.
			updateInfo.uiAutoConfirmTimeout = 42;
			updateInfo.uiThreadID = 23;
			target.Update(updateInfo);
			Assert.That(target.Action, Is.EqualTo(EUserNotificationAction.CONFIRM));
			Assert.That(target.Flags, Is.EqualTo(EUserNotificationFlags.BLOCK_RELEASE));
			Assert.That(target.Result, Is.EqualTo(EUserNotificationResult.TIMEOUT));
			Assert.That(target.Subsystem, Is.EqualTo(EUserNotificationSubsystem.GUI_TECHNICAL));
			Assert.That(target.TargetArea, Is.EqualTo(EUserNotificationTargetArea.EVENT_LOG));
			Assert.That(target.Type, Is.EqualTo(EUserNotificationType.SYSTEM));
			Assert.That(target.CallGUID, Is.EqualTo(guid));
			Assert.That(target.ConfirmTooltip, Is.EqualTo("SomeTooltip"));
			Assert.That(target.NotificationID, Is.EqualTo("SomeNotificationID"));
			Assert.That(target.TargetID, Is.EqualTo("SomeTargetID"));
			Assert.That(target.AutoConfirmTimeout, Is.EqualTo(42));
			Assert.That(target.ThreadID, Is.EqualTo(23));

			// The second update checks that both the ignore marker and null leave a string
			// property unchanged: CallGUID and NotificationID get the marker, while ConfirmTooltip
			// and TargetID get null. Its enum and numeric fields keep the defaults of a new
			// SiSUserNotificationData and are not asserted.
			updateInfo = new SiSUserNotificationData();
			updateInfo.sCallGUID = SiSStringTemplates.GetIgnore();
			updateInfo.sConfirmTooltip = null;
			updateInfo.sNotificationID = SiSStringTemplates.GetIgnore();
			updateInfo.sTargetID = null;
			target.Update(updateInfo);
			Assert.That(target.CallGUID, Is.EqualTo(guid));
			Assert.That(target.ConfirmTooltip, Is.EqualTo("SomeTooltip"));
			Assert.That(target.NotificationID, Is.EqualTo("SomeNotificationID"));
			Assert.That(target.TargetID, Is.EqualTo("SomeTargetID"));
		}

		[Test]
		public void PropertyChangedTest()
		{
			var target = new SiCUserNotificationDataViewModel();
			// Setting each property directly must raise that property's own name; the helper
			// checks only that all twelve names appear, not their order, and extra events do not
			// fail it.
			SiCPropertyChangedHelper.Expect(nameof(SiCUserNotificationDataViewModel.Action), nameof(SiCUserNotificationDataViewModel.Flags), nameof(SiCUserNotificationDataViewModel.Result), nameof(SiCUserNotificationDataViewModel.Subsystem), nameof(SiCUserNotificationDataViewModel.TargetArea), nameof(SiCUserNotificationDataViewModel.Type), nameof(SiCUserNotificationDataViewModel.CallGUID), nameof(SiCUserNotificationDataViewModel.ConfirmTooltip), nameof(SiCUserNotificationDataViewModel.NotificationID), nameof(SiCUserNotificationDataViewModel.TargetID), nameof(SiCUserNotificationDataViewModel.AutoConfirmTimeout), nameof(SiCUserNotificationDataViewModel.ThreadID)).From(target).While(() =>
			{
				target.Action = EUserNotificationAction.CONFIRM;
				target.Flags = EUserNotificationFlags.SUPPRESS_TRACE;
				target.Result = EUserNotificationResult.OKAY;
				target.Subsystem = EUserNotificationSubsystem.BILL_MODE;
				target.TargetArea = EUserNotificationTargetArea.EVENT_LOG;
				target.Type = EUserNotificationType.SYSTEM;
				target.CallGUID = Guid.NewGuid().ToString();
				target.ConfirmTooltip = "SomeTooltip";
				target.NotificationID = "SomeNotificationID";
				target.TargetID = "SomeTargetID";
				target.AutoConfirmTimeout = 23;
				target.ThreadID = 42;
			});
			// A new helper is needed because the previous While detached the first one. Each value
			// below differs from the value set in the first round, e.g. AutoConfirmTimeout 23
			// becomes 42 and ThreadID 42 becomes 23, so every property changes through Update and
			// must report it.
			SiCPropertyChangedHelper.Expect(nameof(SiCUserNotificationDataViewModel.Action), nameof(SiCUserNotificationDataViewModel.Flags), nameof(SiCUserNotificationDataViewModel.Result), nameof(SiCUserNotificationDataViewModel.Subsystem), nameof(SiCUserNotificationDataViewModel.TargetArea), nameof(SiCUserNotificationDataViewModel.Type), nameof(SiCUserNotificationDataViewModel.CallGUID), nameof(SiCUserNotificationDataViewModel.ConfirmTooltip), nameof(SiCUserNotificationDataViewModel.NotificationID), nameof(SiCUserNotificationDataViewModel.TargetID), nameof(SiCUserNotificationDataViewModel.AutoConfirmTimeout), nameof(SiCUserNotificationDataViewModel.ThreadID)).From(target).While(() =>
			{
				SiSUserNotificationData updateInfo = new SiSUserNotificationData();
				updateInfo.eAction = EUserNotificationAction.CLOSE;
				updateInfo.eFlags = EUserNotificationFlags.BLOCK_RELEASE;
				updateInfo.eResult = EUserNotificationResult.TIMEOUT;
				updateInfo.eSubsystem = EUserNotificationSubsystem.GUI_TECHNICAL;
				updateInfo.eTargetArea = EUserNotificationTargetArea.INFO_FIELD;
				updateInfo.eType = EUserNotificationType.PARAMETER;
				// A new GUID differs from the one set in the first round, so CallGUID changes as
				// well.
				updateInfo.sCallGUID = Guid.NewGuid().ToString();
				updateInfo.sConfirmTooltip = "SomeOtherTooltip";
				updateInfo.sNotificationID = "SomeOtherNotificationID";
				updateInfo.sTargetID = "SomeOtherTargetID";
				updateInfo.uiAutoConfirmTimeout = 42;
				updateInfo.uiThreadID = 23;
				target.Update(updateInfo);
			});
		}
	}
}
