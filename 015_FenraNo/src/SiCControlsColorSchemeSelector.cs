/*
 * Picks the base colour resource dictionary, dark or default, from command-line arguments.
 * SelectColorScheme must run before the XAML that uses this markup extension is loaded, because
 * ProvideValue only reads the static CurrentColorScheme set by that call. Arguments take the form
 * -colorscheme:dark or /colorscheme=default, with the name matched case-insensitively. Unknown
 * values are ignored, and when several arguments match, the last recognised one wins.
 */
using System;
using System.Text.RegularExpressions;

namespace FenraNo
{
    /// <summary>
    /// Class SiCControlsColorSchemeSelector.
    /// </summary>
    /// <seealso cref="System.Windows.Markup.MarkupExtension" />
    [Obsolete("Wird jetzt über die Klasse SiCThemeSettings gelöst.")]
    public class SiCControlsColorSchemeSelector : System.Windows.Markup.MarkupExtension
    {
        private const string _darkTheme = "pack://application:,,,/FenraNo;component/Themes/Dark/SiRDarkBaseResources.xaml";
        private const string _defaultTheme = "pack://application:,,,/FenraNo;component/Themes/Default/SiRDefaultBaseResources.xaml";
        /// <summary>
        /// The named groups are numbered after the implicit group 0, so Groups[1] is argname and
        /// Groups[2] is argvalue, as read below; for example "/colorscheme=dark" yields
        /// "colorscheme" and "dark".
        /// </summary>
        private const string _commandLinePattern = @"^[-/](?<argname>\w+)[:=]\x22?(?<argvalue>.+)\x22?";
        private const string _colorSchemeCmdLineArg = @"colorscheme";
        private const string _darkColorSchemeCmdLineArg = @"dark";
        private const string _defaultColorSchemeCmdLineArg = @"default";
        /// <summary>
        /// Shared across the whole process; None, or any value other than Dark, leads ProvideValue
        /// to the default theme.
        /// </summary>
        public static SiCControlsColorSchemeSelector.EColorSchemes CurrentColorScheme;

        public enum EColorSchemes
        {
            None,
            Default,
            Dark,
            CALRONOR
        }

        public SiCControlsColorSchemeSelector()
        {
        }

        public static void SelectColorScheme(string[] args, EColorSchemes defaultScheme)
        {
            // Each call first resets to the given default, so a scheme chosen by an earlier call
            // does not carry over when the arguments no longer name one.
            CurrentColorScheme = defaultScheme;

            foreach (string argument in args)
            {
                Match match = Regex.Match(argument, _commandLinePattern);

                if ((match.Groups.Count > 2) && (_colorSchemeCmdLineArg.Equals(match.Groups[1].Value,
                    StringComparison.OrdinalIgnoreCase)))
                {
                    // Lower-casing makes the value match case-insensitively, so "Dark" and "DARK"
                    // select the dark scheme.
                    switch (match.Groups[2].Value.ToLower())
                    {
                        case _darkColorSchemeCmdLineArg:
                            CurrentColorScheme = EColorSchemes.Dark;
                            break;

                        case _defaultColorSchemeCmdLineArg:
                            CurrentColorScheme = EColorSchemes.Default;
                            break;

                        default:
                            continue; // wird nicht berücksichtigt -> nächste Zeile der foreach-Schleife!
                    }
                }
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            Uri retVal;

            // Only Dark has its own branch; Default and None both produce the default theme URI.
            switch (CurrentColorScheme)
            {
                case EColorSchemes.Dark:
                    retVal = new Uri(_darkTheme);
                    break;

                default:
                    retVal = new Uri(_defaultTheme);
                    break;
            }

            return retVal;
        }
    }
}
