/*
 * Searches the logical tree breadth first through LogicalTreeHelper, lazily yielding matches by
 * type and, internally, by name. The start element itself is never tested, and each level's
 * DependencyObject children form the next level.
 */
using System;
using System.Windows;
using System.Collections.Generic;



namespace FenraNo
{
	public static class SiCLogicalTreeTools
	{
		/// <summary>
		/// Finds any children of a specified type.
		/// </summary>
		public static IEnumerable<object> FindChildren(DependencyObject baseVisual, Type childType)
		{
			if (baseVisual == null)
			{
				throw new ArgumentNullException("baseVisual");
			}
			if (childType == null)
			{
				throw new ArgumentNullException("childType");
			}

			// The argument checks run at call time, while the search itself only runs as the
			// result is enumerated.
			return FindChildrenInternal(new[] { baseVisual }, childType, null);
		}

		/// <summary>
		/// Finds any children of a specified type.
		/// </summary>
		public static IEnumerable<T> FindChildren<T>(DependencyObject baseVisual)
		{
			// This method is an iterator, so unlike the overload above this check only fires when
			// enumeration starts.
			if (baseVisual == null)
			{
				throw new ArgumentNullException("baseVisual");
			}

			foreach (T child in FindChildrenInternal(new[] { baseVisual }, typeof(T), null))
			{
				yield return child;
			}
		}

		private static object FindChildInternal(DependencyObject parent, Type childType, string name)
		{
			// Takes only the first match, so deeper levels are never visited once one is found.
			IEnumerator<object> childEnumerator = FindChildrenInternal(new[] { parent }, childType, name).GetEnumerator();
			return (childEnumerator.MoveNext() ? childEnumerator.Current : null);
		}

		private static IEnumerable<object> FindChildrenInternal(IEnumerable<DependencyObject> parents, Type childType, string name)
		{
			List<DependencyObject> nextRound = new List<DependencyObject>();
			foreach (object child in GetChildren(parents))
			{
				if (child != null)
				{
					if (childType == null || childType.IsInstanceOfType(child))
					{
						if (name == null || child is FrameworkElement && name.Equals(((FrameworkElement)child).Name, StringComparison.InvariantCulture))
						{
							yield return child;
						}
					}
					// Children that are not DependencyObjects can still match but are not searched
					// further.
					if (child is DependencyObject)
					{
						nextRound.Add((DependencyObject)child);
					}
				}
			}
			// Recursion ends at the first level with no DependencyObject children.
			if (nextRound.Count > 0)
			{
				foreach (object child in FindChildrenInternal(nextRound, childType, name))
				{
					yield return child;
				}
			}
		}

		/// <summary>
		/// Finds any children of a node.
		/// </summary>
		public static IEnumerable<object> GetChildren(IEnumerable<DependencyObject> parents)
		{
			if (parents == null)
			{
				throw new ArgumentNullException("parents");
			}

			foreach (var parent in parents)
			{
			    foreach (var child in LogicalTreeHelper.GetChildren(parent))
			    {
			        yield return child;
			    }
			}
		}
	}
}
