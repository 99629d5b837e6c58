/*
 * Counts events between snapshots. Increment and ++ raise the count under the lock shared through
 * Init. CalcSnapShot scales the count by a time factor into SnapShot and restarts it from zero.
 * OnSnapShot then raises NewSnapShot on request, and raises PropertyChanged only when the value
 * changed.
 */
using System;

namespace FenraNo.Diagnostics
{
	public class SiCEventCounter : SiCSampleCollection
	{
		private int			_count;
		private double		_snapShot;
		private double		_oldSnapShot;

		public void Increment( )
		{
			lock( LockObject )
			{
				++_count;
			}
		}

		public static SiCEventCounter operator ++( SiCEventCounter counter )
		{
			counter.Increment( );
			return counter;
		}

		internal override void CalcSnapShot( double timeFactor )
		{
			// For example, 30 events with a factor of 0.5 give a snapshot of 15.
			_snapShot = _count * timeFactor;
			_count = 0;
		}

		public double SnapShot
		{
			get
			{
				return _snapShot;
			}
		}

		internal override void OnSnapShot( bool fireNewSnapshot )
		{
			if( fireNewSnapshot && NewSnapShot != null )
			{
				NewSnapShot( this, new SiCEventArgs<double>( _snapShot ) );
			}

			if( _oldSnapShot != _snapShot )
			{
				_oldSnapShot = _snapShot;
				OnAllPropertyChanged( );
			}
		}
		public event EventHandler<SiCEventArgs<double>> NewSnapShot;
		internal override void Close( )
		{
			base.Close( );
			NewSnapShot = null;
		}

		internal override void Reset( )
		{
			_count = 0;
			_snapShot = 0;
		}

		public override string ToString( )
		{
			return Name + "=" + _snapShot;
		}
	}
}
