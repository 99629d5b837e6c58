/*
 * Wraps a chart with one chart area, one legend and one title in a user control and plots test
 * time against current and pressure state. Callers add named series and then push points, labels,
 * tooltips and markers by series name and point index. Most lookups go through the fixed
 * chart-area, legend and title names given to the elements built in intializeComponent. Tooltips
 * are built on demand from each point's Tag. A click on the legend sets m_bIsStopped, and from
 * then on both AddSeriesPointY overloads ignore new points.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms.DataVisualization.Charting;

/// <summary>
/// Selects one of the four axes of the single chart area; GetAxis maps each value to AxisX, AxisY,
/// AxisX2 or AxisY2.
/// </summary>
enum eTypeAxis
{
    eAxisX = 0,
    eAxisY,
    eAxisX2,
    eAxisY2,
};

class CChartHost : UserControl
{
    private Chart m_ChartControl = null;
    private string m_Caption;
    private Button m_btnStopCharting;
    private Legend m_Legend;
    /// <summary>
    /// Set to true only by a click on the legend and reset only in intializeComponent; while true,
    /// no new points are added.
    /// </summary>
    bool m_bIsStopped;

    /// <summary>
    /// These names link the elements: series refer to the area and legend by name, and GetAxis,
    /// GetChartArea and SetChartTitle look them up by name.
    /// </summary>
    private static string m_sChartName = "myChart";
    private static string m_sChartAreaName = "myChartArea";
    private static string m_sLegendNameMain = "mainLegend";
    private static string m_sUserControlName = "myChartHost";
    private static string m_sTitelName = "myTitle";


    /// <summary>
    /// If intializeComponent throws, the half-built control is disposed before the exception leaves
    /// the constructor.
    /// </summary>
    public CChartHost()
    {
        bool bSuccess = false;
      try
      {

        intializeComponent();
        bSuccess = true;

      }
      finally
      {
        if (!bSuccess)
        {
            this.Dispose(true);
        }
      }

    }

    public Chart GetChartCtrl()
    {
        Chart rc = m_ChartControl;
        return rc;
    }

    public ChartArea GetChartArea()
    {
        ChartArea rc = m_ChartControl.ChartAreas[m_sChartAreaName];
        return rc;
    }

    /// <summary>
    /// Call with true before adding many points and with false afterwards, so the chart redraws
    /// once rather than once per point.
    /// </summary>
    public void SuspendUpdates(bool bSuspend)
    {
        if (bSuspend)
            m_ChartControl.Series.SuspendUpdates();
        else
            m_ChartControl.Series.ResumeUpdates();
             
    }

    /// <summary>
    /// A name that isn't in the collection is ignored, so AddSeries can call this for series that
    /// don't exist yet.
    /// </summary>
    public void RemoveSeries(string sNameSeries)
    {
        Series series = null;

        try
        {
            series = m_ChartControl.Series[sNameSeries];
            if (series != null)
            {
                m_ChartControl.Series.Remove(series);
            }
        }
        catch (Exception e)
        {

        }

    }

	public void RemoveAllSeries() 
    {
        m_ChartControl.Series.Clear();
	}

	public void RemoveAllPoints()
    {
        foreach (Series series in m_ChartControl.Series)
        {
            series.Points.Clear();
        }
	}
    /// <summary>
    /// An existing series with the same name is removed first, so calling this again replaces that
    /// series and drops its points.
    /// </summary>
    public void AddSeries(string sNameSeries, Color color, SeriesChartType eSeriesType, int iBorderWith)
    {
        Series series = null;

        RemoveSeries(sNameSeries);
        
        series = new Series();

        series.ChartArea = m_sChartAreaName;
        series.Legend = m_sLegendNameMain;
        series.Name = sNameSeries;
        series.ChartType = eSeriesType;
        series.BorderWidth = iBorderWith;
        series.Color = color;

        m_ChartControl.Series.Add(series);
    }

    /// <summary>
    /// The Tag stores bPersistant, which ClearAxisSmartLabel reads to decide whether the label
    /// survives a clear.
    /// </summary>
    public void AddAxisSmartLabel(eTypeAxis eAxis, double from, double to, string label, int layer, LabelMarkStyle eMarkStyle, bool bPersistant)
    {
        CustomLabel custLabel = null;
        Axis axis = null;

        custLabel = null;

        axis = GetAxis(eAxis);
        if (axis != null)
        {
            custLabel = new CustomLabel(from, to, label, layer, eMarkStyle);
            custLabel.Tag = bPersistant;
            axis.CustomLabels.Add(custLabel);
        }

    }

    public void ClearAxisSmartLabel(eTypeAxis eAxis)
    {
        Axis axis = null;
        CustomLabel custLabel = null;

        axis = GetAxis(eAxis);
        if ((axis != null) && (axis.CustomLabels.Count > 0))
        {
            // The loop runs backwards so that removing an entry doesn't shift the labels it has
            // not yet checked.
            for (int i = axis.CustomLabels.Count - 1; i >= 0; i--)
            {
                custLabel = axis.CustomLabels[i];
                // Only labels added with bPersistant false are removed; the two pressure labels on
                // Y2 from intializeComponent stay.
                if ((bool)custLabel.Tag == false)
                {
                    axis.CustomLabels.Remove(custLabel);
                }
            }
        }
    }

	/// <summary>
	/// Returns the resolved index: with 5 points and PointIdx -1, the label goes on point 4 and 4
	/// is returned.
	/// </summary>
	public int AddSeriesPointLabel(string sNameSeries, int PointIdx, string pointLabel) 
    {
        Series series = null;
        
        try
	    {
	        series = m_ChartControl.Series[sNameSeries];

            // negative index means the last point
            if (PointIdx < 0)
                PointIdx = series.Points.Count - 1;

	        if ((series != null) && (PointIdx < series.Points.Count))
	        {
	            series.Points[PointIdx].Label = pointLabel;
	        }
	    }
        catch (Exception e)
	    {

	    }
        return PointIdx;
	}

    /// <summary>
    /// The tooltip text is kept in the point's Tag, which getToolTipText reads when the mouse
    /// hovers over the point.
    /// </summary>
    public int AddSeriesPointToolTip(string sNameSeries, int iPointIdx, string toolTip)
    {
        Series series;

        try
        {
            series = m_ChartControl.Series[sNameSeries];

            // negative index means the last point 
            if ( iPointIdx < 0 )
                iPointIdx = series.Points.Count-1;

            if ((series != null) && (iPointIdx < series.Points.Count))
            {
                series.Points[iPointIdx].Tag = toolTip;
            }
        }
        catch (Exception e)
        {

        }

        return iPointIdx;
    }

	/// <summary>
	/// A null or empty sToolTip leaves any existing Tag tooltip on the point unchanged.
	/// </summary>
	public void AddSeriesPointMarker(string sNameSeries, int PointIdx, MarkerStyle eMarkerStyle, int iMarkerSize, System.Drawing.Color color, System.Drawing.Color colorBorder, string sToolTip)
    {
        DataPoint pPoint = null;

        pPoint = GetDataPoint(sNameSeries, PointIdx);

        if (pPoint != null)
        {
            pPoint.MarkerStyle = eMarkerStyle;
            pPoint.MarkerSize = iMarkerSize;
            pPoint.MarkerColor = color;
            pPoint.MarkerBorderColor = colorBorder;
            // The marker border width is fixed at 1 pixel for every marker.
            pPoint.MarkerBorderWidth = 1;
            if (!string.IsNullOrEmpty(sToolTip))
            {
                pPoint.Tag = sToolTip;
            }
        }

    }

    /// <summary>
    /// Returns the new point's index, or -1 when charting was stopped or the point could not be
    /// added; an empty label or tooltip is simply not set.
    /// </summary>
    public int AddSeriesPointY(string sNameSeries, double X, double Y, string pointLabel, string toolTip)
    {
        int iPointIdx = -1;
        Series series = null;

        if (m_bIsStopped == false)
        {
            try
            {
                series = m_ChartControl.Series[sNameSeries];

                if (series != null)
                {
                    iPointIdx = series.Points.AddXY(X, Y);
                    if (!string.IsNullOrEmpty(pointLabel))
                    {
                        AddSeriesPointLabel(sNameSeries, iPointIdx, pointLabel);
                    }
                    if (!string.IsNullOrEmpty(toolTip))
                    {
                        AddSeriesPointToolTip(sNameSeries, iPointIdx, toolTip);
                    }
                }
            }
            catch (Exception e)
            {

            }
        }
        return iPointIdx;
    }

    /// <summary>
    /// Same as the overload above, but without a label or tooltip.
    /// </summary>
    public int AddSeriesPointY(string sNameSeries, double X, double Y)
    {
        Series series = null;
        int iPointIdx = -1;

        if (m_bIsStopped == false)
        {
            try
            {
                series = m_ChartControl.Series[sNameSeries];

                if (series != null)
                {
                    iPointIdx = series.Points.AddXY(X, Y);
                }
            }
            catch (Exception e)
            {

            }
        }
        return iPointIdx;
    }

    /// <summary>
    /// All values are in axis units; offset 0, width 500 and interval 1000 on X shade 0 to 500,
    /// 1000 to 1500, and so on.
    /// </summary>
    public void AddStripLine(eTypeAxis eAxis, Int32 iStartOffset, Int32 iWidth, Color color, Int32 iInterval)
    {
        StripLine stripLine = null;
        Axis axis = null;

        stripLine = null;

        axis = GetAxis(eAxis);
        if (axis != null)
        {

			stripLine = new StripLine();
			stripLine.BackColor = color;
			stripLine.IntervalOffset = iStartOffset;
			stripLine.StripWidth = iWidth;
			stripLine.Interval = iInterval;

			axis.StripLines.Add(stripLine);


        }
    }

    public void SetChartTitle(string title)
    {
        Title chartTitle = null;

        chartTitle = m_ChartControl.Titles[m_sTitelName];

        chartTitle.Text = title;
    }

    /// <summary>
    /// A null title changes nothing, not even the color; an empty title still sets the color and
    /// the 2-pixel line, which is how Y2 gets its blue line without a title.
    /// </summary>
    public void SetAxisParams(eTypeAxis eAxis, string axisTitle, System.Drawing.Color axisColor)
    {
        Axis axis = null;
        bool bChanged;

        axis = GetAxis(eAxis);
        bChanged = (axisTitle != null);
        if ((axis != null) && bChanged)
        {
			axis.LineWidth = 2;
			axis.Title = axisTitle;
			axis.LineColor = axisColor;
        }
    }

    public void SetAxisTitle(eTypeAxis eAxis, string axisTitle)
    {
        Color color = Color.Black;
        SetAxisParams(eAxis, axisTitle, color);
    }

    public void EnableAxis(eTypeAxis eAxis, bool bEnable)
    {
        Axis axis = null;

        axis = GetAxis(eAxis);
        if (axis != null)
        {
            AxisEnabled eAxisEnabled;

            if (bEnable)
                eAxisEnabled = AxisEnabled.True;
            else
                eAxisEnabled = AxisEnabled.False;

            axis.Enabled = eAxisEnabled;
        }
    }

    /// <summary>
    /// A negative idx selects the last point; an index past the end, or a missing series, returns
    /// null.
    /// </summary>
    public DataPoint GetDataPoint(string sNameSeries, int idx)  
    {
        Series series = null;

        try
        {
            series = m_ChartControl.Series[sNameSeries];

            if (series != null)
            {
                // negative means the last point
                if (idx < 0)
                    idx = series.Points.Count - 1;
                if (idx < series.Points.Count)
                    return series.Points[idx];
            }
        }
        catch (Exception e)
        {
        }

        return null;
    }

    /// <summary>
    /// Needs the chart area to be in ChartAreas already, which is why intializeComponent adds it
    /// before it sets up the axes; an unknown enum value returns null.
    /// </summary>
    protected Axis GetAxis(eTypeAxis eAxis)
    {
        Axis axis;
        ChartArea chartArea = null;

        axis = null;

        chartArea = m_ChartControl.ChartAreas[m_sChartAreaName];

        axis = null;
        switch (eAxis)
        {
        case eTypeAxis.eAxisX:
            axis = chartArea.AxisX;
            break;
        case eTypeAxis.eAxisY:
            axis = chartArea.AxisY;
            break;
        case eTypeAxis.eAxisX2:
            axis = chartArea.AxisX2;
            break;
        case eTypeAxis.eAxisY2:
            axis = chartArea.AxisY2;
            break;
        default:
            break;
        }

        return axis;
    }

	protected void getToolTipText(object sender, ToolTipEventArgs e)
	{
		if(e.HitTestResult.ChartElementType == ChartElementType.DataPoint)
		{
            string toolTip;
            DataPoint dataPoint;
            Series series = null;

            dataPoint = null;
            string tooltip = null;
            toolTip = null;


            string tempStr;
            double tempLabel;
            int iTimeMs;


            series = e.HitTestResult.Series;
            dataPoint = series.Points[e.HitTestResult.PointIndex];
            tooltip = dataPoint.Tag as string;
            // The time shown comes from the point index, not its X value: point index 4 is shown
            // as (4+1)*10 = 50 ms.
            iTimeMs = (e.HitTestResult.PointIndex+1)*10;
            toolTip = "Runtime " + iTimeMs.ToString() + " ms -> ";

            // A tooltip stored in the Tag takes priority over the default text for the series.
            if(!string.IsNullOrEmpty(tooltip))
            { 
                // the current point has a special defined tooltip text
                e.Text = toolTip + tooltip;
            }
            else if (series == m_ChartControl.Series[0])  // this is the plot band for anode current
            {
                tempLabel = dataPoint.YValues[0];
                e.Text = toolTip + tempLabel.ToString() + " mA";
            }
			else if(series == m_ChartControl.Series[1])
			{
                // Pressure is split at 600: a Y of 100 reads "Pressure DOWN", and a Y of 600 or
                // more reads "Pressure UP", matching the Y2 labels near 100 and 600.
                if(dataPoint.YValues[0] < 600)
                    tempStr = "Pressure DOWN";
                else
                    tempStr = "Pressure UP";

                e.Text = toolTip + tempStr;
			}


		}
	}

    protected void OnControlLoad(Object sender, EventArgs args)
    {
        
    }

    /// <summary>
    /// The order matters: the chart area must exist before SetAxisParams, EnableAxis and
    /// AddAxisSmartLabel look it up by name, and the legend and title must be added under the names
    /// that AddSeries and SetChartTitle use later.
    /// </summary>
    protected void intializeComponent()
    {
        ChartArea chartArea = null;
        LegendCell legendCell = null;
        Title chartTitle = null;
        LegendItem legendItem = null;

        chartTitle = null;

        m_Caption = "";
        
        m_bIsStopped = false;

        this.m_ChartControl = new System.Windows.Forms.DataVisualization.Charting.Chart();
        chartArea = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
        m_Legend = new System.Windows.Forms.DataVisualization.Charting.Legend();

        legendCell = new LegendCell();
        legendItem = new LegendItem();
        chartTitle = new Title();
        

        // Begin initialization
        m_ChartControl.SuppressExceptions = true;
        ((System.ComponentModel.ISupportInitialize)(this.m_ChartControl)).BeginInit();		
        this.SuspendLayout();

        // add a chart area
        chartArea.Name = m_sChartAreaName;
        this.m_ChartControl.ChartAreas.Add(chartArea);
        
        {
            Color axisColor;
            axisColor = Color.Black;
            SetAxisParams(eTypeAxis.eAxisX, "Test Time in msec", axisColor);
            chartArea.AxisX.Enabled = System.Windows.Forms.DataVisualization.Charting.AxisEnabled.Auto;
            chartArea.AxisX.MajorGrid.Enabled = false;
            // X starts at 0 with a major interval of 1000, so gridless ticks fall every 1000 ms of
            // test time.
            chartArea.AxisX.Interval = 1000;
            chartArea.AxisX.Minimum = 0;

            chartArea.AxisY.Enabled = AxisEnabled.Auto;

            axisColor = Color.Red;
            SetAxisParams(eTypeAxis.eAxisY, "Current in Milli Ampere", axisColor);

            axisColor = Color.Blue;
            SetAxisParams(eTypeAxis.eAxisY2, "", axisColor);

            EnableAxis(eTypeAxis.eAxisX2, false);

            // Both labels are persistent, so ClearAxisSmartLabel never removes them.
            AddAxisSmartLabel(eTypeAxis.eAxisY2, 80, 120, "No Pressure", 0, LabelMarkStyle.None, true);  // Low values correspond to Pressure Down
            AddAxisSmartLabel(eTypeAxis.eAxisY2, 580, 620, "FULL Pressure", 0, LabelMarkStyle.None, true);  // Hihgh values correspond to Pressure UP

        }
		// The chart raises this event for each hover and the handler fills in e.Text; the chart
		// stores no tooltip text of its own.
		this.m_ChartControl.GetToolTipText += new EventHandler<ToolTipEventArgs>(getToolTipText);


        m_Legend.Name = m_sLegendNameMain.ToString();
        m_Legend.Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Right;
        m_Legend.Alignment = StringAlignment.Near;
        Color backcolor = Color.FloralWhite;
        m_Legend.BackColor = backcolor;

		// legend to click
		legendCell.Name = "Stop charting";
		legendCell.Text = "Click legend\nto stop charting";
        legendCell.CellType = LegendCellType.Text;  
		legendCell.Alignment = ContentAlignment.MiddleCenter;

		// Create new legend item and add the cell
        legendItem.Cells.Add(legendCell);
        legendItem.Name = "Click to Stop";

        // The custom legend item holds only the text cell; clicking anywhere in the legend stops
        // charting, not just on this item.
        m_Legend.CustomItems.Add(legendItem);

        // Add custom legend item to chart
        m_ChartControl.Legends.Add(m_Legend);	


        // set chart title

        chartTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        chartTitle.Name = m_sTitelName;
        chartTitle.Text = "";

        // add the chart title
        m_ChartControl.Titles.Add(chartTitle);

        // Set Chart Host Position
        this.m_ChartControl.Location = new System.Drawing.Point(136, 4);
        this.m_ChartControl.Name = m_sChartName;
        this.m_ChartControl.Size = new System.Drawing.Size(738, 255);
        this.m_ChartControl.Text = m_sChartName;
        this.m_ChartControl.Dock = DockStyle.Fill;


        // These later assignments override the earlier name and location; with Dock set to Fill,
        // the control's size decides the chart bounds anyway.
        this.m_ChartControl.Location = new System.Drawing.Point(3, 3);
        this.m_ChartControl.Name = m_sUserControlName;
        this.m_ChartControl.TabIndex = 0;

        // connect charting widget to this user control
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.m_ChartControl);

        this.m_ChartControl.MouseDown += new MouseEventHandler(chart1_MouseDown);

        ((System.ComponentModel.ISupportInitialize)(this.m_ChartControl)).EndInit();
        this.ResumeLayout(false);
	}

	protected void chart1_MouseDown(object sender, MouseEventArgs args)
	{
        HitTestResult result = null;

        result = m_ChartControl.HitTest(args.X, args.Y);       

		// Both the legend background and its items count as hits, so any click inside the legend
		// sets the stop flag before the message box shows.
		if( (result.ChartElementType == ChartElementType.LegendArea) || (result.ChartElementType == ChartElementType.LegendItem) ) 
		{
            m_bIsStopped = true;
			MessageBox.Show(this,"Stop!");
		}
	}



} // class CChartHost
