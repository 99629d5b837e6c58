using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;

namespace Misc.Tests
{
    [TestFixture]
    public class ServiceTestGraphTests
    {
        static readonly int Red = Color.FromArgb(255, 128, 128).ToArgb(), Yellow = Color.FromArgb(255, 255, 192).ToArgb(),
            Green = Color.FromArgb(128, 255, 128).ToArgb(), White = Color.White.ToArgb();

        CGraphHost host;
        CServiceTestGraph graph;
        object clicked;

        [SetUp]
        public void SetUp()
        {
            host = new CGraphHost { Size = new Size(310, 300) };
            host.IntializeComponent(1, (s, e) => clicked = s);
            host.AddSeries(0, "Anode current", new[] { 3.0, 7.0 }, new[] { 0.0, 10.0 });
            host.AddSeriesPointY("Anode current", new[] { 5.0, 8.0, 12.0 });
            host.UpdateAllGraphics();
            graph = (CServiceTestGraph)host.Controls[0].Controls[1];
        }

        [TearDown]
        public void TearDown() => host.Dispose();

        PictureBox Point(int testNr) => (PictureBox)graph.Controls["ToolTip_For_Point_" + testNr];

        [Test]
        public void DrawsLimitBandsAndColoursEachPointByItsLimits()
        {
            var bm = (Bitmap)graph.BackgroundImage;
            var bands = new List<int>();
            for (int y = 0; y < bm.Height; y++)
            {
                int c = bm.GetPixel(bm.Width - 1, y).ToArgb();
                if (c != White && (bands.Count == 0 || bands[bands.Count - 1] != c))
                    bands.Add(c);
            }
            Func<int, int> dot = nr => bm.GetPixel(Point(nr).Left + 5, Point(nr).Top + 5).ToArgb();

            Assert.That(bands, Is.EqualTo(new[] { Red, Yellow, Green, Yellow, Red }));
            Assert.That(new[] { dot(1), dot(2), dot(3) }, Is.EqualTo(new[] { Green, Yellow, Red }));
            Assert.That(Point(3).Top, Is.LessThan(Point(2).Top));
            Assert.That(Point(2).Top, Is.LessThan(Point(1).Top));
        }

        [Test]
        public void PointClickReachesTheHostHandlerWithItsTestNumber()
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Point(2), new object[] { EventArgs.Empty });

            Assert.That(clicked, Is.SameAs(Point(2)));
            Assert.That(Point(2).Tag, Is.EqualTo(2));
        }

        [Test]
        public void RedrawGivesAReusedPointTheNewValueInItsTooltip()
        {
            host.AddSeriesPointY("Anode current", new[] { 4.2, 8.0, 12.0 });
            host.UpdateAllGraphics();

            var toolTip = (ToolTip)typeof(CServiceTestGraph).GetField("m_ToolTip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(graph);
            Assert.That(toolTip.GetToolTip(Point(1)), Is.EqualTo("  TestNr: 1, Messwert: " + 4.2.ToString("0.000")));
        }

        [Test]
        public void RedrawWithFewerValuesHidesTheLeftOverPoints()
        {
            host.AddSeriesPointY("Anode current", new[] { 5.0, 8.0 });
            host.UpdateAllGraphics();

            Assert.That(new[] { Point(1).Visible, Point(2).Visible, Point(3).Visible }, Is.EqualTo(new[] { true, true, false }));
        }
    }
}
