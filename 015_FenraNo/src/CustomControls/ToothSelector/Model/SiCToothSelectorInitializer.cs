/*
 * Builds, when the type is first initialized, the fixed set of element models the tooth selector
 * starts from. These are smarties keyed by tooth and neighbour-pair numbers, teeth keyed by
 * two-digit numbers 11 to 48 grouped by quadrant, and three jaws keyed by virtual tooth number.
 * Each dictionary is a SiCCloneableDictionary held in a static readonly field and exposed through
 * a getter that returns the same shared instance every time. Callers that need an independent
 * model can call Clone, which builds a new dictionary and clones every element. Every element
 * starts with the defaults of its own constructor and field initializers.
 */
namespace FenraNo.CustomControls.ToothSelector.Model
{
   // PRQA S 3305 2 # because here we really need to initialise the collections and elements because they are needed for the first selector initialization.

   /// <summary>
   /// Initializer class which holds the model of the lowest level
   /// </summary>
   internal static class SiCToothSelectorInitializer
   {
      #region "private members"

      /// <summary>
      /// Global static read only dictionary which holds the model for:
      /// - contains all smartys
      /// </summary>
      private static readonly SiCCloneableDictionary<int, SiCSmartyRepresentation> _smarties = new SiCCloneableDictionary<int, SiCSmartyRepresentation>
                                                                                             {
                                                                                                // "upper" smarties
                                                                                                {18, new SiCSmartyRepresentation()},
                                                                                                {1817, new SiCSmartyRepresentation()},
                                                                                                {17, new SiCSmartyRepresentation()},
                                                                                                {1716, new SiCSmartyRepresentation()},
                                                                                                {16, new SiCSmartyRepresentation()},
                                                                                                {1615, new SiCSmartyRepresentation()},
                                                                                                {15, new SiCSmartyRepresentation()},
                                                                                                {1514, new SiCSmartyRepresentation()},
                                                                                                {14, new SiCSmartyRepresentation()},
                                                                                                {1413, new SiCSmartyRepresentation()},
                                                                                                {13, new SiCSmartyRepresentation()},
                                                                                                {1312, new SiCSmartyRepresentation()},
                                                                                                {12, new SiCSmartyRepresentation()},
                                                                                                {1211, new SiCSmartyRepresentation()},
                                                                                                {11, new SiCSmartyRepresentation()},
                                                                                                {1121, new SiCSmartyRepresentation()},
                                                                                                {21, new SiCSmartyRepresentation()},
                                                                                                {2122, new SiCSmartyRepresentation()},
                                                                                                {22, new SiCSmartyRepresentation()},
                                                                                                {2223, new SiCSmartyRepresentation()},
                                                                                                {23, new SiCSmartyRepresentation()},
                                                                                                {2324, new SiCSmartyRepresentation()},
                                                                                                {24, new SiCSmartyRepresentation()},
                                                                                                {2425, new SiCSmartyRepresentation()},
                                                                                                {25, new SiCSmartyRepresentation()},
                                                                                                {2526, new SiCSmartyRepresentation()},
                                                                                                {26, new SiCSmartyRepresentation()},
                                                                                                {2627, new SiCSmartyRepresentation()},
                                                                                                {27, new SiCSmartyRepresentation()},
                                                                                                {2728, new SiCSmartyRepresentation()},
                                                                                                {28, new SiCSmartyRepresentation()},

                                                                                                // "lower" smarties
                                                                                                {38, new SiCSmartyRepresentation()},
                                                                                                {3837, new SiCSmartyRepresentation()},
                                                                                                {37, new SiCSmartyRepresentation()},
                                                                                                {3736, new SiCSmartyRepresentation()},
                                                                                                {36, new SiCSmartyRepresentation()},
                                                                                                {3635, new SiCSmartyRepresentation()},
                                                                                                {35, new SiCSmartyRepresentation()},
                                                                                                {3534, new SiCSmartyRepresentation()},
                                                                                                {34, new SiCSmartyRepresentation()},
                                                                                                {3433, new SiCSmartyRepresentation()},
                                                                                                {33, new SiCSmartyRepresentation()},
                                                                                                {3332, new SiCSmartyRepresentation()},
                                                                                                {32, new SiCSmartyRepresentation()},
                                                                                                {3231, new SiCSmartyRepresentation()},
                                                                                                {31, new SiCSmartyRepresentation()},
                                                                                                {3141, new SiCSmartyRepresentation()},
                                                                                                {41, new SiCSmartyRepresentation()},
                                                                                                {4142, new SiCSmartyRepresentation()},
                                                                                                {42, new SiCSmartyRepresentation()},
                                                                                                {4243, new SiCSmartyRepresentation()},
                                                                                                {43, new SiCSmartyRepresentation()},
                                                                                                {4344, new SiCSmartyRepresentation()},
                                                                                                {44, new SiCSmartyRepresentation()},
                                                                                                {4445, new SiCSmartyRepresentation()},
                                                                                                {45, new SiCSmartyRepresentation()},
                                                                                                {4546, new SiCSmartyRepresentation()},
                                                                                                {46, new SiCSmartyRepresentation()},
                                                                                                {4647, new SiCSmartyRepresentation()},
                                                                                                {47, new SiCSmartyRepresentation()},
                                                                                                {4748, new SiCSmartyRepresentation()},
                                                                                                {48, new SiCSmartyRepresentation()},
                                                                                             };

      /// <summary>
      /// Global static read only dictionary which holds the model for:
      /// - contains all tooths
      /// </summary>
      private static readonly SiCCloneableDictionary<int, SiCToothRepresentation> _tooths = new SiCCloneableDictionary<int, SiCToothRepresentation>
                                                                                          {
                                                                                             // "upper right" tooths
                                                                                             {11, new SiCToothRepresentation()},
                                                                                             {12, new SiCToothRepresentation()},
                                                                                             {13, new SiCToothRepresentation()},
                                                                                             {14, new SiCToothRepresentation()},
                                                                                             {15, new SiCToothRepresentation()},
                                                                                             {16, new SiCToothRepresentation()},
                                                                                             {17, new SiCToothRepresentation()},
                                                                                             {18, new SiCToothRepresentation()},

                                                                                             // "upper left" tooths
                                                                                             {21, new SiCToothRepresentation()},
                                                                                             {22, new SiCToothRepresentation()},
                                                                                             {23, new SiCToothRepresentation()},
                                                                                             {24, new SiCToothRepresentation()},
                                                                                             {25, new SiCToothRepresentation()},
                                                                                             {26, new SiCToothRepresentation()},
                                                                                             {27, new SiCToothRepresentation()},
                                                                                             {28, new SiCToothRepresentation()},

                                                                                             // "lower left" tooths
                                                                                             {31, new SiCToothRepresentation()},
                                                                                             {32, new SiCToothRepresentation()},
                                                                                             {33, new SiCToothRepresentation()},
                                                                                             {34, new SiCToothRepresentation()},
                                                                                             {35, new SiCToothRepresentation()},
                                                                                             {36, new SiCToothRepresentation()},
                                                                                             {37, new SiCToothRepresentation()},
                                                                                             {38, new SiCToothRepresentation()},

                                                                                             // "lower right" tooths
                                                                                             {41, new SiCToothRepresentation()},
                                                                                             {42, new SiCToothRepresentation()},
                                                                                             {43, new SiCToothRepresentation()},
                                                                                             {44, new SiCToothRepresentation()},
                                                                                             {45, new SiCToothRepresentation()},
                                                                                             {46, new SiCToothRepresentation()},
                                                                                             {47, new SiCToothRepresentation()},
                                                                                             {48, new SiCToothRepresentation()}
                                                                                          };

      /// <summary>
      /// Global static read only dictionary which holds the model for:
      /// - contains all jaws
      /// </summary>
      private static readonly SiCCloneableDictionary<SiEVirtualToothNumber, SiCJawRepresentation> _jaws = new SiCCloneableDictionary<SiEVirtualToothNumber, SiCJawRepresentation>
                                                                                                          {
                                                                                                            // "upper" arch
                                                                                                           {SiEVirtualToothNumber.eVTN_UpperJaw,
                                                                                                             new SiCJawRepresentation()},
                                                                                                            // "lower" arch
                                                                                                           {SiEVirtualToothNumber.eVTN_LowerJaw,
                                                                                                             new SiCJawRepresentation()},
                                                                                                            // "combined" arch
                                                                                                           {SiEVirtualToothNumber.eVTN_FullJaw,
                                                                                                                new SiCJawRepresentation()},
                                                                                                          };

      #endregion

      #region "public static properties"

      /// <summary>
      /// Getter for _smarties
      /// </summary>
      public static SiCCloneableDictionary<int, SiCSmartyRepresentation> Smarties
      {
         // Holds 62 smarties, 31 per jaw: 16 single-tooth keys plus 15 in-between keys.
         // Single-tooth keys run from 18 to 11 then 21 to 28 in the upper jaw, and from 38 to 31
         // then 41 to 48 in the lower. Between each neighbouring pair sits a four-digit key made
         // by writing the two tooth numbers side by side, for example 1817 between 18 and 17, and
         // 1121 across the midline between 11 and 21. A duplicated key in any of these
         // initializers would make Add throw during static initialization, so the class would fail
         // to load with a TypeInitializationException.
         get
         {
            // Returns the shared dictionary itself, not a copy. The readonly field stops the
            // reference from being replaced, but entries can still be added, removed or changed,
            // and every later reader sees such changes. SiCCloneableDictionary.Clone builds a new
            // dictionary by adding each key with a clone of its value, so the copy has the same 62
            // keys. Its elements are MemberwiseClones that start with the same field values,
            // including PropertyChanged subscribers. Keys such as 18 also appear in Tooths, but
            // the two dictionaries hold separate objects of different types.
            return _smarties;
         }
      }

      /// <summary>
      /// Getter for _tooths
      /// </summary>
      public static SiCCloneableDictionary<int, SiCToothRepresentation> Tooths
      {
         // Holds 32 teeth, eight per quadrant: 11 to 18, 21 to 28, 31 to 38 and 41 to 48. Unlike
         // Smarties there are no in-between keys, so a pair key such as 1817 finds nothing here:
         // the indexer throws KeyNotFoundException and TryGetValue returns false. A Dictionary's
         // contract does not define its enumeration order, so code that needs teeth in quadrant
         // order has to sort the keys.
         get
         {
            // Each tooth starts enabled, with SelectionState Default, ToothRestorationType
            // Preparation, a fresh ToothAndRestorationData, null context menu and tooltip lists,
            // and every flag false. A clone made through Tooths.Clone has its own copies of these
            // field values, but any lists and tooltip data objects it holds are the same objects
            // as in the element it was cloned from.
            return _tooths;
         }
      }

      /// <summary>
      /// Getter for _jaws
      /// </summary>
      public static SiCCloneableDictionary<SiEVirtualToothNumber, SiCJawRepresentation> Jaws
      {
         // Holds three jaws keyed by the SiEVirtualToothNumber values for the upper, lower and
         // full jaw; no other enum value has an entry. Because the key is an enum rather than an
         // int, jaw entries cannot be confused with tooth or smarty numbers. Clone creates a new
         // dictionary with the same three keys and a MemberwiseClone of each jaw.
         get
         {
            // Each jaw starts enabled, with SelectionState Default, ToothRestorationType
            // Preparation, a fresh ToothAndRestorationData and no tooltip list. Like the other
            // getters this returns the shared instance, so a change made through one reader is
            // visible to every other.
            return _jaws;
         }
      }

      #endregion
   }
}
