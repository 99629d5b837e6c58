using System;

namespace FenraNo.Markup
{
   /// <summary>
   /// Tells SiCPointTransformBinding which visual a source object of this class is measured against.
   /// </summary>
   [AttributeUsage(AttributeTargets.Class, Inherited = true)]
   public class SiCTranformBindingSourceVisualAttribute : Attribute
   {
      public SiCTranformBindingSourceVisualAttribute(SiETranformBindingSourceVisual tranformBindingSourceVisual)
      {
         TranformBindingSourceVisual = tranformBindingSourceVisual;
      }

      public SiETranformBindingSourceVisual TranformBindingSourceVisual { get; }
   }
}
