using VelleVan.Consts;

namespace SiCommonGUI.ViewModel.Data
{
    /// <summary>
    /// View model of a SiSBlockInfo.
    /// </summary>
    public class SiCBlockInfoViewModel : SiCGeneratedDataViewModelsListBase<SiSBlockInfo>
    {
        private int _id;
        private string _name;
        private string _blockCompanyName;
        private string _blockMaterialName;
        private int _attrs;
        private bool _showCheckbox;
        private bool _isChecked;
        private string _imageID;
        private bool _isRonde;
        private SiEBlockStatusIcon _statusIcon;
        private bool _isCompactViewItem;

        public int ID
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string BlockCompanyName
        {
            get { return _blockCompanyName; }
            set { SetProperty(ref _blockCompanyName, value); }
        }

        public string BlockMaterialName
        {
            get { return _blockMaterialName; }
            set { SetProperty(ref _blockMaterialName, value); }
        }

        public int Attrs
        {
            get { return _attrs; }
            set { SetProperty(ref _attrs, value); }
        }

        public bool ShowCheckbox
        {
            get { return _showCheckbox; }
            set { SetProperty(ref _showCheckbox, value); }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { SetProperty(ref _isChecked, value); }
        }

        public string ImageID
        {
            get { return _imageID; }
            set { SetProperty(ref _imageID, value); }
        }

        public bool IsRonde
        {
            get { return _isRonde; }
            set { SetProperty(ref _isRonde, value); }
        }

        public SiEBlockStatusIcon StatusIcon
        {
            get { return _statusIcon; }
            set { SetProperty(ref _statusIcon, value); }
        }

        public bool IsCompactViewItem
        {
            get { return _isCompactViewItem; }
            set { SetProperty(ref _isCompactViewItem, value); }
        }

        public override void Update(SiSBlockInfo info, bool shouldNotifyOnPropertyChanged)
        {
            base.Update(info, shouldNotifyOnPropertyChanged);
            SetProperty(ref _id, info.nID, shouldNotifyOnPropertyChanged, nameof(ID));
            TakeString(ref _name, info.sName, shouldNotifyOnPropertyChanged, nameof(Name));
            TakeString(ref _blockCompanyName, info.sBlockCompanyName, shouldNotifyOnPropertyChanged, nameof(BlockCompanyName));
            TakeString(ref _blockMaterialName, info.sBlockMaterialName, shouldNotifyOnPropertyChanged, nameof(BlockMaterialName));
            SetProperty(ref _attrs, info.nAttrs, shouldNotifyOnPropertyChanged, nameof(Attrs));
            TakeFlag(ref _showCheckbox, info.m_tsShowCheckbox, shouldNotifyOnPropertyChanged, nameof(ShowCheckbox));
            TakeFlag(ref _isChecked, info.m_tsIsChecked, shouldNotifyOnPropertyChanged, nameof(IsChecked));
            TakeString(ref _imageID, info.sImageID, shouldNotifyOnPropertyChanged, nameof(ImageID));
            TakeFlag(ref _isRonde, info.m_isRonde, shouldNotifyOnPropertyChanged, nameof(IsRonde));
            if (info.eStatusIcon != SiEBlockStatusIcon.SiCOMMON_EBST_UNKNOWN)
            {
                SetProperty(ref _statusIcon, info.eStatusIcon, shouldNotifyOnPropertyChanged, nameof(StatusIcon));
            }
            TakeFlag(ref _isCompactViewItem, info.m_isCompactViewItem, shouldNotifyOnPropertyChanged, nameof(IsCompactViewItem));
        }
    }
}
