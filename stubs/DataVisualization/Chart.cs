/*
 * Stand-in for System.Windows.Forms.DataVisualization (Mono ships that assembly only as a stub that
 * throws, and no served package has it). It holds the chart model with the members the chart host
 * calls: areas, axes, legends, titles, series and their points. It is a plain control that draws
 * nothing; HitTest finds no chart element and no tooltip is asked for.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
	public enum AxisEnabled { Auto, True, False }
	public enum SeriesChartType { Point, Line, FastLine }
	public enum MarkerStyle { None, Square, Circle, Diamond }
	public enum LabelMarkStyle { None, SideMark }
	public enum Docking { Top, Right, Bottom, Left }
	public enum LegendCellType { Text, SeriesSymbol }
	public enum ChartElementType { Nothing, DataPoint, LegendArea, LegendItem }

	/// <summary>
	/// An element that collections can look up by name.
	/// </summary>
	public abstract class ChartNamedElement
	{
		public string Name { get; set; }
	}

	/// <summary>
	/// The name indexer gives null for a name that isn't there.
	/// </summary>
	public class ChartNamedElementCollection<T> : Collection<T> where T : ChartNamedElement
	{
		public T this[string name] => this.FirstOrDefault(e => e.Name == name);
	}

	public class SeriesCollection : ChartNamedElementCollection<Series>
	{
		// Nothing is drawn, so there are no redraws to hold back.
		public void SuspendUpdates() { }
		public void ResumeUpdates() { }
	}

	public class Chart : Control, ISupportInitialize
	{
		public bool SuppressExceptions { get; set; }
		public ChartNamedElementCollection<ChartArea> ChartAreas { get; } = new ChartNamedElementCollection<ChartArea>();
		public ChartNamedElementCollection<Legend> Legends { get; } = new ChartNamedElementCollection<Legend>();
		public ChartNamedElementCollection<Title> Titles { get; } = new ChartNamedElementCollection<Title>();
		public SeriesCollection Series { get; } = new SeriesCollection();
		public event EventHandler<ToolTipEventArgs> GetToolTipText;

		public void BeginInit() { }
		public void EndInit() { }

		public HitTestResult HitTest(int x, int y) => new HitTestResult();
	}

	public class ChartArea : ChartNamedElement
	{
		public Axis AxisX { get; } = new Axis();
		public Axis AxisY { get; } = new Axis();
		public Axis AxisX2 { get; } = new Axis();
		public Axis AxisY2 { get; } = new Axis();
	}

	public class Grid
	{
		public bool Enabled { get; set; } = true;
	}

	public class Axis
	{
		public AxisEnabled Enabled { get; set; }
		public Grid MajorGrid { get; } = new Grid();
		public double Interval { get; set; }
		public double Minimum { get; set; } = double.NaN;
		public int LineWidth { get; set; } = 1;
		public string Title { get; set; } = "";
		public Color LineColor { get; set; } = Color.Black;
		public Collection<CustomLabel> CustomLabels { get; } = new Collection<CustomLabel>();
		public Collection<StripLine> StripLines { get; } = new Collection<StripLine>();
	}

	public class CustomLabel
	{
		public CustomLabel(double fromPosition, double toPosition, string text, int rowIndex, LabelMarkStyle markStyle)
		{
			FromPosition = fromPosition;
			ToPosition = toPosition;
			Text = text;
			RowIndex = rowIndex;
			LabelMark = markStyle;
		}

		public double FromPosition { get; set; }
		public double ToPosition { get; set; }
		public string Text { get; set; }
		public int RowIndex { get; set; }
		public LabelMarkStyle LabelMark { get; set; }
		public object Tag { get; set; }
	}

	public class StripLine
	{
		public Color BackColor { get; set; }
		public double IntervalOffset { get; set; }
		public double StripWidth { get; set; }
		public double Interval { get; set; }
	}

	public class Legend : ChartNamedElement
	{
		public Docking Docking { get; set; }
		public StringAlignment Alignment { get; set; }
		public Color BackColor { get; set; }
		public ChartNamedElementCollection<LegendItem> CustomItems { get; } = new ChartNamedElementCollection<LegendItem>();
	}

	public class LegendItem : ChartNamedElement
	{
		public ChartNamedElementCollection<LegendCell> Cells { get; } = new ChartNamedElementCollection<LegendCell>();
	}

	public class LegendCell : ChartNamedElement
	{
		public string Text { get; set; }
		public LegendCellType CellType { get; set; }
		public ContentAlignment Alignment { get; set; }
	}

	public class Title : ChartNamedElement
	{
		public Font Font { get; set; }
		public string Text { get; set; }
	}

	public class Series : ChartNamedElement
	{
		public string ChartArea { get; set; }
		public string Legend { get; set; }
		public SeriesChartType ChartType { get; set; }
		public int BorderWidth { get; set; } = 1;
		public Color Color { get; set; }
		public DataPointCollection Points { get; } = new DataPointCollection();
	}

	public class DataPointCollection : Collection<DataPoint>
	{
		/// <summary>
		/// Returns the index of the new point.
		/// </summary>
		public int AddXY(double xValue, double yValue)
		{
			Add(new DataPoint { XValue = xValue, YValues = new[] { yValue } });
			return Count - 1;
		}
	}

	public class DataPoint
	{
		public double XValue { get; set; }
		public double[] YValues { get; set; }
		public string Label { get; set; }
		public object Tag { get; set; }
		public MarkerStyle MarkerStyle { get; set; }
		public int MarkerSize { get; set; }
		public Color MarkerColor { get; set; }
		public Color MarkerBorderColor { get; set; }
		public int MarkerBorderWidth { get; set; }
	}

	public class HitTestResult
	{
		public ChartElementType ChartElementType { get; set; }
		public Series Series { get; set; }
		public int PointIndex { get; set; } = -1;
	}

	public class ToolTipEventArgs : EventArgs
	{
		public HitTestResult HitTestResult { get; set; }
		public string Text { get; set; }
	}
}
