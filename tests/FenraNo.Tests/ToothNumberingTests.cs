using System.Collections.Generic;
using System.Linq;
using FenraNo.CustomControls.ToothSelector.Comparer;
using FenraNo.CustomControls.ToothSelector.Model;
using NUnit.Framework;

namespace FenraNo.Tests
{
    [TestFixture]
    public class ToothNumberingTests
    {
        private static readonly int[] AllQuadrants = { 11, 18, 21, 28, 31, 38, 41, 48 };

        [TearDown]
        public void ResetNumbering()
        {
            SiCToothSelectorController.ToothFormType = SiEOdontogramType.eOT_International;
        }

        [Test]
        public void ToothComparerOrdersTeethAsTheOdontogramShowsThem()
        {
            var sorted = new List<int>(AllQuadrants);
            sorted.Sort(new SiCToothComparer());

            Assert.That(sorted, Is.EqualTo(new[] { 18, 11, 21, 28, 48, 41, 31, 38 }));
        }

        [Test]
        public void SmartiesComparerPutsEachSmartyBetweenItsTwoTeeth()
        {
            var sorted = new List<int> { 21, 1121, 17, 11, 1817, 18 };
            sorted.Sort(new SiCSmartiesComparer());

            Assert.That(sorted, Is.EqualTo(new[] { 18, 1817, 17, 11, 1121, 21 }));
        }

        [Test]
        public void ToothSorterFollowsTheNumberingInUse()
        {
            var sorter = new SiCToothSorter();
            Assert.That(AllQuadrants.OrderBy(n => n, sorter), Is.EqualTo(AllQuadrants));

            SiCToothSelectorController.ToothFormType = SiEOdontogramType.eOT_USA;
            Assert.That(AllQuadrants.OrderBy(n => n, sorter), Is.EqualTo(new[] { 18, 11, 21, 28, 38, 31, 41, 48 }));
        }

        [Test]
        public void ToothSorterSortsByQuadrantsForMultiQuadrantSelections()
        {
            var sorter = new SiCToothSorter { IsMultiQuadrant = true };

            Assert.That(AllQuadrants.OrderBy(n => n, sorter), Is.EqualTo(new[] { 18, 11, 21, 28, 38, 31, 41, 48 }));
        }

        [Test]
        public void BridgeSorterTakesTheLowestToothOfTheElementIdWhenTheNumberIsNoTooth()
        {
            var bridge = new SiCToothSelectorController.SiCRestorationElementInfo { ToothNumber = 0, RestorationElementID = "Bridge 26 24 25 " };
            var crown = new SiCToothSelectorController.SiCRestorationElementInfo { ToothNumber = 25, RestorationElementID = "Crown" };

            Assert.That(new SiCBridgeSorter().Compare(bridge, crown), Is.LessThan(0));
            Assert.That(bridge.ToothNumber, Is.EqualTo(24));
        }

        [Test]
        public void BridgeSorterPlacesConnectorsBeforeTheToothInQuadrantsOneAndThreeAndAfterItInTwoAndFour()
        {
            var sorter = new SiCBridgeSorter();
            var tooth14 = new SiCToothSelectorController.SiCRestorationElementInfo { ToothNumber = 14, RestorationElementID = "" };
            var connector14 = new SiCToothSelectorController.SiCRestorationElementInfo { ToothNumber = 14, RestorationElementID = "", IsConnector = true };
            var tooth24 = new SiCToothSelectorController.SiCRestorationElementInfo { ToothNumber = 24, RestorationElementID = "" };
            var connector24 = new SiCToothSelectorController.SiCRestorationElementInfo { ToothNumber = 24, RestorationElementID = "", IsConnector = true };

            Assert.That(sorter.Compare(connector14, tooth14), Is.LessThan(0));
            Assert.That(sorter.Compare(connector24, tooth24), Is.GreaterThan(0));
        }

        [Test]
        public void BridgeSorterOrdersByPriorityOnTheSameTooth()
        {
            var sorter = new SiCBridgeSorter();
            var low = new SiCToothSelectorController.SiCRestorationElementInfo { ToothNumber = 36, RestorationElementID = "", SortPriority = 1 };
            var high = new SiCToothSelectorController.SiCRestorationElementInfo { ToothNumber = 36, RestorationElementID = "", SortPriority = 5 };

            Assert.That(sorter.Compare(high, low), Is.GreaterThan(0));
        }
    }
}
