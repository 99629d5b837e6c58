/*
 * Markup extension that supplies a Regex built from Pattern and Options. It caches the instance
 * until either setting changes. Pattern can be given as element content or as the positional
 * constructor argument.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    [ContentProperty("Pattern")]
    public class SiCRegexSource : MarkupExtension
    {
        Regex _regex;

        public SiCRegexSource()
        {
        }

        public SiCRegexSource(string pattern)
        {
            Pattern = pattern;
        }

        #region Pattern
        string _pattern;
        [ConstructorArgument("pattern")]
        public string Pattern
        {
            get { return _pattern; }
            set
            {
                if (_pattern == value)
                {
                    return;
                }
                // Dropping the cached instance makes the next ProvideValue compile the new
                // pattern.
                _regex = null;
                _pattern = value;
            }
        }
        #endregion

        #region Options
        private RegexOptions _options;
        public RegexOptions Options
        {
            get { return _options; }
            set
            {
                if (_options == value)
                {
                    return;
                }
                _regex = null;
                _options = value;
            }
        }
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Repeated calls return the same instance until Pattern or Options change.
            return _regex ?? (_regex = new Regex(Pattern, Options));
        }
    }
}
