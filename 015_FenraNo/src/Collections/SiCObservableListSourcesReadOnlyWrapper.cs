/*
 * Concrete wrapper whose children are IListSource objects. Each child contributes the items from
 * its GetList, or no items at all when ContainsListCollection is false.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace FenraNo.Collections
{
	/// <summary>
	/// Merges multiple collections from <see cref="IListSource"/> into single read only collection.
	/// </summary>
	/// <typeparam name="T">Item type.</typeparam>
	/// <typeparam name="TListSource">Child list type (<see cref="IListSource"/>)</typeparam>
	public class SiCObservableListSourcesReadOnlyWrapper<T, TListSource>:
		SiCObservableListsReadOnlyWrapperBase<T, TListSource>
		where TListSource : IListSource
	{
		/// <summary>
		/// Initialize wrapper with lists.
		/// </summary>
		/// <param name="lists">Lists to be merged.</param>
		public SiCObservableListSourcesReadOnlyWrapper(IList<TListSource> lists) : base(lists)
		{}

		protected override IList GetList(TListSource src)
		{
			// The shared EmptyList lets counting and enumeration treat such a source as holding
			// zero items.
			if (!src.ContainsListCollection)
				return EmptyList;
			return src.GetList();
		}
	}
}
