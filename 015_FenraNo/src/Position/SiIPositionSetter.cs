using System.Windows;
using System.Windows.Media;

using static FenraNo.Helpers.SiCWin32Helper.Types;

namespace FenraNo.Position
{
   /// <summary>
   /// Interface description of a position setter.
   /// </summary>
   public interface SiIPositionSetter
   {
      /// <summary>
      /// Sets the given point to the object with the help of the transformation property of the object.
      /// </summary>
      /// <param name="point">The point value to set.</param>
      /// <param name="xPositionUnit">The unit of x parameter.</param>
      /// <param name="yPositionUnit">The unit of y parameter.</param>
      /// <param name="bounds">Sets the initial size/bounds of the parent before position change.</param>
      /// <param name="transform">The parents transform definition.</param>
      void SetPosition(Point point, SiEPositionUnit xPositionUnit, SiEPositionUnit yPositionUnit, Rect bounds, GeneralTransform transform);
   }

   public enum AvoidanceDirection
   {
      None,
      Left,
      Top,
      Right,
      Bottom
   }

   public enum AvoidanceStrategy
   {
      None,
      Resize,
      Shrink
   }
}
