using VelleVan.Consts;

namespace SiCommonGUI.ViewModel.Data
{
    /// <summary>
    /// View model of a list item record: group and sort order.
    /// </summary>
    public class SiCGeneratedDataViewModelsListBase<T> : SiCModelBasedViewModel<T>
        where T : SiSListItemInfoBase
    {
        private string _groupDescription;
        private string _groupID;
        private SiEGroupMode _groupMode;
        private uint _sortIndex;

        public string GroupDescription
        {
            get { return _groupDescription; }
            set { SetProperty(ref _groupDescription, value); }
        }

        public string GroupID
        {
            get { return _groupID; }
            set { SetProperty(ref _groupID, value); }
        }

        public SiEGroupMode GroupMode
        {
            get { return _groupMode; }
            set { SetProperty(ref _groupMode, value); }
        }

        public uint SortIndex
        {
            get { return _sortIndex; }
            set { SetProperty(ref _sortIndex, value); }
        }

        public override void Update(T info, bool fulfilCommands)
        {
            base.Update(info, fulfilCommands);
            TakeString(ref _groupDescription, info.m_sGroupDescription, fulfilCommands, nameof(GroupDescription));
            TakeString(ref _groupID, info.m_sGroupID, fulfilCommands, nameof(GroupID));
            if (info.m_eGroupMode != SiEGroupMode.IGNORE)
            {
                SetProperty(ref _groupMode, info.m_eGroupMode, fulfilCommands, nameof(GroupMode));
            }
            if (info.m_uiSortIndex != SiSListItemInfoBase.GetSortIndexIgnore())
            {
                SetProperty(ref _sortIndex, info.m_uiSortIndex, fulfilCommands, nameof(SortIndex));
            }
        }
    }
}
