using System.Collections;
using System.Collections.Generic;

namespace FenraNo.Text
{
   /// <summary>
   /// Splits "key=value,key=value" (with the given separators) into trimmed key/value pairs; a part
   /// without key/value separator is a key with an empty value.
   /// </summary>
   public class SiCPairTokenizer : IEnumerable<KeyValuePair<string, string>>
   {
      private readonly string _text;
      private readonly char _pairSeparator;
      private readonly char _keyValueSeparator;

      public SiCPairTokenizer(string text, char pairSeparator, char keyValueSeparator)
      {
         _text = text ?? string.Empty;
         _pairSeparator = pairSeparator;
         _keyValueSeparator = keyValueSeparator;
      }

      public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
      {
         foreach (var part in _text.Split(_pairSeparator))
         {
            if (string.IsNullOrWhiteSpace(part))
               continue;
            int index = part.IndexOf(_keyValueSeparator);
            if (index < 0)
               yield return new KeyValuePair<string, string>(part.Trim(), string.Empty);
            else
               yield return new KeyValuePair<string, string>(part.Substring(0, index).Trim(), part.Substring(index + 1).Trim());
         }
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
         return GetEnumerator();
      }
   }
}
