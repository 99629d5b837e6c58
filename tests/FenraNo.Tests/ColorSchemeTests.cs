using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using NUnit.Framework;

namespace FenraNo.Tests
{
    [TestFixture]
    public class ColorSchemeTests
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        [Test]
        public void CommandLineSchemeSelectsCompiledBaseResourcesWithItsOwnBrushes()
        {
            // A WPF application registers the pack scheme; Mono has no WPF, so the test does.
            if (!UriParser.IsKnownScheme("pack"))
            {
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            }
            string dark = BaseResources("-colorscheme:dark");
            string byDefault = BaseResources();
            Assert.That(dark, Is.EqualTo("Themes/Dark/SiRDarkBaseResources.xaml"));
            Assert.That(byDefault, Is.EqualTo("Themes/Default/SiRDefaultBaseResources.xaml"));

            var compiled = new ResourceReader(typeof(SiCControlsColorSchemeSelector).Assembly.GetManifestResourceStream("FenraNo.g.resources"))
                .Cast<DictionaryEntry>().Select(e => (string)e.Key);
            Assert.That(compiled, Does.Contain(Baml(dark)).And.Contain(Baml(byDefault)));

            Dictionary<string, string> darkBrushes = Brushes(dark), defaultBrushes = Brushes(byDefault);
            Assert.That(darkBrushes.Keys, Is.EquivalentTo(new[] { "IDGB_Selection", "IDSCB_B10" }));
            Assert.That(defaultBrushes.Keys, Is.EquivalentTo(darkBrushes.Keys));
            Assert.That(darkBrushes.Where(b => defaultBrushes[b.Key] == b.Value), Is.Empty);
        }

        // The component path of the base resources the selector names for the command line, as 021 starts it.
        private static string BaseResources(params string[] args)
        {
            SiCControlsColorSchemeSelector.SelectColorScheme(args, SiCControlsColorSchemeSelector.EColorSchemes.CALRONOR);
            Uri address = (Uri)new SiCControlsColorSchemeSelector().ProvideValue(null);
            return address.AbsolutePath.Substring("/FenraNo;component/".Length);
        }

        private static string Baml(string path) => Path.ChangeExtension(path, ".baml").ToLowerInvariant();

        // Key and colour of each brush in the dictionary's XAML source (015_FenraNo/src/<path>).
        private static Dictionary<string, string> Brushes(string path)
        {
            string source = Path.Combine(TestContext.CurrentContext.TestDirectory, "..", "..", "..", "..", "015_FenraNo", "src", path);
            return XDocument.Load(source).Root.Elements()
                .ToDictionary(e => (string)e.Attribute(Xaml + "Key"), e => (string)e.Attribute("Color"));
        }
    }
}
