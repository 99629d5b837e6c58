using VelleVan.Consts;

namespace SiCommonGUI.ViewModel.Data
{
    /// <summary>
    /// View model of a SiSAcqAddAreaInfo.
    /// </summary>
    public class SiCAcqAddAreaInfoViewModel : SiCGeneratedDataViewModelsListBase<SiSAcqAddAreaInfo>
    {
        private ECAIAreaType _areaType;
        private bool _hasContent;

        public ECAIAreaType AreaType
        {
            get { return _areaType; }
            set { SetProperty(ref _areaType, value); }
        }

        public bool HasContent
        {
            get { return _hasContent; }
            set { SetProperty(ref _hasContent, value); }
        }

        public override void Update(SiSAcqAddAreaInfo info, bool fulfilCommands)
        {
            base.Update(info, fulfilCommands);
            SetProperty(ref _areaType, info.m_eAreaType, fulfilCommands, nameof(AreaType));
            TakeFlag(ref _hasContent, info.m_hasContent, fulfilCommands, nameof(HasContent));
        }
    }
}
