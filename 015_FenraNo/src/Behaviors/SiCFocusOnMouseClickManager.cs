/*
 * Focuses a chosen element when the user presses a mouse button on an element. Two public attached
 * properties, FocusedElement and Focusable, feed UpdateHandler, which decides whether the element
 * should own a private manager instance. Storing or clearing that instance fires a change callback
 * that subscribes or unsubscribes the instance's PreviewMouseDown handler. On a press,
 * FindFocusableElement resolves a target starting from the clicked element and descends
 * recursively through nested marked elements, and the handler then calls Focus on the result.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace FenraNo.Behaviors
{
    /// <summary>
    /// Instances hold no fields; one is created per element only so that the same object that added
    /// the PreviewMouseDown handler can later remove it.
    /// </summary>
    public class SiCFocusOnMouseClickManager
    {
        /// <summary>
        /// Setting this enables the click handler unless Focusable is explicitly false; during a
        /// click the value is used only when SiCVisualTreeTools.IsChildOf accepts it against the
        /// clicked element.
        /// </summary>
        public static readonly DependencyProperty FocusedElementProperty =
            DependencyProperty.RegisterAttached("FocusedElement", typeof(IInputElement), typeof(SiCFocusOnMouseClickManager),
            new FrameworkPropertyMetadata(null, FocusedElementPropertyChanged));


        [Description("Element auf das der Focus bei MouseDown gesetzt wird")]
        public static IInputElement GetFocusedElement(DependencyObject obj)
        {
            return (IInputElement)obj.GetValue(FocusedElementProperty);
        }

        public static void SetFocusedElement(DependencyObject obj, IInputElement value)
        {
            obj.SetValue(FocusedElementProperty, value);
        }

        private static void FocusedElementPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Handler hinzufügen / entfernen.   
            UpdateHandler(sender, GetFocusable(sender), args.NewValue);
        }

        /// <summary>
        /// Tri-state: true turns the handler on, false keeps it off even when FocusedElement is
        /// set, and null leaves the decision to FocusedElement. During the search, true marks a
        /// descendant as a deeper target and false stops a nested FocusedElement from taking over.
        /// </summary>
        public static readonly DependencyProperty FocusableProperty =
            DependencyProperty.RegisterAttached("Focusable", typeof(bool?), typeof(SiCFocusOnMouseClickManager),
            new FrameworkPropertyMetadata(null, FocusablePropertyChanged));

        /// <summary>
        /// A non-null value means the element's PreviewMouseDown handler is subscribed; its change
        /// callback performs the subscribe and unsubscribe.
        /// </summary>
        private static readonly DependencyProperty FocusOnMouseClickManagerProperty =
            DependencyProperty.RegisterAttached("FocusOnMouseClickManager", typeof(SiCFocusOnMouseClickManager), typeof(SiCFocusOnMouseClickManager),
            new FrameworkPropertyMetadata(null, FocusOnMouseClickManagerPropertyChanged));

        [Description("Bestimmt ob Focus bei MouseDown hier gesetzt wird")]
        public static bool? GetFocusable(DependencyObject obj)
        {
            return (bool?)obj.GetValue(FocusableProperty);
        }

        public static void SetFocusable(DependencyObject obj, bool? value)
        {
            obj.SetValue(FocusableProperty, value);
        }

        private static void FocusablePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Handler hinzufügen / entfernen.    
            UpdateHandler(sender, (bool?)args.NewValue, GetFocusedElement(sender));

        }


        private static SiCFocusOnMouseClickManager GetFocusOnMouseClickManager(DependencyObject obj)
        {
            return (SiCFocusOnMouseClickManager)obj.GetValue(FocusOnMouseClickManagerProperty);
        }
        private static void SetFocusOnMouseClickManager(DependencyObject obj, SiCFocusOnMouseClickManager value)
        {
            obj.SetValue(FocusOnMouseClickManagerProperty, value);
        }

        private static void FocusOnMouseClickManagerPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (args.OldValue == args.NewValue)
            {
                return;
            }

            DependencyObject attachObject = sender;
            if (attachObject == null)
            {
                throw new InvalidCastException("Type of sender must be a DependencyObject");
            }

            // The old instance is detached before the new one is attached, so an element never
            // holds two subscriptions from this class.
            if (args.OldValue != null)
            {
                ((SiCFocusOnMouseClickManager)args.OldValue).Detach(attachObject);
            }

            if (args.NewValue != null)
            {
                ((SiCFocusOnMouseClickManager)args.NewValue).Attach(attachObject);
            }
        }


        /// <summary>
        /// PreviewMouseDown is declared separately on UIElement, UIElement3D and ContentElement, so
        /// each type is checked; any other DependencyObject gets no handler.
        /// </summary>
        private void Attach(DependencyObject attachObject)
        {
            if (attachObject is UIElement)
            {
                ((UIElement)attachObject).PreviewMouseDown += element_PreviewMouseDown;
                return;
            }
            if (attachObject is UIElement3D)
            {
                ((UIElement3D)attachObject).PreviewMouseDown += element_PreviewMouseDown;
                return;
            }
            if (attachObject is ContentElement)
            {
                ((ContentElement)attachObject).PreviewMouseDown += element_PreviewMouseDown;
                return;
            }
        }

        /// <summary>
        /// This must run on the instance that attached, because the handler is an instance method
        /// and removal only matches that same delegate target.
        /// </summary>
        private void Detach(DependencyObject attachObject)
        {
            if (attachObject is UIElement)
            {
                ((UIElement)attachObject).PreviewMouseDown -= element_PreviewMouseDown;
                return;
            }
            if (attachObject is UIElement3D)
            {
                ((UIElement3D)attachObject).PreviewMouseDown -= element_PreviewMouseDown;
                return;
            }
            if (attachObject is ContentElement)
            {
                ((ContentElement)attachObject).PreviewMouseDown -= element_PreviewMouseDown;
                return;
            }
        }


        /// <summary>
        /// Both public change callbacks end here, each passing its new value and reading the other
        /// property's current value.
        /// </summary>
        private static void UpdateHandler(DependencyObject sender, bool? focusable, object focusedElement)
        {
            // Example: with Focusable = null and FocusedElement set, the result is true; with
            // Focusable = false it is false whatever FocusedElement holds; with Focusable = true
            // and no FocusedElement it is still true.
            bool newValue = focusable == true || (!focusable.HasValue && focusedElement != null); 
            bool oldValue = GetFocusOnMouseClickManager(sender) != null;
            
            // Setzen oder entfernen?
            if (newValue != oldValue)
            {
                if (newValue)
                {
                    // Each element gets its own new instance, and the FocusOnMouseClickManager
                    // change callback attaches it.
                    SetFocusOnMouseClickManager(sender, new SiCFocusOnMouseClickManager());
                    return;
                }
                // Clearing to null makes the change callback detach the previous instance.
                SetFocusOnMouseClickManager(sender, null);
            }
        }

        /// <summary>
        /// PreviewMouseDown tunnels from the root toward the source, so on nested elements that
        /// both use this class, the inner handler runs later and its Focus call takes effect last;
        /// e.Handled is not set, so outer handlers do not stop it.
        /// </summary>
        private void element_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject element = sender as DependencyObject;
            if (element != null)
            {
                var focusableElement = FindFocusableElement(element);
                if (focusableElement != null)
                {
                    focusableElement.Focus();
                }
            }
        }

        private IInputElement FindFocusableElement(DependencyObject element)
        {    
            // This is the first candidate; it is replaced by the clicked element unless it is a
            // DependencyObject that passes the IsChildOf check.
            IInputElement inputElementToFocus = GetFocusedElement(element);
            // Den FocusedElement nur verwenden, wenn er ein Child des Elements auf das geklickt wird ist. Ansonsten ist er nicht relevant.
            // Anmerkung: würde man ihn verwenden auch wenn er kein Child ist, könnte man das FocusedElementProperty auch auf Root-Window ziehen (sofern in app.xml dieser Manager enabled ist)
            if (!(inputElementToFocus is DependencyObject && SiCVisualTreeTools.IsChildOf(element, (DependencyObject)inputElementToFocus)))
            {
                // Fallback: the clicked element itself becomes the starting point.
                inputElementToFocus = element as IInputElement;
            }

            if (inputElementToFocus != null)
            {
                DependencyObject dependencyElementToFocus = inputElementToFocus as DependencyObject;
                // The first descendant that qualifies ends the loop with a recursive call started
                // from that descendant, so deeper markings win over outer ones. A descendant with
                // FocusedElement set qualifies unless its Focusable is false and it passes
                // IsChildOf against the current target. A descendant that is an input element with
                // Focusable = true also qualifies.
                if (dependencyElementToFocus != null)
                {
                    // Wir suchen im Child nach Elementen, die FocusedElement (von außen definiert) oder Focusable (z.B. interne verwendung) gesetzt haben.
                    // Das Paar null/true ist besonders wichtig. Beide können im gleichen Element definiert sein.
                    // Bsp: ein LabeledControl wird durchklickt, soll aber den Focus an das Kind-Control geben.
                    foreach (DependencyObject innerDependencyObject in SiCVisualTreeTools.GetChildrenRecursive(dependencyElementToFocus))
                    {
                        // FocusedElementProperty haben wir gefunden?
                        if (GetFocusedElement(innerDependencyObject) != null)
                        {
                            // Immer das innere gewinnt gegen das ausere.
                            // null oder true sind Werte des obersten Elements, das durch WPF Runtime initial gesetzt wurde..
                            if (GetFocusable(innerDependencyObject) != false && SiCVisualTreeTools.IsChildOf(dependencyElementToFocus, innerDependencyObject))
                            {
                                // Das innere Element liegt über dem verlinkten Element, also können ihm haben Focus
                                return FindFocusableElement(innerDependencyObject);
                            }
                        }

                        if (innerDependencyObject is IInputElement)
                        {
                            if (GetFocusable(innerDependencyObject) == true)
                            {
                                return FindFocusableElement(innerDependencyObject);
                            }
                        }
                    }
                }
            }

            // When no descendant qualifies, the result is the FocusedElement or the clicked
            // element chosen above. The caller focuses this result only when it is not null.
            return inputElementToFocus;
        }

    }
}
