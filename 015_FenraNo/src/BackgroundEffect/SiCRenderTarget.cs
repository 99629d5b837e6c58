/*
 * Paints another element onto its own surface through an internal VisualBrush or BitmapCacheBrush.
 * The copy is sized to the source's render size and shifted by Location, with an optional
 * Background drawn under it and Foreground over it. The brush exists only while ShouldWorking
 * holds, and every change to Visual, RenderBrushType, RenderOptions or Clip goes through
 * OnVisualChanged, which detaches from the old element, rebuilds or drops the brush, and attaches
 * again. Every instance with a visual parent is kept in a static list that GetRenderTargetByName
 * searches.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Controls;

namespace FenraNo.BackgroundEffect
{

	/// <summary>Presents custom render target of any <see cref="Visual"/> object. It may be used 
	/// as source for brushes, or may show specified visual object by himself.</summary>
	public class SiCRenderTarget : FrameworkElement
	{
		#region Fields ////////////////////////////////////////////////////////

		/// <summary>
		/// A change of Location triggers a new measure, because MeasureOverride folds the offset
		/// into this element's own margin.
		/// </summary>
		public static readonly DependencyProperty LocationProperty = DependencyProperty.Register(
			"Location", typeof(Point), typeof(SiCRenderTarget),
			new FrameworkPropertyMetadata(location, FrameworkPropertyMetadataOptions.AffectsMeasure));

		public static readonly DependencyProperty VisualProperty = DependencyProperty.Register(
			"Visual", typeof(Visual), typeof(SiCRenderTarget),
			new FrameworkPropertyMetadata(null, new PropertyChangedCallback(VisualPropertyChanged)));

		/// <summary>
		/// Reuses Panel.Background with the same default value. Changes to the brush's
		/// sub-properties do not force a re-render through this metadata.
		/// </summary>
		public static readonly DependencyProperty BackgroundProperty = Panel.BackgroundProperty.AddOwner(
			typeof(SiCRenderTarget),
			new FrameworkPropertyMetadata(Panel.BackgroundProperty.DefaultMetadata.DefaultValue,
				FrameworkPropertyMetadataOptions.AffectsRender |
				FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

		public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register(
			"Foreground", typeof(Brush), typeof(SiCRenderTarget),
			new FrameworkPropertyMetadata(null,
				FrameworkPropertyMetadataOptions.AffectsRender |
				FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

		public static readonly DependencyProperty RenderBrushTypeProperty = DependencyProperty.Register(
			"RenderBrushType", typeof(SiERenderBrushType), typeof(SiCRenderTarget),
			new FrameworkPropertyMetadata(SiERenderBrushType.VisualBrush,
				new PropertyChangedCallback(RenderBrushTypePropertyChanged)));

		/// <summary>
		/// RenderEver is the default, so a target starts rendering as soon as Visual is set.
		/// </summary>
		public static readonly DependencyProperty RenderOptionsProperty = DependencyProperty.Register(
			"RenderOptions", typeof(SiCRenderTargetOptions), typeof(SiCRenderTarget),
			new FrameworkPropertyMetadata(SiCRenderTargetOptions.RenderEver,
				new PropertyChangedCallback(RenderOptionsPropertyChanged)));

		private static readonly Point location = new Point(0, 0);
		#endregion Fields

		#region Properties ////////////////////////////////////////////////////

		/// <summary>Gets or sets visual object for which we create this 'render target'</summary>
		public Visual Visual
		{
			get { return (Visual)GetValue(VisualProperty); }
			set { SetValue(VisualProperty, value); }
		}

		/// <summary>Gets or sets background brush. May be used as filling of this render target.</summary>
		public Brush Background
		{
			get { return (Brush)GetValue(BackgroundProperty); }
			set { SetValue(BackgroundProperty, value); }
		}

		/// <summary>Gets or sets foreground brush. May be used as filling of this render target.</summary>
		public Brush Foreground
		{
			get { return (Brush)GetValue(ForegroundProperty); }
			set { SetValue(ForegroundProperty, value); }
		}

		/// <summary>Gets or sets type of brush, which should be used to fill background of this render target</summary>
		public SiERenderBrushType RenderBrushType
		{
			get { return (SiERenderBrushType)GetValue(RenderBrushTypeProperty); }
			set { SetValue(RenderBrushTypeProperty, value); }
		}

		/// <summary>Gets or sets options how these brushed should be renderen inside their visual object</summary>
		public SiCRenderTargetOptions RenderOptions
		{
			get { return (SiCRenderTargetOptions)GetValue(RenderOptionsProperty); }
			set { SetValue(RenderOptionsProperty, value); }
		}

		/// <summary>Gets type of brush, which should be used as render target for 'Visual'</summary>
		private Type BrushType
		{
			get
			{
				// Any unknown enum value falls back to VisualBrush, so OnVisualChanged always has
				// a concrete brush type to create.
				switch (RenderBrushType)
				{
					case SiERenderBrushType.VisualBrush:
						return typeof(VisualBrush);
					case SiERenderBrushType.BitmapCacheBrush:
						return typeof(BitmapCacheBrush);
					default:
						return typeof(VisualBrush);
				}
			}
		}

		[Category("Layout")]
		public Point Location
		{
			get { return (Point)GetValue(LocationProperty); }
			set { SetValue(LocationProperty, value); }
		}
		/// <summary>
		/// Hides the inherited setter for code typed as this class, because MeasureOverride owns
		/// base.Margin and rewrites it on every measure from the source's margin plus Location.
		/// </summary>
		[Browsable(false)]
		public new Thickness Margin => base.Margin;

		#endregion Properties /////////////////////////////////////////////////

		#region Events ////////////////////////////////////////////////////////

		internal static event EventHandler RenderTargetsChanged;

		/// <summary>Raises <see cref="RenderTargetsChanged"/> event</summary>
		private static void OnRenderTargetsChanged(EventArgs e)
		{
			if (RenderTargetsChanged != null)
			{
				RenderTargetsChanged(typeof(SiCRenderTarget), EventArgs.Empty);
			}
		}

		#endregion Events /////////////////////////////////////////////////////

		#region Methods ///////////////////////////////////////////////////////

		/// <summary>Returns visual transformation to the root visual object</summary>
		private static Transform GetTransformToRoot(Visual visual)
		{
			if (visual != null)
			{
				PresentationSource presentationSource = PresentationSource.FromVisual(visual);
				if (presentationSource != null && presentationSource.RootVisual != null)
				{
					return visual.TransformToVisual(presentationSource.RootVisual) as Transform;
				}
			}
			return null;
		}

		/// <summary>Returns visual transformation to the root visual object</summary>
		private Transform GetTransformToAnchestor()
		{
			if (internalBrush != null)
			{
				Visual visual = Visual;
				Visual commonVisualAncestor = null;
				// The source's bounds, mapped into an ancestor that both elements share, become
				// the brush viewbox in ArrangeOverride. Without a common ancestor the method
				// returns null.
				if (visual != null && (commonVisualAncestor = visual.FindCommonVisualAncestor(this) as Visual) != null)
				{
					return visual.TransformToVisual(commonVisualAncestor) as Transform;
				}
			}
			return null;
		}

		#region Renderings ////////////////////////////////////////////////////

		protected override Size MeasureOverride(Size availableSize)
		{
			if (internalBrush != null)
			{

				FrameworkElement visual = Visual as FrameworkElement;
				if (visual != null)
				{
					// Example: a source margin of (10,10,10,10) with Location (5,3) gives this
					// element a margin of (15,13,5,7). This shifts the copy by the Location offset
					// and keeps the source's total horizontal and vertical margin.
					Point location = Location;
					Thickness margin = visual.Margin;
					margin.Left += location.X;
					margin.Top += location.Y;
					margin.Right -= location.X;
					margin.Bottom -= location.Y;
					base.Margin = margin;

					// The desired size is copied from the source instead of being measured against
					// availableSize, so the copy matches the source.
					return visual.DesiredSize;
				}
				else
				{
					// A UIElement that is not a FrameworkElement has no margin, so only its
					// desired size is taken. Any other Visual falls back to the base measure.
					UIElement uiElement = Visual as UIElement;
					if (uiElement != null)
					{
						return uiElement.DesiredSize;
					}
				}
			}
			return base.MeasureOverride(availableSize);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			Size newSize = finalSize;

			if (internalBrush != null)
			{
				FrameworkElement visual = Visual as FrameworkElement;
				if (visual != null)
				{
					// Arrange replaces finalSize with the source's RenderSize, so the copy is
					// never stretched to the slot it is given.
					newSize = visual.RenderSize;
				}
				Rect viewport = new Rect(newSize);

				// Without a transform, the viewbox equals the viewport.
				Rect viewbox = viewport;
				oldTransformToRoot = GetTransformToAnchestor();
				if (oldTransformToRoot != null)
				{
					viewbox = oldTransformToRoot.TransformBounds(viewport);
				}

				// Only a VisualBrush gets a viewport and viewbox here. A BitmapCacheBrush is left
				// unchanged.
				VisualBrush visualBrush = internalBrush as VisualBrush;

				if (visualBrush != null)
				{
					visualBrush.Viewport = viewport;
					visualBrush.Viewbox = viewbox;
				}
			}

			RenderSize = newSize;

			return base.ArrangeOverride(newSize);
		}

		protected override void OnRender(DrawingContext dc)
		{
			// Layers are drawn from bottom to top (background, copied content, foreground), and
			// each fills the full render size.
			Brush backgroundBrush = Background;
			Brush foregroundBrush = Foreground;
			if (backgroundBrush != null || foregroundBrush != null || internalBrush != null)
			{

				Rect rect = new Rect(RenderSize);
				if (backgroundBrush != null)
				{
					dc.DrawRectangle(backgroundBrush, null, rect);
				}
				if (internalBrush != null)
				{
					dc.DrawRectangle(internalBrush, null, rect);
				}
				if (foregroundBrush != null)
				{
					dc.DrawRectangle(foregroundBrush, null, rect);
				}
			}
		}
		#endregion Renderings /////////////////////////////////////////////////

		#region Events Delegates //////////////////////////////////////////////

		private static void VisualPropertyChanged(
			DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			SiCRenderTarget renderTarget = sender as SiCRenderTarget;
			if (renderTarget != null)
			{
				if (args.OldValue != args.NewValue)
				{
					renderTarget.OnVisualChanged(
						(Visual)args.OldValue, (Visual)args.NewValue);
				}
			}
		}

		private void OnVisualChanged(Visual oldVisual, Visual newVisual)
		{
			// Detaching first matters even when old and new are the same element. The handlers are
			// added again below, and skipping this step would subscribe them twice.
			if (oldVisual != null)
			{
				UIElement oldUIElement = oldVisual as UIElement;
				if (oldUIElement != null)
				{
					oldUIElement.LayoutUpdated -=
						new EventHandler(Visual_LayoutUpdated);
					FrameworkElement oldFrameworkElement = oldUIElement as FrameworkElement;
					if (oldFrameworkElement != null)
					{
						oldFrameworkElement.SizeChanged -=
							new SizeChangedEventHandler(Visual_SizeChanged);
					}
				}

				if (internalBrush is BitmapCacheBrush)
				{
					((BitmapCacheBrush)internalBrush).Target = null;
				}
				else if (internalBrush is VisualBrush)
				{
					((VisualBrush)internalBrush).Visual = null;
				}
			}


			bool shouldWorking = ShouldWorking;

			// The brush is dropped when it is no longer wanted or when its type no longer matches
			// RenderBrushType. A new brush of the right type is created below.
			if (!shouldWorking || (internalBrush != null && internalBrush.GetType() != BrushType))
			{
				internalBrush = null;
			}

			if (shouldWorking)
			{
				if (internalBrush == null)
				{
					internalBrush = (Brush)Activator.CreateInstance(BrushType);

					VisualBrush visualBrush = internalBrush as VisualBrush;

					if (visualBrush != null)
					{
						// No stretch and absolute units make the brush draw the source at its real
						// size, with ArrangeOverride supplying the rectangles.
						visualBrush.Stretch = Stretch.None;
						visualBrush.ViewportUnits = BrushMappingMode.Absolute;
						visualBrush.ViewboxUnits = BrushMappingMode.Absolute;
					}
				}

				if (internalBrush is BitmapCacheBrush)
				{
					((BitmapCacheBrush)internalBrush).Target = newVisual;
				}
				else if (internalBrush is VisualBrush)
				{
					((VisualBrush)internalBrush).Visual = newVisual;
				}

				UIElement newUIElement = newVisual as UIElement;
				if (newUIElement != null)
				{
					newUIElement.LayoutUpdated +=
						new EventHandler(Visual_LayoutUpdated);
					FrameworkElement newFrameworkElement = newUIElement as FrameworkElement;
					if (newFrameworkElement != null)
					{
						newFrameworkElement.SizeChanged +=
							new SizeChangedEventHandler(Visual_SizeChanged);
					}
				}
			}

			// A new measure always follows, so the margin and size computed in MeasureOverride
			// reflect the new brush state, including its removal.
			InvalidateMeasure();
		}

		private void Visual_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			InvalidateMeasure();
		}

		private void Visual_LayoutUpdated(object sender, EventArgs e)
		{
			FrameworkElement frameworkElement = Visual as FrameworkElement;

			if (frameworkElement != null)
			{
				Size renderSize = frameworkElement.RenderSize;
				// This handler runs after every layout pass. Empty sizes and unchanged sizes are
				// ignored, so it triggers a new measure only when the source's size really
				// differs.
				if (!renderSize.IsEmpty && renderSize != RenderSize)
				{
					InvalidateMeasure();
				}
			}
		}

		private static void RenderBrushTypePropertyChanged(
			DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			SiCRenderTarget renderTarget = sender as SiCRenderTarget;
			if (renderTarget != null)
			{
				if (args.OldValue != args.NewValue)
				{
					Visual value = renderTarget.Visual;
					// Passing the same visual as both old and new rebuilds the brush with the new
					// type and keeps the same source.
					renderTarget.OnVisualChanged(value, value);
				}
			}
		}

		private static void RenderOptionsPropertyChanged(
			DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			SiCRenderTarget renderTarget = sender as SiCRenderTarget;
			if (renderTarget != null)
			{
				SiCRenderTargetOptions oldRenderOption
					= (SiCRenderTargetOptions)args.OldValue;
				SiCRenderTargetOptions renderOption
					= (SiCRenderTargetOptions)args.NewValue;

				if (oldRenderOption != renderOption)
				{
					// Rebuilds only when the new option changes whether a brush is needed. For
					// example, switching to RenderOnlyOnClip while Clip is null drops a working
					// brush.
					if (renderTarget.ShouldWorking != renderTarget.IsWorking)
					{
						Visual value = renderTarget.Visual;
						renderTarget.OnVisualChanged(value, value);
					}
				}
			}
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			// RenderOnlyOnClip makes ShouldWorking depend on Clip, so setting or clearing Clip can
			// start or stop the brush.
			if (e.Property == UIElement.ClipProperty)
			{
				if (IsWorking != ShouldWorking)
				{
					Visual value = Visual;
					OnVisualChanged(value, value);
				}
			}
		}

		#endregion Events Implementations /////////////////////////////////////

		#endregion Methods

		#region Private ///////////////////////////////////////////////////////

		private Brush internalBrush;
		private Transform oldTransformToRoot;

		#endregion Private ////////////////////////////////////////////////////

		#region Render Target managment ///////////////////////////////////////

		private static List<SiCRenderTarget> renderTargets;

		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			base.OnVisualParentChanged(oldParent);

			// Losing the parent releases the source's layout handlers and brush reference, and
			// gaining one attaches them again.
			Visual currentVisual = Visual;
			OnVisualChanged(currentVisual, VisualParent == null ? null : currentVisual);

			// The static list holds every target that currently has a visual parent. Losing the
			// parent removes the target, gaining one adds it once, and each real change raises
			// RenderTargetsChanged. The list keeps the order of attachment, which "#first",
			// "#last" and numeric names rely on.
			if (renderTargets != null && oldParent != null && VisualParent == null)
			{
				if (renderTargets.Remove(this))
				{
					OnRenderTargetsChanged(EventArgs.Empty);
				}
			}
			else if (VisualParent != null)
			{
				// Reading through RenderTargets creates the list on first use. The removal branch
				// needs no list if none exists yet.
				if (!RenderTargets.Contains(this))
				{
					renderTargets.Add(this);
					OnRenderTargetsChanged(EventArgs.Empty);
				}
			}
		}

		public Transform TransformFromSourceToVisual(Visual targetVisual)
		{
			Visual sourceVisual = Visual;
			if (sourceVisual != null)
			{
				// The result is null when Visual is unset or when the mapping is not a Transform.
				GeneralTransform transform = sourceVisual.TransformToVisual(targetVisual);

				return transform as Transform;
			}

			return null;
		}

		internal static List<SiCRenderTarget> RenderTargets
		{
			get
			{
				if (renderTargets == null)
				{
					renderTargets = new List<SiCRenderTarget>();
				}
				return renderTargets;
			}
		}

		internal static SiCRenderTarget GetRenderTargetByName(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			if (name.Length == 0)
			{
				throw new ArgumentException("name is empty", "name");
			}
			if (renderTargets == null || renderTargets.Count == 0)
			{
				return null;
			}

			// Names that start with '#' can address the list by position: "#first", "#last", or
			// "#" followed by digits. Example with three targets: "#2" returns the third, "#5"
			// returns null, and "#x2" is not an index and falls through to name matching, as does
			// a lone "#".
			if (name[0] == '#' && name.Length > 1)
			{
				int index = 0;
				bool isIndex = true;
				switch (name)
				{
					case "#first":
						index = 0;
						break;
					case "#last":
						index = renderTargets.Count - 1;
						break;
					default:
						for (int num = 1; num < name.Length; num++)
						{
							if (!char.IsDigit(name, num))
							{
								isIndex = false;
								break;
							}
						}
						if (isIndex)
						{
							// A digit run too large for an int makes int.Parse throw an
							// OverflowException instead of returning null.
							index = int.Parse(name.Substring(1), CultureInfo.InvariantCulture);
						}
						break;
				}
				if (isIndex)
				{
					if (index > renderTargets.Count - 1)
					{
						return null;
					}
					return renderTargets[index];
				}
			}

			// Element names are searched before container names, so a target's own Name wins over
			// a parent with the same name. Within each pass, the first match in attachment order
			// is returned.
			for (int i = 0; i < renderTargets.Count; i++)
			{
				SiCRenderTarget sameViewport = renderTargets[i];
				if (sameViewport.Name == name)
				{
					return sameViewport;
				}
			}

			for (int i = 0; i < renderTargets.Count; i++)
			{
				SiCRenderTarget sameViewport = renderTargets[i];
				FrameworkElement container = sameViewport.VisualParent as FrameworkElement;
				if (container != null && container.Name == name)
				{
					return sameViewport;
				}
			}

			return null;
		}

		#endregion Render Target managment ////////////////////////////////////

		#region Configuration properties //////////////////////////////////////

		/// <summary>
		/// IsWorking reports the current brush state and ShouldWorking the wanted one. The
		/// callbacks compare the two to decide whether a rebuild is needed.
		/// </summary>
		public bool IsWorking => internalBrush != null;

		public bool ShouldWorking
		{
			get
			{
				if (Visual == null)
				{
					return false;
				}

				var options = RenderOptions;
				// && binds tighter than ||, so this means RenderEver, or RenderOnlyOnClip with a
				// clip set. Any other option gives false.
				return options == SiCRenderTargetOptions.RenderEver || options == SiCRenderTargetOptions.RenderOnlyOnClip && Clip != null;
			}
		}

		#endregion
	}
}
