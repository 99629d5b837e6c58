using System;
using System.Collections.Generic;

namespace FenraNo
{
    /// <summary>
    /// Liste von URIs, die im XAML verwendet werden kann.
    /// </summary>
    public class UriList : List<Uri>
    {
        /// <summary>
        /// Erstellt eine neue Instanz der <see cref="UriList"/> Klasse.
        /// </summary>
        public UriList()
        {
            // DO NOTHING
        }
    }
}
