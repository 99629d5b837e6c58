namespace FenraNo.ThreadingUI
{
   public enum SiEMmcssPriority
   {
      /// <summary>
      /// Low priority.
      /// </summary>
      Low = -1,

      /// <summary>
      /// Normal priority.
      /// </summary>
      Normal = 0,

      /// <summary>
      /// High priority.
      /// </summary>
      High = 1,

      /// <summary>
      /// Critical priority.
      /// </summary>
      Critical = 2
   }
}
