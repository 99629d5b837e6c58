/*
 * Base for the samples of a counter group. Init must run first so the sample takes the group's
 * lock object and its own name. Subclasses then compute snapshots and raise change notifications,
 * and Close detaches all subscribers.
 */
using System.ComponentModel;

namespace FenraNo.Diagnostics
{
	public abstract class SiCSampleCollection : INotifyPropertyChanged
	{
		/// <summary>
		/// A null property name tells listeners that every property changed, so one shared instance
		/// serves all such notifications.
		/// </summary>
		protected static readonly PropertyChangedEventArgs PropertyChangedEventArgsForAll = new PropertyChangedEventArgs( null );

		protected SiCSampleCollection( )
		{
		}

		internal abstract void CalcSnapShot( double timeFactor );
		internal abstract void OnSnapShot( bool fireNewSnapshot );
		internal abstract void Reset( );

		internal void Init( SiCEventCounterGroup group, string name )
		{
			LockObject = group.LockObject;
			Name       = name;
		}

		public object LockObject { get; private set; }
		public string Name       { get; private set; }

		internal virtual void Close( )
		{
			// Once the subscribers are cleared, later change notifications reach no one.
			PropertyChanged = null;
		}

		public string Text
		{
			get
			{
				return ToString( );
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnAllPropertyChanged( )
		{
			OnPropertyChanged( PropertyChangedEventArgsForAll );
		}

		protected void OnPropertyChanged( PropertyChangedEventArgs args )
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if( handler != null )
				handler( this, args );
		}

		protected void OnPropertyChanged( string propertyName )
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if( handler != null )
				handler( this, new PropertyChangedEventArgs( propertyName ) );
		}
	}
}
