/*
 * Abstract base for expressions that react to changes of one dependency property on one object.
 * The constructor registers a value-changed handler through DependencyPropertyDescriptor, each
 * change is read back and passed to OnValueChanged, and Release removes the handler.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace FenraNo.Markup
{

	public abstract class SiCValueChangedExpression<TObject, TValue> : SiCAdapterExpression<TObject> where TObject : System.Windows.DependencyObject
	{
		#region Member-Variables

		private DependencyPropertyDescriptor _Descriptor;

		#endregion Member-Variables

		protected abstract void OnValueChanged(TValue newValue);

		public SiCValueChangedExpression(TObject targetObject, DependencyProperty targetProperty)
			: base(targetObject, targetProperty)
		{
			_Descriptor = DependencyPropertyDescriptor.FromProperty(targetProperty, targetObject.GetType());
			_Descriptor.AddValueChanged(targetObject, ValueChangedProc);
		}

		protected virtual void OnInit()
		{ }

		private void ValueChangedProc(Object sender, EventArgs e)
		{
			OnValueChanged((TValue)((DependencyObject)sender).GetValue(TargetProperty));
		}

		public TValue CurrentValue
		{
			get { return (TValue)TargetObject.GetValue(TargetProperty); }
			set { TargetObject.SetValue(TargetProperty, value); }
		}

		/// <summary>
		/// The descriptor keeps a reference to the handler until it is removed; nulling the field
		/// makes repeated Release calls harmless.
		/// </summary>
		public void Release()
		{
			if (_Descriptor != null)
			{
				_Descriptor.RemoveValueChanged(this.TargetObject, this.ValueChangedProc);
				_Descriptor = null;
			}
		}
	}

}
