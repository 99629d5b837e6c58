using System.Collections.ObjectModel;

using VelleVan.Consts;

namespace SiCommonGUI.ViewModel.Data
{
    /// <summary>
    /// View model of a SiSBagelItemInfo.
    /// </summary>
    public class SiCBagelItemInfoViewModel : SiCGeneratedDataViewModelsListBase<SiSBagelItemInfo>
    {
        private SiEAddonIconType _addonIcon;
        private SiEBagelItemType _bagelItemType;
        private SiEDisabledToolTip _disabledToolTip;
        private SiEToolTip _toolTip;
        private bool _isCompactViewItem;
        private SiSRangeInfo _rangeInfo = new SiSRangeInfo();

        /// <summary>
        /// Untergeordnete Elemente; null = keine
        /// </summary>
        public ObservableCollection<SiCBagelItemInfoViewModel> BagelItemList { get; set; }

        public SiEAddonIconType AddonIcon
        {
            get { return _addonIcon; }
            set { SetProperty(ref _addonIcon, value); }
        }

        public SiEBagelItemType BagelItemType
        {
            get { return _bagelItemType; }
            set { SetProperty(ref _bagelItemType, value); }
        }

        public SiEDisabledToolTip DisabledToolTip
        {
            get { return _disabledToolTip; }
            set { SetProperty(ref _disabledToolTip, value); }
        }

        public SiEToolTip ToolTip
        {
            get { return _toolTip; }
            set { SetProperty(ref _toolTip, value); }
        }

        public bool IsCompactViewItem
        {
            get { return _isCompactViewItem; }
            set { SetProperty(ref _isCompactViewItem, value); }
        }

        public SiSRangeInfo RangeInfo
        {
            get { return _rangeInfo; }
            set { SetProperty(ref _rangeInfo, value); }
        }

        public override void Update(SiSBagelItemInfo info, bool shouldNotifyOnPropertyChanged)
        {
            base.Update(info, shouldNotifyOnPropertyChanged);
            if (info.m_eAddonIcon != SiEAddonIconType.SiCOMMON_EAIT_NONE)
            {
                SetProperty(ref _addonIcon, info.m_eAddonIcon, shouldNotifyOnPropertyChanged, nameof(AddonIcon));
            }
            SetProperty(ref _bagelItemType, info.m_eBagelItemType, shouldNotifyOnPropertyChanged, nameof(BagelItemType));
            if (info.m_eDisabledToolTip != SiEDisabledToolTip.SiCOMMON_EDTT_NONE)
            {
                SetProperty(ref _disabledToolTip, info.m_eDisabledToolTip, shouldNotifyOnPropertyChanged, nameof(DisabledToolTip));
            }
            if (info.m_eToolTip != SiEToolTip.SiCOMMON_ETT_NONE)
            {
                SetProperty(ref _toolTip, info.m_eToolTip, shouldNotifyOnPropertyChanged, nameof(ToolTip));
            }
            TakeFlag(ref _isCompactViewItem, info.m_isCompactViewItem, shouldNotifyOnPropertyChanged, nameof(IsCompactViewItem));
            // Only a range marked as changed and holding a number carries a new value.
            if (info.m_rangeInfo != null && info.m_rangeInfo.eMsgAction == SiEMessageAction.SiCOMMON_EMA_CHANGED
                && !double.IsNaN(info.m_rangeInfo.m_dValue) && _rangeInfo.m_dValue != info.m_rangeInfo.m_dValue)
            {
                _rangeInfo.m_dValue = info.m_rangeInfo.m_dValue;
                if (shouldNotifyOnPropertyChanged)
                {
                    OnPropertyChanged(nameof(RangeInfo));
                }
            }
        }
    }
}
