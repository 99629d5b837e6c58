/*
 * Finds a named DependencyObject relative to a base element and keeps that reference current,
 * raising ElementChanged whenever the found object changes. BindingSource selects how the lookup
 * works: a name lookup, a visual tree search from the presentation root, the templated parent's
 * control template, or the render target registry. If the first lookup in the constructor finds
 * nothing, the lookup runs again on each LayoutUpdated of the base element until something is
 * found. Render-target bindings also look again when RenderTargetsChanged fires or the element
 * loads. UpdateVisualBinding is the one path that stores Result and raises the notification.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FenraNo.BackgroundEffect;
using FenraNo.Diagnostics;

namespace FenraNo
{
	public class SiCElementBinding<TElement> where TElement : DependencyObject
	{
		#region Properties

		private EElementBindingSource bindingSource;
		public EElementBindingSource BindingSource
		{
			get { return bindingSource; }
			// Switching to or from RenderTarget adds or removes the static RenderTargetsChanged
			// handler and the Loaded/Unloaded handlers, so only render-target bindings listen.
			// Assigning the current value returns early, which prevents a second subscription.
			private set
			{
				if (bindingSource == value) { return; }
				if (value == EElementBindingSource.RenderTarget)
				{
					SiCRenderTarget.RenderTargetsChanged += SiCRenderTarget_RenderTargetsChanged;
					FrameworkElement fe = BaseElement as FrameworkElement;
					if (fe != null)
					{
						fe.Loaded += BaseElement_Loaded;
						fe.Unloaded += BaseElement_Unloaded;
					}
				}
				else if (bindingSource == EElementBindingSource.RenderTarget)
				{
					SiCRenderTarget.RenderTargetsChanged -= SiCRenderTarget_RenderTargetsChanged;
					FrameworkElement fe = BaseElement as FrameworkElement;
					if (fe != null)
					{
						fe.Loaded -= BaseElement_Loaded;
						fe.Unloaded -= BaseElement_Unloaded;
					}
				}
				bindingSource = value;
			}
		}

		public DependencyObject BaseElement { get; private set; }
		protected TElement Result { get; private set; }
		public string Name { get; private set; }

		#endregion

		#region Construktor and Init

		/// <summary>
		/// BaseElement is assigned before BindingSource because the setter reads it to attach
		/// Loaded/Unloaded. The optional handler is added before the first lookup, so it also
		/// receives the initial ElementChanged when the element is found at once.
		/// </summary>
		public SiCElementBinding(DependencyObject baseElement, string name, EElementBindingSource bindingSource = EElementBindingSource.Default, EventHandler<SiCObjectChangedEventArgs<TElement>> eventHandler = null)
		{
			this.BaseElement = baseElement;
			this.Name = name;
			this.BindingSource = bindingSource;
			if (eventHandler != null)
			{
				ElementChanged += eventHandler;
			}
			BindToInternal();
		}

		/// <summary>
		/// Returns true when the element is found at once. Otherwise it hooks LayoutUpdated so the
		/// lookup runs again after each layout pass. A base element that is not a UIElement gets no
		/// retry.
		/// </summary>
		private bool BindToInternal()
		{
			if (UpdateVisualBinding())
			{
				return true;
			}
			UIElement uie = BaseElement as UIElement;
			if (uie != null)
			{
				uie.LayoutUpdated += uie_LayoutUpdated;
			}
			return false;
		}

		/// <summary>
		/// Unhooks itself once a non-null element is found; until then the lookup repeats on every
		/// layout pass.
		/// </summary>
		private void uie_LayoutUpdated(object sender, EventArgs e)
		{
			if (UpdateVisualBinding())
			{
				UIElement uie = BaseElement as UIElement;
				if (uie != null)
				{
					// ReSharper disable once DelegateSubtraction
					// ReSharper disable once PossibleNullReferenceException
					uie.LayoutUpdated -= uie_LayoutUpdated;
				}
			}
		}

		#endregion

		/// <summary>
		/// The notification fires only when FindElement returns a different object by reference,
		/// and that includes a change to null. The return value says whether an element is bound
		/// now; an unchanged non-null element returns true without an event.
		/// </summary>
		protected bool UpdateVisualBinding()
		{
			if (BaseElement == null)
			{
				return false;
			}
			TElement currentResult = FindElement();
			if (currentResult == Result)
			{
				return Result != null;
			}
			TElement oldElement = Result;
			Result = currentResult;
			OnElementChanged(oldElement, Result);
			return Result != null;
		}

		public EventHandler<SiCObjectChangedEventArgs<TElement>> ElementChanged;

		protected virtual void OnElementChanged(TElement oldElement, TElement newElement)
		{
			if (ElementChanged != null)
			{
				ElementChanged(this, new SiCObjectChangedEventArgs<TElement>(oldElement, newElement));
			}
		}

		private void SiCRenderTarget_RenderTargetsChanged(object sender, EventArgs e)
		{
			UpdateVisualBinding();
		}

		/// <summary>
		/// Removing before adding keeps exactly one subscription when the element loads again or
		/// the setter has already subscribed.
		/// </summary>
		private void BaseElement_Loaded(object sender, RoutedEventArgs e)
		{
			SiCRenderTarget.RenderTargetsChanged -= SiCRenderTarget_RenderTargetsChanged;
			SiCRenderTarget.RenderTargetsChanged += SiCRenderTarget_RenderTargetsChanged;
			UpdateVisualBinding();
		}

		/// <summary>
		/// Unsubscribing stops the static event from holding a reference to this binding while the
		/// element is unloaded.
		/// </summary>
		private void BaseElement_Unloaded(object sender, RoutedEventArgs e)
		{
			SiCRenderTarget.RenderTargetsChanged -= SiCRenderTarget_RenderTargetsChanged;
		}

		protected virtual TElement FindElement()
		{
			if (BaseElement == null)
			{
				return null;
			}
			switch (BindingSource)
			{
				case EElementBindingSource.Default:
					{
						return ConvertToElement(SiCWpfTools.FindName(Name, BaseElement));
					}
				case EElementBindingSource.LogicalTree:
				case EElementBindingSource.VisualTree:
					{
						// The search starts at the root visual of the host containing BaseElement,
						// so it returns null until the element is connected to a presentation
						// source.
						var presentionSource = PresentationSource.FromDependencyObject(BaseElement);
						if (presentionSource == null)
						{
							return null;
						}
						Visual rootVisual = presentionSource.RootVisual;
						if (rootVisual == null)
						{
							return null;
						}
						switch (BindingSource)
						{
							case EElementBindingSource.LogicalTree:
								throw new NotImplementedException("EElementBindingSource.LogicalTree not implemented");
							case EElementBindingSource.VisualTree:
								return ConvertToElement(SiCVisualTreeTools.FindChild(rootVisual, Name));
						}
						break;
					}
				case EElementBindingSource.Template:
					{
						var currentElement = BaseElement as FrameworkElement;
						if (currentElement == null)
						{
							if (SiCLogger.IsDevelopmentLoggingEnabled)
							{
								SiCDebugHelper.ErrorWithSource(new SiCCallSiteInfo(), GetType().Name, "Target is not a FrameworkElement");
							}
							return null;
						}
						// Name is resolved inside the ControlTemplate of the control that
						// templated BaseElement. Failures are logged only when development logging
						// is enabled.
						var parentControl = currentElement.TemplatedParent as Control;
						if (parentControl == null)
						{
							if (SiCLogger.IsDevelopmentLoggingEnabled)
							{
								SiCDebugHelper.ErrorWithSource(new SiCCallSiteInfo(), GetType().Name, "Target.TemplatedParent is null or not a Control");
							}
							return null;
						}
						ControlTemplate template = parentControl.Template;
						if (template == null)
						{
							if (SiCLogger.IsDevelopmentLoggingEnabled)
							{
								SiCDebugHelper.ErrorWithSource(new SiCCallSiteInfo(), GetType().Name, "Target.TemplatedParent has not a Template");
							}
							return null;
						}
						return ConvertToElement(template.FindName(Name, parentControl as FrameworkElement) as DependencyObject);
					}
				case EElementBindingSource.RenderTarget:
					{
						// With no Name, the lookup falls back to the name "#0".
						string name = Name ?? "#0";
						return ConvertToElement(SiCRenderTarget.GetRenderTargetByName(name));
					}
			}
			return null;
		}

		/// <summary>
		/// An object that is not a TElement yields null just like a missing one, so a wrong type
		/// raises no cast exception.
		/// </summary>
		private TElement ConvertToElement(DependencyObject obj)
		{
			if (obj == null)
			{
				return null;
			}
			return obj as TElement;
		}
	}
}
