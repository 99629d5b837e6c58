using System.ComponentModel;

namespace FenraNo.Position
{
   /// <summary>
   /// Interface description of a position key.
   /// </summary>
   [TypeConverter(typeof(SiCPositionKeyConverter))]
   public interface SiIPositionKey
   {
      /// <summary>
      /// Checks the given pattern for a match/unmatch to this instance.
      /// </summary>
      /// <param name="patternKey">The object to check for match/unmatch.</param>
      /// <param name="compareExact">Should the position keys compared exactly (true) or let the "Any" value of the best match count as matched (false).</param>
      /// <returns>true = is a match, false = is not a match</returns>
      bool IsMatchTo(object patternKey, bool compareExact);
   }
}
