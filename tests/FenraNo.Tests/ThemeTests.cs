using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FenraNo.CustomControls.ToothSelector.Comparer;
using FenraNo.CustomControls.ToothSelector.Model;
using FenraNo.StepMenu;
using NUnit.Framework;

namespace FenraNo.Tests
{
    [TestFixture]
    public class ThemeTests
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        [Test]
        public void ToothChartShowsEachToothWithItsSmartiesInOdontogramOrderAndBothJaws()
        {
            XElement chart = Template("CustomControls.xaml", "tooth:SiCToothSelector");
            XNamespace tooth = "clr-namespace:FenraNo.CustomControls.ToothSelector.Controls";
            var teeth = new List<int>(Enumerable.Range(1, 4).SelectMany(quadrant => Enumerable.Range(1, 8).Select(position => quadrant * 10 + position)));
            teeth.Sort(new SiCToothComparer());
            int[] smarties = chart.Descendants(tooth + "SiCIntermediateButton").Select(b => (int)b.Attribute("ToothNumber")).ToArray();

            Assert.That(chart.Descendants(tooth + "SiCToothButton").Select(b => (int)b.Attribute("ToothNumber")), Is.EqualTo(teeth));
            Assert.That(smarties.Where(n => n < 100), Is.EqualTo(teeth));
            // A smarty between two teeth stands between their own smarties and is numbered by both, in the order of the
            // arch from 18 to 48: upper jaw as shown (1817), lower jaw against it (4748 between 48 and 47).
            for (int i = 0; i < smarties.Length; i++)
            {
                if (smarties[i] > 100)
                {
                    int left = smarties[i - 1], right = smarties[i + 1];
                    Assert.That(smarties[i], Is.EqualTo(left / 10 <= 2 ? left * 100 + right : right * 100 + left));
                }
            }
            Assert.That(smarties.Count(n => n > 100), Is.EqualTo(30));
            Assert.That(chart.Descendants(tooth + "SiCJawButton").Select(b => (string)b.Attribute("Jaw")),
                        Is.EqualTo(new[] { nameof(SiEVirtualToothNumber.eVTN_UpperJaw), nameof(SiEVirtualToothNumber.eVTN_LowerJaw) }));
        }

        // The states that the controls' code goes to with VisualStateManager.GoToState.
        [TestCase("CustomControls.xaml", "step:SiCStatebar", null)]
        [TestCase("CustomControls.xaml", "step:SiCStepMenuItem", "Expanded Shrinked Collapsed")]
        [TestCase("CustomControls.xaml", "local:SiCBannerToggleButton", "STATE_Expanded STATE_Collapsed")]
        [TestCase("Generic.xaml", "sl:SiCSelectionListItem", "Normal MouseOver Selected Disabled")]
        public void TemplateHoldsTheVisualStatesItsControlGoesTo(string dictionary, string control, string states)
        {
            string[] expected = states?.Split(' ') ?? Enum.GetNames(typeof(SiEStatebarStates));
            XElement template = Template(dictionary, control);

            Assert.That(template.Descendants(template.Name.Namespace + "VisualState").Select(s => (string)s.Attribute(Xaml + "Name")), Is.EquivalentTo(expected));
        }

        // The Template setter of the default style of the control in 015_FenraNo/src/Themes/<dictionary>.
        private static XElement Template(string dictionary, string control)
        {
            string source = Path.Combine(TestContext.CurrentContext.TestDirectory, "..", "..", "..", "..", "015_FenraNo", "src", "Themes", dictionary);
            XElement style = XDocument.Load(source).Root.Elements().Single(e => e.Name.LocalName == "Style" && (string)e.Attribute("TargetType") == "{x:Type " + control + "}");
            return style.Elements().Single(s => (string)s.Attribute("Property") == "Template");
        }
    }
}
