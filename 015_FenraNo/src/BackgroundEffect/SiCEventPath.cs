/*
 * Subscribes to an event on each object along a parent chain, from a child up to a chosen ancestor
 * or to the root, and undoes everything if any step fails. Derived classes supply how to
 * subscribe, how to unsubscribe and how to find the parent. The base class keeps the list of
 * subscribed objects, so UnregisterAll and Dispose can detach them in reverse order.
 */
using System;
using System.Collections.Generic;

namespace FenraNo.BackgroundEffect
{
	public abstract class SiCEventPath<TObject, TSender, TEventArgs> :
		IDisposable
		where TObject : class
	{
		#region Constructor ///////////////////////////////////////////////////

		public SiCEventPath()
		{
		}

		public SiCEventPath(SiCEventHandler handler)
		{
			PathEvent += handler;
		}
		
		#endregion Constructor

		#region Public ////////////////////////////////////////////////////////

		public event SiCEventHandler PathEvent;
		public bool Registered { get; protected set; }

		#region Implementation /////////////////////////////////////////////////

		protected virtual void OnPathEvent(TSender sender, TEventArgs e)
		{
			if (PathEvent != null)
			{
				PathEvent(sender, e);
			}
		}

		public bool RegisterToAncestor(TObject child, TObject ancestor)
		{
			// Clearing first means a second call replaces the earlier chain instead of adding to
			// it.
			UnregisterAll();

			Registered = RegisterToAncestorCore(child, ancestor, true);
			if (!Registered)
			{
				UnregisterAll();
			}

			return Registered;
		}

		protected bool RegisterToAncestorCore(TObject child, TObject ancestor, bool addAncestor)
		{
			if (child == null)
			{
				throw new ArgumentNullException("child");
			}

			if (list == null)
			{
				list = new List<TObject>();
			}

			// Example: for the chain child, p, root with ancestor p, the loop registers child and
			// p and returns true. With an ancestor that is not on the chain, it registers every
			// object up to the root and returns false, and RegisterToAncestor then rolls all of it
			// back. With addAncestor false, the ancestor itself is not registered.
			for (TObject c = child;
				c != null;
				c = GetParent(c))
			{
				if (ancestor != null)
				{
					if (addAncestor == false && object.Equals(c, ancestor))
					{
						return true;
					}
				}

				if (Register(c) == false)
				{
					return false;
				}

				list.Add(c);

				if (ancestor != null)
				{
					if (object.Equals(c, ancestor))
					{
						return true;
					}
				}
			}

			// A null ancestor means the walk runs up to the root, and reaching the root counts as
			// success.
			return ancestor == null;
		}

		public void UnregisterAll()
		{
			if (list != null)
			{
				for (int i = list.Count - 1; i >= 0; i--)
				{
					Unregister(list[i]);
					list.RemoveAt(i);
				}
			}

			Registered = false;
		}

		protected abstract bool Register(TObject eventSource);
		protected abstract bool Unregister(TObject eventSource);
		protected abstract TObject GetParent(TObject eventSource);

		#endregion Implementation

		#endregion Public

		#region Value and Reference Types /////////////////////////////////////

		public void Dispose()
		{
			UnregisterAll();
			list = null;
		}

		#endregion Value and Reference Types

		#region Private ///////////////////////////////////////////////////////
		
		private List<TObject> list;

		public delegate void SiCEventHandler(TSender sender, TEventArgs e);

		#endregion Private
	}
}
