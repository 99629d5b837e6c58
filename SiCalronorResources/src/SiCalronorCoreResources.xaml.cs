using System.Windows;

namespace SiCalronorResources
{
    public partial class SiCalronorCoreResources : ResourceDictionary
    {
        public SiCalronorCoreResources()
            : base()
        {
            this.InitializeComponent();
        }
    }
}
