namespace FenraNo.CustomControls.ToothSelector.Model
{
   /// <summary>
   /// Defines the display mode of the toothSelector.
   /// </summary>
   public enum SiEToothSelectorDisplayMode
   {
      CERECMode = 0,
      inLabMode = 1    
   }
}
