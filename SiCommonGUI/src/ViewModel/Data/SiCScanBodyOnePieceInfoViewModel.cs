using VelleVan.Consts;

namespace SiCommonGUI.ViewModel.Data
{
    /// <summary>
    /// View model of a SiSScanBodyOnePieceInfo.
    /// </summary>
    public class SiCScanBodyOnePieceInfoViewModel : SiCGeneratedDataViewModelsListBase<SiSScanBodyOnePieceInfo>
    {
    }
}
