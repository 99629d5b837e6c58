using System;



namespace FenraNo
{
	/// <summary>
	/// Provides data for that an element will be changed.
	/// <seealso cref="SiCControlProperty{TObject}.ElementWasChanged"/>
	/// </summary>
	public class SiCObjectChangedEventArgs<TObject> : EventArgs
	{
		#region construction / finalization

		public SiCObjectChangedEventArgs(TObject oldElement, TObject newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}
		#endregion construction / finalization

		#region public properties

		/// <summary>
		/// Gets the old element.
		/// </summary>
		public TObject		OldElement { get; private set; }

		/// <summary>
		/// Gets the new element
		/// </summary>
		public TObject		NewElement { get; private set; }
		#endregion public properties
	}
}
