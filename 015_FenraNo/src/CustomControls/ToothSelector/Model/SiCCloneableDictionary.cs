using System;
using System.Collections.Generic;

namespace FenraNo.CustomControls.ToothSelector.Model
{
   /// <summary>
   /// Generic Dictionary class which supports cloning (deep copy); values may also implement ICloneable.
   /// </summary>
   /// <typeparam name="T1">Type of the dictionary's key</typeparam>
   /// <typeparam name="T2">Type of the dictionary's value</typeparam>
   internal class SiCCloneableDictionary<T1, T2> : Dictionary<T1, T2>, ICloneable
      where T2 : ICloneable
   {
      #region ICloneable Members

      /// <summary>
      /// Creates a new dictionary with cloned entries.
      /// </summary>
      /// <returns>Clone of this dictionary</returns>
      public object Clone()
      {
         SiCCloneableDictionary<T1, T2> dict = new SiCCloneableDictionary<T1, T2>();

         foreach (KeyValuePair<T1, T2> pair in this)
         {
            dict.Add(pair.Key, (T2)pair.Value.Clone());
         }
         return dict;
      }

      #endregion
   }
}
