/*
 * Collects the PropertyChanged names a target raises while a test action runs, and asserts that
 * each expected name is among them. Expect fixes the expected names, From subscribes to the
 * target, and While runs the action and checks. While then clears both lists and unsubscribes, so
 * each helper serves one From-then-While round.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using NUnit.Framework;

namespace SiCommonGUITests.Helpers
{
	public class SiCPropertyChangedHelper
	{
		private INotifyPropertyChanged _target;
		private List<string> _changedPropertyNames = new List<string>();
		private List<string> _expectedPropertyNames = new List<string>();

		public IReadOnlyList<string> ChangedPropertyNames => _changedPropertyNames.AsReadOnly();
		public IReadOnlyList<string> ExpectedPropertyNames => _expectedPropertyNames.AsReadOnly();

		/// <summary>
		/// The private constructor leaves Expect as the only way to create a helper.
		/// </summary>
		private SiCPropertyChangedHelper() { }

		public static SiCPropertyChangedHelper Expect(params string[] propertyNames)
		{
			var testObject = new SiCPropertyChangedHelper();
			testObject._expectedPropertyNames.AddRange(propertyNames);
			return testObject;
		}

		public SiCPropertyChangedHelper From(INotifyPropertyChanged target)
		{
			_target = target;
			_target.PropertyChanged += Target_PropertyChanged;
			return this;
		}

		public void While(Action action)
		{
			action();
			foreach(var expectedPropertyName in ExpectedPropertyNames)
			{
				Assert.That(ChangedPropertyNames, Contains.Item(expectedPropertyName), $"PropertyChanged event was not raised for the expected property name '{expectedPropertyName}'!");
				// One occurrence is removed per expected name, so a name listed twice in Expect
				// needs two events; events with names that were not expected are ignored.
				_changedPropertyNames.Remove(expectedPropertyName);
			}
			Reset();
		}

		private void Target_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			_changedPropertyNames.Add(e.PropertyName);
		}

		private void Reset()
		{
			_changedPropertyNames.Clear();
			_expectedPropertyNames.Clear();
			_target.PropertyChanged -= Target_PropertyChanged;
			_target = null;
		}
	}
}
