/*
 * Same command-line pattern as the colour scheme selector, but only one control style exists.
 * SelectControlStyle sets CurrentControlStyle to the given default and then to Default whenever a
 * controlstyle argument appears. ProvideValue always returns the default controls dictionary URI.
 */
using System;
using System.Text.RegularExpressions;

namespace FenraNo
{
    [Obsolete("Wird jetzt über die Klasse SiCThemeSettings gelöst.")]
    public class SiCControlsStyleSelector : System.Windows.Markup.MarkupExtension
    {
        private const string _defaultStyle = "pack://application:,,,/FenraNo;component/Themes/DefaultControls.xaml";
        private const string _commandLinePattern = @"^[-/](?<argname>\w+)[:=]\x22?(?<argvalue>.+)\x22?";
        private const string _controlStyleCmdLineArg = @"controlstyle";
        private const string _defaultControlStyleCmdLineArg = @"default";
        public static SiCControlsStyleSelector.EControlStyle CurrentControlStyle;

        public enum EControlStyle
        {
            Default
        }

        public SiCControlsStyleSelector()
        {
        }

        public static void SelectControlStyle(string[] args, EControlStyle defaultScheme)
        {
            CurrentControlStyle = defaultScheme;

            foreach (string argument in args)
            {
                Match match = Regex.Match(argument, _commandLinePattern);

                // Only the argument name is checked; the value after the separator is never read,
                // so "-controlstyle:anything" also selects Default.
                if ((match.Groups.Count > 2) && (_controlStyleCmdLineArg.Equals(match.Groups[1].Value,
                    StringComparison.OrdinalIgnoreCase)))
                {
                    CurrentControlStyle = EControlStyle.Default;
                }
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // CurrentControlStyle is not consulted, so the result is the same whatever
            // SelectControlStyle chose.
            return new Uri(_defaultStyle);
        }
    }
}
