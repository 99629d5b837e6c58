using System.Windows;

namespace SiCalronorSysResources
{
    public partial class SiCalronorSysCoreResources : ResourceDictionary
    {
        public SiCalronorSysCoreResources()
            : base()
        {
            this.InitializeComponent();
        }
    }
}
