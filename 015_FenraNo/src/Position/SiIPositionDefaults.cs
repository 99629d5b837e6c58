using System.ComponentModel;

namespace FenraNo.Position
{
   /// <summary>
   /// Interface description of position defaults.
   /// </summary>
   [TypeConverter(typeof(SiCPositionDefaultsConverter))]
   public interface SiIPositionDefaults
   {
      /// <summary>
      /// Returns the default position value for the given position type.
      /// </summary>
      /// <param name="type">The position type.</param>
      /// <param name="positionUnit">The unit of the returned value.</param>
      /// <returns>The default position value.</returns>
      double GetPositionDefault(SiEPositionTypes type, ref SiEPositionUnit positionUnit);
   }
}
