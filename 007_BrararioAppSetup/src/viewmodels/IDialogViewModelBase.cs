namespace Brarario.AppSetup.viewmodels
{
    /// <summary>
    /// A wizard page shown by AppBAViewModel.CurrentDialogViewModel.
    /// </summary>
    public interface IDialogViewModelBase
    {
        string DialogName { get; }
    }
}
