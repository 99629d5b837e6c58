namespace FenraNo.StepMenu
{
   /// <summary>
   /// Definition of position offset types.
   /// </summary>
   public enum SiEPositionOffsetType
   {
      /// <summary>
      /// Default offset.
      /// </summary>
      Default,

      /// <summary>
      /// Offset for acquire field.
      /// </summary>
      AcquireField
   }
}
