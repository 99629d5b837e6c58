using System;

using VelleVan.Consts;

namespace SiCommonGUI.ViewModel
{
    /// <summary>
    /// View model of an info record: enabled, selected, visible and highlighted state.
    /// </summary>
    public class SiCModelBasedViewModel<T> : SiCViewModelBase, SiIModelBasedViewModel
        where T : SiSItemInfoBase
    {
        private bool _isEnabled = true;
        private bool _isSelected;
        private bool _isVisible = true;
        private bool _highlight;

        public Type WrappedItemInfoType => typeof(T);

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }

        public bool Highlight
        {
            get { return _highlight; }
            set { SetProperty(ref _highlight, value); }
        }

        /// <summary>
        /// Takes the values the record carries; with fulfilCommands false no PropertyChanged is raised.
        /// </summary>
        public virtual void Update(T info, bool fulfilCommands)
        {
            TakeFlag(ref _isEnabled, info.isEnabled, fulfilCommands, nameof(IsEnabled));
            TakeFlag(ref _isSelected, info.isSelected, fulfilCommands, nameof(IsSelected));
            TakeFlag(ref _isVisible, info.isVisible, fulfilCommands, nameof(IsVisible));
            TakeFlag(ref _highlight, info.m_bHighlight, fulfilCommands, nameof(Highlight));
        }
    }
}
