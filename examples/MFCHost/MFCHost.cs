/*
 * Example: the native MFC host's part for the managed service screens, under Mono with a display
 * (xvfb-run). It fills a graph host with two test graphs, charts test time against current and
 * pressure, clicks the on/off button and a graph point through the native sinks, and feeds values
 * from a worker thread through CInvokationHelper.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

static unsafe class MFCHost
{
	[STAThread]
	static void Main()
	{
		var pDlg = (CServiceGraphHostDlg*)Marshal.AllocHGlobal(sizeof(CServiceGraphHostDlg));
		var pButton = (COnOffButton*)Marshal.AllocHGlobal(sizeof(COnOffButton));
		pButton->m_eState = COnOffButton.EButtonState.NONE;
		var dlgSink = new CServiceGraphHostDlg.delegate_proxy_type(pDlg);
		var buttonSink = new COnOffButton.delegate_proxy_type(pButton);

		var form = new Form { Text = "Media supply test", Size = new Size(900, 700) };
		var graphs = new CGraphHost();
		graphs.IntializeComponent(2, dlgSink.OnPointClick);
		graphs.AddSeries(0, "Anode current", new[] { 4.0, 6.0 }, new[] { 3.0, 7.0 });
		graphs.AddSeries(1, "Pressure", new[] { 500.0, 700.0 }, new[] { 400.0, 800.0 });
		graphs.AddSeriesPointY("Anode current", new[] { 5.0, 5.5, 6.5, 7.5 });
		var chart = new CChartHost { Dock = DockStyle.Bottom, Height = 250 };
		var onOff = new Button { Text = "On/Off", Dock = DockStyle.Top };
		onOff.Click += buttonSink.OnButtonClicked;
		form.Controls.AddRange(new Control[] { graphs, chart, onOff });

		form.Shown += (s, e) =>
		{
			graphs.UpdateAllGraphics();
			chart.AddSeries("Anode current", Color.Red, SeriesChartType.FastLine, 2);
			chart.AddSeries("Pressure", Color.Blue, SeriesChartType.FastLine, 2);
			chart.EnableAxis(eTypeAxis.eAxisY2, true);
			chart.SetChartTitle("Media supply test");
			onOff.PerformClick();
			Console.WriteLine("Button after a click: {0}", pButton->m_eState);
			onOff.PerformClick();
			Console.WriteLine("Button after a second click: {0}", pButton->m_eState);
			buttonSink.OnButtonTimer(onOff, EventArgs.Empty);
			Console.WriteLine("Button after the timer: {0}", pButton->m_eState);
			var point = graphs.Controls[0].Controls[1].Controls["ToolTip_For_Point_4"];
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(point, new object[] { EventArgs.Empty });

			new Thread(() =>
			{
				for (int i = 0; i < 50; i++)
				{
					CInvokationHelper.InvokeMethodCtrl(chart, "AddSeriesPointY", "Anode current", i * 10.0, 5.0 + Math.Sin(i / 5.0));
					CInvokationHelper.InvokeMethodCtrl(chart, "AddSeriesPointY", "Pressure", i * 10.0, i < 20 ? 100.0 : 600.0);
				}
				graphs.AddSeriesPointY("Pressure", new[] { 600.0, 650.0, 820.0 });
				graphs.UpdateSeriesGraphic("Pressure");
				CInvokationHelper.UpdateControlProperty(form, "Text", "Media supply test: done");
				form.Invoke((Action)(() =>
				{
					Console.WriteLine("{0}: {1} points, last current {2:0.00} mA, last pressure {3}", form.Text,
						chart.GetChartCtrl().Series["Anode current"].Points.Count,
						chart.GetDataPoint("Anode current", -1).YValues[0], chart.GetDataPoint("Pressure", -1).YValues[0]);
					dlgSink.detach();
					buttonSink.detach();
					form.Close();
				}));
			}).Start();
		};
		Application.Run(form);
		Marshal.FreeHGlobal((IntPtr)pDlg);
		Marshal.FreeHGlobal((IntPtr)pButton);
	}
}
