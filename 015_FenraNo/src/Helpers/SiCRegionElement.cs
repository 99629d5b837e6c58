/*
 * Holds one region's three-letter code, numeric code and display names in six locales. All of them
 * are set once by the constructor and are read-only afterwards. LocalizedName picks one of the
 * names for a locale tag, and NumericCodeInt turns the numeric code string into an integer.
 */
using System;

namespace FenraNo.Helpers
{
    public sealed class SiCRegionElement
    {
        public string EnUSName { get; private set; }
        public string EnGBName { get; private set; }
        public string DeDEName { get; private set; }
        public string FrFRName { get; private set; }
        public string EsESName { get; private set; }
        public string ItITName { get; private set; }
        public string ThreeLetterCode { get; private set; }
        public string NumericCode { get; private set; }

        public SiCRegionElement(string threeLetterCode, string numericCode, string enUSName, string enGBName, string deDEName, string frFRName, string esESName, string itITName)
        {
            ThreeLetterCode = threeLetterCode;
            NumericCode = numericCode;
            EnUSName = enUSName;
            EnGBName = enGBName;
            DeDEName = deDEName;
            FrFRName = frFRName;
            EsESName = esESName;
            ItITName = itITName;
        }

        /// <summary>
        /// Any parse failure (null, empty, non-digit text or overflow) returns -1 instead of
        /// throwing, so callers must treat -1 as having no usable code. Leading zeros are dropped,
        /// so "040" gives 40.
        /// </summary>
        public int NumericCodeInt()
        {
            try
            {
                return int.Parse(NumericCode);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public string LocalizedName(string langCode)
        {
            // A null or empty tag gets the US English name, the same result as an unrecognised
            // tag.
            if (string.IsNullOrEmpty(langCode)) return EnUSName;

            // Matching ignores case, so "de-de" returns DeDEName. Only full language-region tags
            // match, so "de" alone falls through to the US English name.
            switch (langCode.ToUpperInvariant())
            {
                case "EN-GB":
                    return EnGBName;
                case "DE-DE":
                    return DeDEName;
                case "FR-FR":
                    return FrFRName;
                case "ES-ES":
                    return EsESName;
                case "IT-IT":
                    return ItITName;
                default:
                    return EnUSName;
            }
        }
    }
}
