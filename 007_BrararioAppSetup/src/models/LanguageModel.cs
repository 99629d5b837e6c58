using GalaSoft.MvvmLight;

namespace Brarario.AppSetup.models
{
    /// <summary>
    /// One setup language offered on the language page.
    /// </summary>
    public class LanguageModel : ObservableObject
    {
        private bool isSelected;

        public string Name { get; private set; }

        public string DisplayName { get; private set; }

        public string NativeName { get; private set; }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        public LanguageModel(string name, string displayName, string nativeName)
        {
            Name = name;
            DisplayName = displayName;
            NativeName = nativeName;
        }
    }
}
