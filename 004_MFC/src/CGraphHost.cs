/*
 * Builds and drives a vertical stack of CServiceTestGraph controls inside one fill-docked
 * TableLayoutPanel, with a title label above each graph. IntializeComponent must run first. Every
 * later method finds the table again through GetTable by its fixed name and does nothing when it
 * is absent. AddSeries attaches a series name and limits to a graph by its position;
 * AddSeriesPointY and UpdateSeriesGraphic then reach that graph by series name through
 * GetGraphByName. The redraw methods hide each graph's point boxes before regenerating, so boxes
 * left over from an earlier, longer series stay hidden.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;


class CGraphHost : UserControl
{
	#region variables
	/// <summary>
	/// Key under which the table is found in Controls; GetTable works only while this matches the
	/// Name set in IntializeComponent.
	/// </summary>
	private static string m_csTableName = "myTableName";
	#endregion

	public CGraphHost()
	{
	}

	public void IntializeComponent(int nrGraphs, EventHandler clickEventHandler_ToolTipButton)
	{
		TableLayoutPanel tableLayoutPanel1 = null;
		Label label = null;



		// Share of the height left after the label rows, per graph: 4 graphs give 25% each. With 0
		// graphs the float division yields infinity, but the loop below then adds no rows.
		float nPercentRow = (float)(100.0 / (float) nrGraphs);

		tableLayoutPanel1 = new TableLayoutPanel();


		tableLayoutPanel1.SuspendLayout();
		this.SuspendLayout();

		// tableLayoutPanel1
		tableLayoutPanel1.Name = CGraphHost.m_csTableName;
		tableLayoutPanel1.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
        tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
		tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
		tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);

		tableLayoutPanel1.ColumnCount = 1;
		tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));


		// Two rows per graph: row 2i holds the label and row 2i+1 the graph. The 20-pixel absolute
		// label rows are sized first, and the percent rows split what remains.
		tableLayoutPanel1.RowCount = nrGraphs * 2;

		for (int i = 0; i < nrGraphs; i++)
		{
            label = new Label();
            label.AutoSize = true;
            label.Font = new Font("Microsoft Sans Serif", 12F,
                                  FontStyle.Bold, GraphicsUnit.Point,
                                  ((Byte)(0)));
            label.Location = new Point(3, 0);
            label.Name = "GraphLabel" + i;
            label.Size = new Size(58, 13);
            label.Text = "Label1";

            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			// Label and graph are added in this order, so Controls index 2i is label i and 2i+1 is
			// graph i, which AddSeries relies on.
			tableLayoutPanel1.Controls.Add(label, 0, i * 2);

            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, nPercentRow));
            CServiceTestGraph testGraph1 = new CServiceTestGraph();
            testGraph1.Name = "Graph" + i;
            testGraph1.Dock = DockStyle.Fill;
            // Every graph forwards clicks on its point boxes to this same handler, with the
            // clicked box as sender.
            testGraph1.SetClickDelegate(clickEventHandler_ToolTipButton);

            tableLayoutPanel1.Controls.Add(testGraph1, 0, i * 2 + 1);
		}

		tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.Dock = System.Windows.Forms.DockStyle.Fill;
		this.Controls.Add(tableLayoutPanel1);
		// Layout resumes only after all rows and controls exist, so the table is laid out once.
		tableLayoutPanel1.ResumeLayout(false);
		tableLayoutPanel1.PerformLayout();
		this.ResumeLayout(false);
	}

	#region Helperfunctions

	public void HideAllToolTipControls()
	{
		TableLayoutPanel tableLayoutPanel1 = null;

		tableLayoutPanel1 = GetTable();

		if (null == tableLayoutPanel1)
		{
			return;
		}

		// The table is hidden while its children change and shown again afterwards.
		tableLayoutPanel1.Visible = false;

        for (int i = 0; i < tableLayoutPanel1.Controls.Count; i++)
        {
            // Labels are also in Controls; the as-cast skips them.
            CServiceTestGraph crtl = tableLayoutPanel1.Controls[i] as CServiceTestGraph;

            if (null != crtl)
            {
                ((CServiceTestGraph)(crtl)).ShowControls(false);
            }
        }

        tableLayoutPanel1.Visible = true;
	}


	public void UpdateAllGraphics()
	{
		TableLayoutPanel tableLayoutPanel1 = null;

		tableLayoutPanel1 = GetTable();

		if (null == tableLayoutPanel1)
		{
			return;
		}

		tableLayoutPanel1.Visible = false;


        for (int i = 0; i < tableLayoutPanel1.Controls.Count; i++)
        {
            CServiceTestGraph crtl = tableLayoutPanel1.Controls[i] as CServiceTestGraph;

            if (null != crtl)
            {
                ((CServiceTestGraph)(crtl)).ShowControls(false);
                ((CServiceTestGraph)(crtl)).UpdateDialog();
            }
        }

        tableLayoutPanel1.Visible = true;
	}

	public void UpdateSeriesGraphic(String seriesName)
	{
		CServiceTestGraph ctrl = null;

		ctrl = GetGraphByName(seriesName);


        if (null != ctrl)
        {
            Object[] paras = {false};
            // Both calls go through CInvokationHelper.InvokeMethodCtrl, by method name with an
            // argument array, in the same order as UpdateAllGraphics: hide boxes, then redraw.
            CInvokationHelper.InvokeMethodCtrl(ctrl, "ShowControls", paras);

            Object[] paras2 = {};
            CInvokationHelper.InvokeMethodCtrl(ctrl, "UpdateDialog", paras2);
        }

    }

    public void AddSeries(int iGraphIdx, String sNameSeries, Double[] valsLimitsYGood, Double[] valsLimitsYBad)
    {
        TableLayoutPanel tableLayoutPanel1 = null;
        CServiceTestGraph ctrlTestGraph;
        int iTableControlIdx;
        Label ctrlLabel;

        ctrlTestGraph = null;
        tableLayoutPanel1 = GetTable();

        if (null == tableLayoutPanel1)
        {
            return;
        }

        // Maps graph position to control index: iGraphIdx 1 gives the label at 2 and the graph at
        // 3. If the graph slot lies beyond Count, the call is ignored silently.
        iTableControlIdx = iGraphIdx * 2;

        if (iTableControlIdx + 1 < tableLayoutPanel1.Controls.Count)
        {
            ctrlLabel = tableLayoutPanel1.Controls[iTableControlIdx] as Label;

            if (null != ctrlLabel)
            {
                ctrlLabel.Text = sNameSeries;
            }

            ctrlTestGraph = tableLayoutPanel1.Controls[iTableControlIdx + 1] as CServiceTestGraph;

            if (null != ctrlTestGraph)
            {
                // The series name becomes the lookup key for GetGraphByName, so of two graphs
                // given the same name only the earlier one is found by name.
                ctrlTestGraph.SetSeriesName(sNameSeries);
                ctrlTestGraph.SetLimits(valsLimitsYGood, valsLimitsYBad);
            }
        }

    }

    public void AddSeriesPointY(String sNameSeries, Double[] valsY)
    {
        CServiceTestGraph ctrlTestGraph = null;

        ctrlTestGraph = GetGraphByName(sNameSeries);

        if (null != ctrlTestGraph)
        {
            // Only stores the array; nothing is drawn until UpdateSeriesGraphic or
            // UpdateAllGraphics runs UpdateDialog.
            ctrlTestGraph.SetValY(valsY);
        }
    }

    protected void OnControlLoad(System.Object sender, EventArgs args)
    {
    }


    protected TableLayoutPanel GetTable()
    {
        TableLayoutPanel tableRet;

        // Returns null until IntializeComponent has added the table, which is what the early
        // returns in the other methods check for.
        if (!(this.Controls.ContainsKey(m_csTableName)))
        {
            tableRet = null;
        }
        else
        {
            tableRet = this.Controls[this.Controls.IndexOfKey(m_csTableName)] as TableLayoutPanel;
        }

        return tableRet;
    }

    protected CServiceTestGraph GetGraphByName(String sSeriesName)
    {
        CServiceTestGraph chtrlRet;
        CServiceTestGraph ctrl;
        TableLayoutPanel tableLayoutPanel1 = null;

        chtrlRet = null;
        tableLayoutPanel1 = GetTable();

        if (null != tableLayoutPanel1)
        {
            for (int i = 0; i < tableLayoutPanel1.Controls.Count; i++)
            {
                ctrl = tableLayoutPanel1.Controls[i] as CServiceTestGraph;

                // Plain string equality on the series name. Returns the first match in control
                // order, or null when nothing matches or the table is missing.
                if (null != ctrl && ctrl.GetSeriesName() == sSeriesName)
                {
                    return ctrl;
                }

            }
        }

        return null;
    }

    #endregion
}
