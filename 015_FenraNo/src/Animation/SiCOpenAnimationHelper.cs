/*
 * Combines several open/close animations into one. Each animation assigned to a dependency
 * property is stored under that property, and a ShouldOpen request is pushed down to all of them.
 * IsOpen turns true only once every stored animation reports open. OnPropertyChanged must be
 * forwarded from the owner's property-changed callbacks, or the set of children goes stale. With
 * no children, ShouldOpen is copied straight to IsOpen.
 */
using System.Windows;
using System.Collections.Specialized;

namespace FenraNo.Animation
{
    /// <summary>
    /// Implement a internal SiIOpenAnimation for reserving the state.
    /// </summary>
    public class SiCOpenAnimationHelper : SiIOpenAnimation
    {
        /// <summary>
        /// Maps each DependencyProperty to the animation currently assigned to it. It stays null
        /// until the first non-null animation arrives, so assigning null never allocates it.
        /// </summary>
        private ListDictionary _animatableDic;
        /// <summary>
        /// Called when SiIOpenAnimation or SiIOpenAnimationSource is assigned to dependency property.<para/>
        /// </summary>
        /// <param name="args">Parameter of propery change event.</param>
        /// <remarks>
        /// When "this" is changed to "Animatable", return here. <para/>
        /// </remarks>
        public void OnPropertyChanged(DependencyPropertyChangedEventArgs args)
        {
            // A source object is unwrapped through GetAnimatableOpen; any other value, including
            // null, counts as no animation.
            SiIOpenAnimation newAnimatable = args.NewValue as SiIOpenAnimation;
            if (newAnimatable == null && args.NewValue is SiIOpenAnimationSource)
            {
                newAnimatable = ((SiIOpenAnimationSource)args.NewValue).GetAnimatableOpen();
            }

            if (_animatableDic == null)
            {
                if (newAnimatable == null)
                {
                    return;
                }

                _animatableDic = new ListDictionary();
            }

            // ListDictionary returns null for a missing key, so a property seen for the first time
            // gives a null old value.
            SiIOpenAnimation oldAnimatable = _animatableDic[args.Property] as SiIOpenAnimation;
            // Reassigning the same instance returns early, which keeps the handler from being
            // attached twice.
            if (oldAnimatable == newAnimatable)
            {
                return;
            }

            if (oldAnimatable != null)
            {
                // The old animation is unhooked before it is replaced or removed, so it no longer
                // drives IsOpen.
                oldAnimatable.IsOpenChanged -= OnAnyIsOpenChanged;
                if (newAnimatable == null)
                {
                    // Dropping the entry keeps a cleared property out of the all-open check.
                    _animatableDic.Remove(args.Property);
                }
            }

            if (newAnimatable != null)
            {
                newAnimatable.IsOpenChanged += OnAnyIsOpenChanged;
                _animatableDic[args.Property] = newAnimatable;
                newAnimatable.ShouldOpen = _shouldOpen;
                OnAnyIsOpenChanged(newAnimatable, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when IsOpen of any SiIOpenAnimation Of this class is changed.<para/>
        /// </summary>
        /// <param name="sender">
        /// sender should be SiIOpenAnimation. <para/>
        /// </param>
        /// <param name="e">
        /// Unused. <para/>
        /// </param>
        /// <remarks>
        /// This class enable to take all of SiIOpenAnimation together. <para/>
        /// </remarks>
        private void OnAnyIsOpenChanged(object sender, System.EventArgs e)
        {
            // Logical AND over all children. With two animations where one is open and one closed,
            // IsOpen becomes false; it turns true only after the last one reports open.
            foreach (SiIOpenAnimation animatable in _animatableDic.Values)
            {
                if (!animatable.IsOpen)
                {
                    IsOpen = false;
                    return;
                }
            }

            IsOpen = true;
        }

        #region " implements of SiIOpenAnimation "

        public event System.EventHandler IsOpenChanged;
        /// <summary>
        /// Current animation state toggled between open and close.<para/>
        /// </summary>
        /// <remarks>
        /// This value will be changed after the animation is completed. <para/>
        /// </remarks>
        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }
            private set
            {
                // IsOpenChanged is raised only on a real change, so repeated reports from children
                // do not cascade to listeners.
                if (_isOpen == value)
                {
                    return;
                }
                _isOpen = value;
                if (IsOpenChanged != null)
                {
                    IsOpenChanged(this, System.EventArgs.Empty);
                }
            }
        }
        private bool _isOpen;

        /// <summary>
        /// Set open state by a caller.<para/>
        /// </summary>
        /// <remarks>
        /// This vavue will be affected in down aspect. <para/>
        /// User --> ShouldOpen --> Animation --> IsOpen --> User.<para/>
        /// </remarks>
        public bool ShouldOpen
        {
            get
            {
                return _shouldOpen;
            }
            set
            {
                if (_shouldOpen == value)
                {
                    return;
                }
                // Stored before UpdateChildren runs, so the no-children branch copies the new
                // value.
                _shouldOpen = value;

                UpdateChildren();
            }
        }
        private bool _shouldOpen;

        private void UpdateChildren()
        {
            // With nothing to animate, the state is reached at once; otherwise IsOpen waits for
            // the children's IsOpenChanged events.
            if (_animatableDic == null || _animatableDic.Count == 0)
            {
                IsOpen = _shouldOpen;
                return;
            }

            foreach (SiIOpenAnimation animatable in _animatableDic.Values)
            {
                animatable.ShouldOpen = _shouldOpen;
            }
        }
        #endregion
    }
}
