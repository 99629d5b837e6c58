namespace FenraNo
{
	/// <summary>
	/// Provides a simple mechanism to Handled RoutedEvent.
	/// </summary>
	public class SiCHandledEventArgs : System.EventArgs
	{
		private bool	handled;


		public SiCHandledEventArgs(bool handled)
		{
			this.handled = handled;
		}
		public SiCHandledEventArgs()
		{
		}

		public bool		Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}

	/// <summary>
	/// Provides a simple mechanism to Handled RoutedEvent with attached Data
	/// </summary>
	public class SiCHandledEventArgs<TData> : SiCHandledEventArgs
	{
		private TData	data;


		public SiCHandledEventArgs(TData data, bool handled)
			: base(handled)
		{
			this.data = data;
		}
		public SiCHandledEventArgs(TData data)
		{
			this.data = data;
		}

		/// <summary>
		/// Gets attached Data
		/// </summary>
		public TData		Data
		{
			get { return data; }
		}
	}
}
