using VelleVan.Consts;

namespace SiCommonGUI.ViewModel.Data
{
    /// <summary>
    /// View model of a SiSAcqAreaInfo.
    /// </summary>
    public class SiCAcqAreaInfoViewModel : SiCGeneratedDataViewModelsListBase<SiSAcqAreaInfo>
    {
        private ECAIAreaType _areaType;
        private ECAIAreaType _destinationAreaType;
        private SiEAreaSelectionType _selectionType;
        private bool _hasUnmergedClusters;
        private bool _isDragableCopyMove;
        private bool _isDragableDelete;
        private bool _isImmutable;
        private bool _isLocked;
        private bool _isObligatory;
        private bool _isThumbnailBarActive;
        private SiSThumbnailInfo _thumbnail;

        public ECAIAreaType AreaType
        {
            get { return _areaType; }
            set { SetProperty(ref _areaType, value); }
        }

        public ECAIAreaType DestinationAreaType
        {
            get { return _destinationAreaType; }
            set { SetProperty(ref _destinationAreaType, value); }
        }

        public SiEAreaSelectionType SelectionType
        {
            get { return _selectionType; }
            set { SetProperty(ref _selectionType, value); }
        }

        public bool HasUnmergedClusters
        {
            get { return _hasUnmergedClusters; }
            set { SetProperty(ref _hasUnmergedClusters, value); }
        }

        public bool IsDragableCopyMove
        {
            get { return _isDragableCopyMove; }
            set { SetProperty(ref _isDragableCopyMove, value); }
        }

        public bool IsDragableDelete
        {
            get { return _isDragableDelete; }
            set { SetProperty(ref _isDragableDelete, value); }
        }

        public bool IsImmutable
        {
            get { return _isImmutable; }
            set { SetProperty(ref _isImmutable, value); }
        }

        public bool IsLocked
        {
            get { return _isLocked; }
            set { SetProperty(ref _isLocked, value); }
        }

        public bool IsObligatory
        {
            get { return _isObligatory; }
            set { SetProperty(ref _isObligatory, value); }
        }

        public bool IsThumbnailBarActive
        {
            get { return _isThumbnailBarActive; }
            set { SetProperty(ref _isThumbnailBarActive, value); }
        }

        public SiSThumbnailInfo Thumbnail
        {
            get { return _thumbnail; }
            set { SetProperty(ref _thumbnail, value); }
        }

        public override void Update(SiSAcqAreaInfo info, bool fulfilCommands)
        {
            base.Update(info, fulfilCommands);
            SetProperty(ref _areaType, info.m_eAreaType, fulfilCommands, nameof(AreaType));
            SetProperty(ref _destinationAreaType, info.m_eDestinationAreaType, fulfilCommands, nameof(DestinationAreaType));
            SetProperty(ref _selectionType, info.m_eSelectionType, fulfilCommands, nameof(SelectionType));
            TakeFlag(ref _hasUnmergedClusters, info.m_hasUnmergedClusters, fulfilCommands, nameof(HasUnmergedClusters));
            TakeFlag(ref _isDragableCopyMove, info.m_isDragableCopyMove, fulfilCommands, nameof(IsDragableCopyMove));
            TakeFlag(ref _isDragableDelete, info.m_isDragableDelete, fulfilCommands, nameof(IsDragableDelete));
            TakeFlag(ref _isImmutable, info.m_isImmutable, fulfilCommands, nameof(IsImmutable));
            TakeFlag(ref _isLocked, info.m_isLocked, fulfilCommands, nameof(IsLocked));
            TakeFlag(ref _isObligatory, info.m_isObligatory, fulfilCommands, nameof(IsObligatory));
            TakeFlag(ref _isThumbnailBarActive, info.m_isThumbnailBarActive, fulfilCommands, nameof(IsThumbnailBarActive));
            if (info.m_thumbnail != null)
            {
                SetProperty(ref _thumbnail, info.m_thumbnail, fulfilCommands, nameof(Thumbnail));
            }
        }
    }
}
