using VelleVan.Consts;

namespace SiCommonGUI.ViewModel.Data
{
    /// <summary>
    /// View model of a SiSConfigParametersInfo.
    /// </summary>
    public class SiCConfigParametersInfoViewModel : SiCGeneratedDataViewModelsListBase<SiSConfigParametersInfo>
    {
    }
}
