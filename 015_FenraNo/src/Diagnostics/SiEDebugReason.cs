namespace FenraNo.Diagnostics
{
   /// <summary>
   /// Defines the reason category for debugging informations.
   /// </summary>
   public enum SiEDebugReason
   {
      Ignore = -1,
      None = 0,
      Trace = 1,
      Debug = 2,
      Info = 3,
      Warning = 4,
      Error = 5,
      Fatal = 6,
   }
}
