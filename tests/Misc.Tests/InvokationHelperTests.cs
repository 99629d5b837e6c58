using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace Misc.Tests
{
    [TestFixture]
    public class InvokationHelperTests
    {
        class Probe : Control
        {
            public string Value { get; private set; }
            public string[] Labels;
            public int SetOnThread, MarkedOnThread, Marked;

            public string Setting { set { Value = value; SetOnThread = Thread.CurrentThread.ManagedThreadId; } }

            public void Mark(int i)
            {
                Marked = i;
                MarkedOnThread = Thread.CurrentThread.ManagedThreadId;
            }

            public void Label(string a) { Labels = new[] { a }; }
            public void Label(string a, string b) { Labels = new[] { a, b }; }
        }

        [Test]
        public void SetsAPropertyAndCallsAMethodByNameOnTheUIThread()
        {
            using (var ui = new UiThread(() => new Probe()))
            {
                var probe = (Probe)ui.Control;

                CInvokationHelper.UpdateControlProperty(probe, "Setting", "on");
                CInvokationHelper.InvokeMethodCtrl(probe, "Mark", 7);
                // The overload is chosen by the arguments' runtime types: a long finds no Mark(int).
                CInvokationHelper.InvokeMethodCtrl(probe, "Mark", 8L);
                CInvokationHelper.UpdateControlProperty(probe, "NoSuchProperty", 1);

                Assert.That(probe.Value, Is.EqualTo("on"));
                Assert.That(probe.SetOnThread, Is.EqualTo(ui.ThreadId));
                Assert.That(probe.Marked, Is.EqualTo(7));
                Assert.That(probe.MarkedOnThread, Is.EqualTo(ui.ThreadId));
            }
        }

        [Test]
        public void ANullArgumentPicksTheOverloadWithAFittingParameter()
        {
            using (var ui = new UiThread(() => new Probe()))
            {
                var probe = (Probe)ui.Control;

                CInvokationHelper.InvokeMethodCtrl(probe, "Label", "x", null);

                Assert.That(probe.Labels, Is.EqualTo(new[] { "x", null }));
            }
        }

        [Test]
        public void GraphHostRedrawsASeriesFromAnotherThread()
        {
            using (var ui = new UiThread(() =>
            {
                var host = new CGraphHost();
                host.IntializeComponent(2, null);
                host.AddSeries(1, "Pressure", new[] { 500.0, 700.0 }, new[] { 400.0, 800.0 });
                return host;
            }))
            {
                var host = (CGraphHost)ui.Control;
                var graph = (CServiceTestGraph)host.Controls[0].Controls[3];

                host.AddSeriesPointY("Pressure", new[] { 600.0, 650.0, 820.0 });
                host.UpdateSeriesGraphic("Pressure");

                Assert.That(graph.BackgroundImage, Is.Not.Null);
                Assert.That(graph.Controls.Cast<Control>().Select(c => c.Name),
                    Is.EqualTo(new[] { "ToolTip_For_Point_1", "ToolTip_For_Point_2", "ToolTip_For_Point_3" }));
            }
        }
    }
}
