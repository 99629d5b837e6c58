namespace FenraNo.Diagnostics
{
	/// <summary>
	/// Description of ProductStateProviderBase.
	/// </summary>
   public interface SiIProductStateInformationProvider
	{
		string ActiveSubSystem { get; }
		string GetStringSubsystem(int x);
   }
}
