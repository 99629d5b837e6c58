/*
 * Draws a progress bar whose Value selects one step out of a list of step items, and keeps those
 * items in step with it. The constructor creates the Items collection and watches it, so every
 * added step is tracked for visibility changes. CheckActivationStatus runs once on Loaded, on
 * every Value change while the bar is visible, and whenever a step's visibility changes. Each run
 * recomputes ValueRest, the negative side margins that let the step grid reach the bar's edges,
 * each step's checked or active state, and the 1-based numbers of the visible steps.
 */
using SiEffects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace FenraNo.CustomControls
{
	/// <summary>
	/// ProgressBar mit Schritten
	/// </summary>
	public class SiCStepProgressBar : SiCProgressBar
	{
		static SiCStepProgressBar()
		{
			ItemsProperty = DependencyProperty.Register(nameof(Items), typeof(ObservableCollection<SiCStepProgressBarItem>), typeof(SiCStepProgressBar), new FrameworkPropertyMetadata(null));
			// ValueRest starts at 100 and keeps that value until the first recalculation sets it.
			ValueRestProperty = DependencyProperty.Register(nameof(ValueRest), typeof(double), typeof(SiCStepProgressBar), new FrameworkPropertyMetadata((double)100));
			VisibleValueProperty = DependencyProperty.Register(nameof(VisibleValue), typeof(double), typeof(SiCStepProgressBar), new FrameworkPropertyMetadata((double)0));
			UniformGridMarginProperty = DependencyProperty.Register(nameof(UniformGridMargin), typeof(Thickness), typeof(SiCStepProgressBar), new FrameworkPropertyMetadata(new Thickness()));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCStepProgressBar), new FrameworkPropertyMetadata(typeof(SiCStepProgressBar)));
		}

		private readonly List<SiCStepProgressBarItem> subscribedItems = new List<SiCStepProgressBarItem>();

		public SiCStepProgressBar()
		{
			// Each instance gets its own collection. The handler is attached only to this
			// collection, so a collection assigned later through the Items setter is not watched.
			Items = new ObservableCollection<SiCStepProgressBarItem>();
			Items.CollectionChanged += OnItemsCollectionChanged;

			Loaded += OnLoaded;
		}

		#region Dependency Properties
		/// <summary>
		/// StepProgressItems des ProgressBar
		/// </summary>
		[Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("StepProgressItems des ProgressBar")]
		public ObservableCollection<SiCStepProgressBarItem> Items
		{
			get { return (ObservableCollection<SiCStepProgressBarItem>)GetValue(ItemsProperty); }
			set { SetValue(ItemsProperty, value); }
		}
		/// <summary>
		/// Wird als Dependency Property für die Eigenschaft Items verwendet. Dient als DependencyProperty Backing Store für Items.
		/// </summary>
		public static readonly DependencyProperty ItemsProperty;

		/// <summary>
		/// Dient der Berechnung der Länge im leeren Teil des ProgressBar
		/// </summary>
		[Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("Dient der Berechnung der Länge im leeren Teil des ProgressBar")]
		public double ValueRest
		{
			get { return (double)GetValue(ValueRestProperty); }
			private set { SetValue(ValueRestProperty, value); }
		}
		/// <summary>
		/// Wird als Dependency Property für die Eigenschaft ValueRest verwendet. Dient als DependencyProperty Backing Store für ValueRest.
		/// </summary>
		public static readonly DependencyProperty ValueRestProperty;

		/// <summary>
		/// Dient der Berechnung der Länge im gefüllten Teil des ProgressBar
		/// </summary>
		[Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("Dient der Berechnung der Länge im gefüllten Teil des ProgressBar")]
		public double VisibleValue
		{
			get { return (double)GetValue(VisibleValueProperty); }
			private set { SetValue(VisibleValueProperty, value); }
		}
		/// <summary>
		/// Wird als Dependency Property für die Eigenschaft VisibleValue verwendet. Dient als DependencyProperty Backing Store für VisibleValue.
		/// </summary>
		public static readonly DependencyProperty VisibleValueProperty;

		/// <summary>
		/// Margin für den UniformGrid der Items. Diese sorgt dafür, dass die äußeren Items am Rand des Balken liegen.
		/// </summary>
		[Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("Margin für den UniformGrid der Items. Diese sorgt dafür, dass die äußeren Items am Rand des Balken liegen.")]
		public Thickness UniformGridMargin
		{
			get { return (Thickness)GetValue(UniformGridMarginProperty); }
			set { SetValue(UniformGridMarginProperty, value); }
		}
		/// <summary>
		/// Wird als Dependency Property für die Eigenschaft UniformGridMargin verwendet. Dient als DependencyProperty Backing Store für UniformGridMargin.
		/// </summary>
		public static readonly DependencyProperty UniformGridMarginProperty;
		#endregion
		#region Events
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribes itself, so the Loaded recalculation runs only on the first load. By
			// then ActualWidth is known, which the margin calculation needs.
			Loaded -= OnLoaded;
			CheckActivationStatus();
		}


		/// <summary>
		/// Wird aufgerufen, wenn die Sichtbarkeit eines Items der Items-Collection geändert wird.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void StepVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e) => CheckActivationStatus();
		#endregion
		#region Overridables
		/// <summary>
		/// Wird aufgerufen, nach der Änderung der eigenschaft Value
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			// Recalculates only while the bar is Visible. Value changes made while it is hidden or
			// collapsed are not reflected until another trigger runs.
			if (e.Property == ValueProperty && Visibility == Visibility.Visible)
			{
				CheckActivationStatus();
			}
		}
		#endregion
		#region Dependency Property CallBacks (not static) 
		private void CheckActivationStatus()
		{

			// Hidden or collapsed steps are left out of the numbering and the margin calculation.
			// They still take part in the checked/active pass, which indexes Items directly.
			List<SiCStepProgressBarItem> VisibleItems = Items.Where(item => item.Visibility == Visibility.Visible).ToList();

			if (Items.Count > Value && VisibleItems.IndexOf(Items[(int)Value]) > 0)
			{
				// Uses the position of the current step among the visible steps. With five visible
				// steps and Value 2 this is (4 * 2) / 2 - 2 = 2, the number of steps still ahead.
				// It runs only when the step at Value is a visible step after the first; else
				// ValueRest keeps its value.
				ValueRest = ((VisibleItems.Count - 1) * Value) / VisibleItems.IndexOf(Items[(int)Value]) - Value;
			}

			double UniformGridMarginValue;
			if (VisibleItems.Count > 1)
			{
				// Uses the active marker width, or the Fluent width when that control style is
				// current. With ActualWidth 400, five visible steps and width 25, the margin is
				// 400 / 8 - 12.5 = 37.5.
				double MARKER_WIDTH = SiCStepProgressBarItem.ACTIVE_MARKER_WIDTH;
				if (SiCThemeSettings.CurrentControlStyle == EControlStyle.Fluent)
				{
					MARKER_WIDTH = SiCStepProgressBarItem.ACTIVE_MARKER_WIDTH_FLUENT;
				}
				// Abstandsberechnung kommt daher, dass die Grid in der Mitte der Items-Darstellung aufhört, jedoch der Controlrand einen Anker darstellt.				
				UniformGridMarginValue = (ActualWidth / ((VisibleItems.Count - 1) * 2)) - (MARKER_WIDTH / 2);
			}
			else
			{
				// With zero or one visible step the grid keeps its normal bounds.
				UniformGridMarginValue = 0;

			}

			// Negative left and right margins widen the grid beyond the bar, so the centres of the
			// outer steps line up with the bar's ends.
			UniformGridMargin = new Thickness(-UniformGridMarginValue, 0, -UniformGridMarginValue, 0);

			if (Items.Count > 0)
			{
				// Steps before Value are marked done. The bound is capped at Items.Count - 1, so
				// Value 2 checks steps 0 and 1. A Value at or beyond the count checks every step
				// but the last and leaves the last one unchanged.
				for (int i = 0; i < (int)Math.Min(Value, (Items.Count - 1)); i++)
				{
					Items[i].IsChecked = true;
					Items[i].IsActive = false;
				}

				// The step at the truncated Value becomes the single active step, and every later
				// step is reset. A fractional Value such as 2.7 activates step 2.
				if ((int)Value < Items.Count)
				{
					Items[(int)Value].IsActive = true;
					Items[(int)Value].IsChecked = false;

					for (int i = (int)Value + 1; i < Items.Count; i++)
					{
						Items[i].IsChecked = false;
						Items[i].IsActive = false;
					}
				}

				// Visible steps are numbered 1, 2, 3 in collection order; hidden steps keep
				// whatever Number they had.
				for (int i = 1; i <= VisibleItems.Count; i++)
				{
					VisibleItems[i - 1].Number = i;
				}
			}
		}
		/// <summary>
		/// Wird aufgerufen, wenn sich die Item Collection ändert
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Added or replacing steps get a visibility handler, so showing or hiding a step
			// recalculates the bar. Null entries are skipped. Adding a step does not itself
			// trigger a recalculation.
			if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
			{
				foreach (SiCStepProgressBarItem item in e.NewItems)
				{
					if (item != null)
					{
						item.IsVisibleChanged += new DependencyPropertyChangedEventHandler(StepVisibilityChanged);
						subscribedItems.Add(item);
					}
				}
			}

			if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
			{
				foreach (SiCStepProgressBarItem item in e.OldItems)
				{
					// A new delegate for the same instance method compares equal to the one that
					// was added, so this removes the earlier subscription.
					if (item != null)
					{
						item.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(StepVisibilityChanged);
						subscribedItems.Remove(item);
					}
				}
			}

			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				foreach (SiCStepProgressBarItem item in subscribedItems)
				{
					item.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(StepVisibilityChanged);
				}
				subscribedItems.Clear();

				if (sender is IEnumerable<SiCStepProgressBarItem> currentItems)
				{
					foreach (SiCStepProgressBarItem item in currentItems)
					{
						if (item != null)
						{
							item.IsVisibleChanged += new DependencyPropertyChangedEventHandler(StepVisibilityChanged);
							subscribedItems.Add(item);
						}
					}
				}
			}
		}
		#endregion
	}
}
