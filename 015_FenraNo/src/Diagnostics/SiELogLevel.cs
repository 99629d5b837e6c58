/*
 * Levels run from Off (0) up to Fatal (6), so they compare by numeric value.
 */
namespace FenraNo.Diagnostics
{
   public enum SiELogLevel
   {
      Off = 0,
      Trace = 1,
      Debug = 2,
      Info = 3,
      Warning = 4,
      Error = 5,
      Fatal = 6,
   }
}
