/*
 * Represents one selectable item that belongs to a context group and follows an on-screen anchor,
 * and reports each real change through INotifyPropertyChanged. The public IsSelected setter stores
 * nothing. It passes the request to the group, and the visible state changes only when
 * SetIsSelected is called from inside the assembly. AnchorPosition is recomputed only when
 * UpdateContextPosition runs, so it keeps its old value until that call.
 */
using System.ComponentModel;
using System.Windows;

using FenraNo.Markup;

namespace FenraNo.ContextFx
{
	#region using

	#endregion using

	[SiCTranformBindingSourceVisual(SiETranformBindingSourceVisual.RootVisual)]
	public class SiCContextNode : INotifyPropertyChanged
	{
		#region ContextGroup //////////////////////////////////////////////////

		private SiCContextGroupBase _contextGroup;

		public SiCContextGroupBase ContextGroup
		{
			get => _contextGroup;
			set
			{
				// Reference comparison means that assigning the same group again raises no
				// notification, even if the group overrides Equals.
				if (!ReferenceEquals(_contextGroup, value))
				{
					var oldContextGroup = _contextGroup;
					_contextGroup = value;
					OnContextGroupChanged(oldContextGroup, value);
				}
			}
		}

		protected virtual void OnContextGroupChanged(
			SiCContextGroupBase oldValue, SiCContextGroupBase newValue)
		{
			OnPropertyChanged("ContextGroup");
		}

		#endregion ContextGroup

		#region IsViewSelected ////////////////////////////////////////////////

		/// <summary>
		/// Unlike the other properties, this plain auto-property raises no PropertyChanged, so
		/// bindings do not see changes to it.
		/// </summary>
		public bool IsViewSelected { get; set; }

		#endregion IsViewSelected

		#region IsSelected ////////////////////////////////////////////////////

		private bool _isSelected;

		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				// Without a group the assignment is dropped and IsSelected keeps its old value.
				if (ContextGroup != null)
				{
					ContextGroup.ExecuteSetSelection(this, value);
				}
			}
		}

		internal void SetIsSelected(bool value)
		{
			// Only a real change raises the event, so repeated calls with the same value stay
			// silent.
			if (_isSelected != value)
			{
				_isSelected = value;

				OnPropertyChanged("IsSelected");
			}
		}

		#endregion IsSelected

		#region AnchorPosition ////////////////////////////////////////////////

		private Point _anchorPosition;

		public Point AnchorPosition
		{
			get => _anchorPosition;
			private set
			{
				// Point compares by value, so a recomputed position equal to the old one raises
				// nothing.
				if (_anchorPosition != value)
				{
					_anchorPosition = value;
					OnPropertyChanged("AnchorPosition");
				}
			}
		}

		#endregion AnchorPosition

		#region Anchor ////////////////////////////////////////////////////////

		private SiIContextAnchor _anchor;
	
		public SiIContextAnchor Anchor
		{ 
			get => _anchor; 
			internal set
			{
				if (ReferenceEquals(_anchor, value))
				{
					return;
				}

				var oldValue = _anchor;
				_anchor = value;
				OnAnchorChanged(oldValue, value);
			}
		}

		protected virtual void OnAnchorChanged(
			SiIContextAnchor oldValue, SiIContextAnchor newValue)
		{
			OnPropertyChanged("Anchor");			
		}

		#endregion Anchor

		#region PropertyChanged ///////////////////////////////////////////////

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion PropertyChanged

		#region Identifer /////////////////////////////////////////////////////

		public virtual bool IsMatch(object identifier)
		{
			if (ReferenceEquals(identifier, this))
			{
				return true;
			}

			if (ReferenceEquals(identifier, Anchor))
			{
				return true;
			}

			// The node matches when the identifier is the node, its anchor, or a key the anchor
			// accepts. With no anchor, only the node itself matches.
			return Anchor != null && Anchor.IsKeyMatches(identifier, false);
		}

		#endregion Identifer

		#region Private and protected /////////////////////////////////////////

		internal void UpdateContextPosition()
		{
			AnchorPosition = CalcAnchorPosition();
		}

		protected virtual Point CalcAnchorPosition()
		{
			if (Anchor == null)
			{
				// NaN in both coordinates marks a missing anchor, so callers can tell it apart
				// from a real position at (0,0).
				return new Point(double.NaN, double.NaN);
			}

			return Anchor.GetAnchorPositionToRoot();
		}
		#endregion Private and protected
	}
}
