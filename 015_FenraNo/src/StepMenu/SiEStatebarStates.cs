namespace FenraNo.StepMenu
{
	/// <summary>
	/// Definion of states of the statebar.
	/// </summary>
	public enum SiEStatebarStates
	{
		/// <summary>
		/// Hidden.
		/// </summary>
		Hidden,

		/// <summary>
		/// The element is normal.
		/// </summary>
		Neutral,

		/// <summary>
		/// The element is in todo mode.
		/// </summary>
		Todo,

      /// <summary>
      /// The element is in todo mode with short cancel button.
      /// </summary>
      TodoCB,

		/// <summary>
		/// The element is in done mode.
		/// </summary>
		Done,

		/// <summary>
		/// The element is in progress.
		/// </summary>
		InProgress,
      
      /// <summary>
      /// The statebar for an optional step item.
      /// </summary>
      Optional
	}
}
