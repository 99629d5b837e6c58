using System;

namespace VelleVan.Consts
{
    /// <summary>
    /// Marks an info record as the model of a data view model in SiCommonGUI.ViewModel.Data
    /// (SiS...Info -> SiC...InfoViewModel).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class SiCGenerateViewModelAttribute : Attribute
    {
    }
}
