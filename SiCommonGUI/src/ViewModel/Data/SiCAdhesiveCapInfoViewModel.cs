using VelleVan.Consts;

namespace SiCommonGUI.ViewModel.Data
{
    /// <summary>
    /// View model of a SiSAdhesiveCapInfo.
    /// </summary>
    public class SiCAdhesiveCapInfoViewModel : SiCGeneratedDataViewModelsListBase<SiSAdhesiveCapInfo>
    {
        private string _adhesiveCapName;
        private uint _adhesiveCapID;

        public string AdhesiveCapName
        {
            get { return _adhesiveCapName; }
            set { SetProperty(ref _adhesiveCapName, value); }
        }

        public uint AdhesiveCapID
        {
            get { return _adhesiveCapID; }
            set { SetProperty(ref _adhesiveCapID, value); }
        }

        public override void Update(SiSAdhesiveCapInfo info, bool shouldNotifyOnPropertyChanged)
        {
            base.Update(info, shouldNotifyOnPropertyChanged);
            TakeString(ref _adhesiveCapName, info.m_sAdhesiveCapName, shouldNotifyOnPropertyChanged, nameof(AdhesiveCapName));
            SetProperty(ref _adhesiveCapID, info.m_uiAdhesiveCapID, shouldNotifyOnPropertyChanged, nameof(AdhesiveCapID));
        }
    }
}
