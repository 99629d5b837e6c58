using System;
using System.Windows;
using System.Windows.Data;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;



namespace FenraNo
{
	public static class SiCItemsSourceHelper
	{
		#region public methods

		public static readonly DependencyProperty GroupNameArrayProperty =
			DependencyProperty.RegisterAttached("GroupNameArray", typeof(string[]), typeof(SiCItemsSourceHelper), new FrameworkPropertyMetadata(null, GroupNameArrayPropertyChanged));

		public static string[] GetGroupNameArray(DependencyObject obj)
		{
			return (string[])obj.GetValue(GroupNameArrayProperty);
		}

		public static void SetGroupNameArray(DependencyObject obj, string[] value)
		{
			obj.SetValue(GroupNameArrayProperty, value);
		}

		private static void GroupNameArrayPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
		}

		/// <summary>
		/// Gets a group-name in hierarchy.
		/// </summary>
		public static string GetGroupName(DependencyObject obj, int level)
		{
			if (level < 0)
			{
				throw new ArgumentOutOfRangeException("level", level, "level must >= 0");
			}

			string[] array = GetGroupNameArray(obj) ?? new string[0];
			return level < array.Length ? array[level] : null;
		}

		/// <summary>
		/// Sets a group-name in hierarchy.
		/// </summary>
		public static void SetGroupName(DependencyObject obj, int level, string value)
		{
			if (level < 0)
			{
				throw new ArgumentOutOfRangeException("level", level, "level must >= 0");
			}

			string[] array = GetGroupNameArray(obj) ?? new string[0];
			if (level < array.Length)
			{
				// if parameter equals to attached value, do nothing
				if (array[level] == value)
				{
					return;
				}
			}
			else if (value == null)
			{
				return;
			}

			// copy array
			array = (string[])array.Clone();
			Array.Resize(ref array, Math.Max(level + 1, array.Length));
			array[level] = value;

			SetGroupNameArray(obj, array);
		}

		/// <summary>
		/// Create a ICollecionView from an IList, it is automatic grouping and sorting.
		/// </summary>
		public static ICollectionView CreateCollectionView(IList source, SiIGroupComparer groupComparer = null, IComparer sortComparer = null)
		{
			ListCollectionView collectionView = new ListCollectionView(source);

			SiCGroupDescription groupDescription = null;
			if (groupComparer != null)
			{
				collectionView.GroupDescriptions.Add(groupDescription = new SiCGroupDescription(source, groupComparer));
			}

			if (sortComparer == null && groupDescription != null)
			{
				collectionView.CustomSort = groupDescription;
			}
			else
			{
				collectionView.CustomSort = sortComparer;
			}

			return collectionView;
		}
		#endregion public methods

		#region nested class

		/// <summary>
		/// A <see cref="GroupDescription"/> that can automatically generate group-names for the grouping function of a <see cref="CollectionView"/>.
		/// Items will be grouped using hierarchical grouping.
		/// Additionally this class implements the <see cref="IComparer"/> interface so items will be sorted according to the hierarchical grouping they belong to afterwards.
		/// </summary>
		private class SiCGroupDescription : GroupDescription, IComparer
		{
			#region construction / finalization

			public SiCGroupDescription(IList source, SiIGroupComparer groupComparer)
			{
				this.source = source;
				this.groupComparer = groupComparer;
			}
			#endregion construction / finalization

			#region public method: group description

			public override object GroupNameFromItem(object item, int level, CultureInfo culture)
			{
				if (level > maxLevel)
				{
					maxLevel = level;
				}

				DependencyObject node = item as DependencyObject;
				if (node != null)
				{
					// first try to get group name from node with matching parent
					string groupName = SiCItemsSourceHelper.GetGroupName(node, level);

					// if no group name set previously, find appropriate group through comparision to all other items
					if (groupName == null && groupComparer != null)
					{
						for (int otherIndex = 0; otherIndex < source.Count; otherIndex++)
						{
							DependencyObject otherNode = source[otherIndex] as DependencyObject;
							if (otherNode != null && !object.ReferenceEquals(node, otherNode))
							{
								if (groupComparer.CompareGroupItems(node, otherNode, level) != null)
								{
									groupName = SiCItemsSourceHelper.GetGroupName(otherNode, level);
									// if group name changed, return and apply
									if (groupName != null)
									{
										SiCItemsSourceHelper.SetGroupName(node, level, groupName);
										return groupName;
									}
								}
							}
						}
					}

					if (groupName == null)
					{
						groupName = CreateGroupName();
						SiCItemsSourceHelper.SetGroupName(node, level, groupName);
					}
					return groupName;
				}
				return null;
			}

			private string CreateGroupName()
			{
				return "AutoGroup" + groupNumber++;
			}
			#endregion

			#region public method: group description

			public int Compare(object x, object y)
			{
				int result = -1;
				for (int level = 0; level <= maxLevel; level++)
				{
					// grouping functions
					var grp = groupComparer.CompareGroupItems(x, y, level);
					if (grp == null)
					{
						return source.IndexOf(x).CompareTo(source.IndexOf(y));
					}

					// compare result
					result = grp.Value;
					if (result != 0)
					{
						break;
					}
				}
				return result;
			}
			#endregion

			#region private data

			private IList			source;
			private SiIGroupComparer	groupComparer;
			private int				maxLevel;
			private int				groupNumber;
			#endregion private data
		}
		#endregion
	}
}
