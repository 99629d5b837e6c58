/*
 * Draws one measurement series as a banded bitmap and shows it as the control's stretched
 * background, placing a transparent PictureBox over each point to carry a tooltip and forward
 * clicks. Callers set the series name, the good and bad limit pairs and the values, then call
 * UpdateDialog. UpdateDialog runs GenerateTestGraphic to paint red, yellow and green bands, limit
 * labels and colored circles, and SaveBitmap to write the image to a temp file. That file stays
 * open through the loaded image until DeleteBitmap disposes the image and deletes the file, which
 * happens before each new save and on Dispose. Scale state set during drawing feeds the coordinate
 * helpers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;


/// <summary>
/// Test-TestGraph for CServiceTestGraph
/// </summary>
class CServiceTestGraph : UserControl
{

	# region variables
	private string m_SeriesName;
	private double[] m_valsY;
	/// <summary>
	/// Each limit array is read by UpdateDialog as [0] = lower and [1] = upper.
	/// </summary>
	private double[] m_LimitsYGood;
	private double[] m_LimitsYBad;

	/// <summary>
	/// The values double as indices into m_bBrushes, so their order must match how the constructor
	/// fills that array.
	/// </summary>
	private enum eBrushes
	{
		eBrushRed,
		eBrushYellow,
		eBrushGreen
	};
	private EventHandler m_ClickEventHandler;

	Color cGreen, cYellow, cRed;

	Brush[] m_bBrushes;
	private string m_BitmapName;
	/// <summary>
	/// Circle radius in pixels; circles are drawn 2 * radius wide and high.
	/// </summary>
	private static int m_RadiusPixel = 5;

	/// <summary>
	/// The radius expressed in value units, computed lazily; -1 marks it stale after the resolution
	/// changes.
	/// </summary>
	private double m_dRadiusRange;
	/// <summary>
	/// Pixels per value unit, set on each drawing from the bitmap height.
	/// </summary>
	private double m_dYResolution;
	private double m_yHighVal;
	private double m_yLowVal;

	/// <summary>
	/// Left x of each drawn point, filled during GenerateTestGraphic.
	/// </summary>
	private int[] m_valsX;
	private ToolTip m_ToolTip;
	# endregion

	public CServiceTestGraph()
	{
		bool bGraphInitialized = false;

		try
		{
            m_valsY = null;
            m_valsX = null;
            m_ClickEventHandler = null;
            m_BitmapName = String.Empty;
            m_dYResolution = 1.0;
            m_dRadiusRange = -1.0;


            cGreen = Color.FromArgb(128, 255, 128);
            cYellow = Color.FromArgb(255, 255, 192);
            cRed = Color.FromArgb(255, 128, 128);

            m_bBrushes = new Brush[3];
            m_bBrushes[(int)eBrushes.eBrushRed] = new SolidBrush(cRed);
            m_bBrushes[(int)eBrushes.eBrushYellow] = new SolidBrush(cYellow);
            m_bBrushes[(int)eBrushes.eBrushGreen] = new SolidBrush(cGreen);



            InitializeComponent();

            bGraphInitialized = true;
		}

        finally
        {
            // If brush creation or InitializeComponent throws, the half-built control is disposed
            // here and the exception still leaves the constructor.
            if (!(bGraphInitialized))
                base.Dispose(true);
        }

	}

	protected override void Dispose(bool disposing)
	{
        if (disposing)
        {
            try
            {
                // Runs before base disposal so the temp file is removed. DeleteBitmap swallows its
                // own errors, and base.Dispose runs regardless.
                DeleteBitmap();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        else
        {
            base.Dispose(false);
        }
	}

	public void UpdateDialog()
	{
		String strRet = null;
		Size sizeBm =  this.Size;

		// Requires SetLimits to have supplied two-element arrays, each [lower, upper]; the bitmap
		// takes the control's current size.
		strRet = this.GenerateTestGraphic(sizeBm, m_LimitsYGood[0], m_LimitsYGood[1], m_LimitsYBad[0], m_LimitsYBad[1], m_valsY);

		// Image.FromFile keeps the file open while the image lives, which is why DeleteBitmap
		// disposes the background before deleting the file.
		this.BackgroundImage = Image.FromFile(strRet);
    }

    public void ShowControls(bool bShow)
    {
        // The control ends up visible whatever its previous state was.
        this.Visible = false;

        for (int i = (this.Controls.Count - 1); i >= 0; i--)
        {
            this.Controls[i].Visible = bShow;
        }

        this.Visible = true;
    }

    public void SetClickDelegate(EventHandler EventHandler)
    {
        m_ClickEventHandler = EventHandler;
    }

    public void SetSeriesName(String sSeriesName)
    {
        m_SeriesName = sSeriesName;
    }

    public String GetSeriesName()
    {
        return m_SeriesName;
    }

    public void SetValY(Double[] valsY)
    {
        m_valsY = valsY;
    }

    public void SetLimits(Double[] aLimitsYGood, Double[] aLimitsYBad)
    {
        m_LimitsYGood = aLimitsYGood;
        m_LimitsYBad = aLimitsYBad;
    }



    #region Helperfunctions

    protected void InitializeComponent()
    {
        m_ToolTip = new ToolTip();
        this.SuspendLayout();
        // m_ToolTip
        m_ToolTip.AutoPopDelay = 5000;
        m_ToolTip.InitialDelay = 300;
        m_ToolTip.ReshowDelay = 100;
        m_ToolTip.ShowAlways = true;
        // CServiceTestGraph
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
        this.Name = "TestGraph";
        this.Size = new System.Drawing.Size(310, 150);
        this.ResumeLayout(false);
    }

    protected void DeleteBitmap()
    {
        try
        {
            // Nothing is deleted until a bitmap has been saved once, and every error, such as a
            // locked file, is ignored.
            if (!(string.IsNullOrEmpty(m_BitmapName)))
            {
                if (this.BackgroundImage != null)
                {
                    IDisposable dI = this.BackgroundImage as IDisposable;
                    if (dI != null)
                        dI.Dispose();
                    this.BackgroundImage = null;
                }

                File.Delete(m_BitmapName);
            }

        }
        catch (Exception)
        {
        }
    }

    protected String SaveBitmap(Bitmap bm)
    {
        string strRet = null;

        // Deletes the previous image file first. It then creates a temp file and tries to rename
        // it with a .png suffix; if the rename fails, the bare temp name is used.
        DeleteBitmap();

        strRet = Path.GetTempFileName();

        m_BitmapName = strRet + ".png";
        try
        {
            File.Move(strRet, m_BitmapName);
        }
        catch (Exception)
        {
            m_BitmapName = strRet;
        }

        try
        {
            // Save errors are swallowed, so the returned path can name the empty file that
            // GetTempFileName created.
            bm.Save(m_BitmapName);
        }

        catch (Exception)
        { }
        return m_BitmapName;
    }

    protected int GetYPosToScreen(Double yStartVal, Double yVal)
    {
        int iRet = GetYPosToScreen(yStartVal, yVal, false);
        return iRet;
    }

    /// <summary>
    /// Converts the value distance below yStartVal into pixels, rounding half up by adding 0.5 and
    /// truncating. Example: at 1.38 px per unit, start 104.35 and value 100 give 4.35 * 1.38 + 0.5
    /// = 6.5, so 6. With bReduceHalfResolution the result moves up by the radius, so a circle drawn
    /// from that top edge is centered on the value.
    /// </summary>
    protected int GetYPosToScreen(Double yStartVal, Double yVal, bool bReduceHalfResolution)
    {
        double dblRet;

        double dblCorrectRange = 0;

        if (true == bReduceHalfResolution)
        {
            if (m_dRadiusRange < 0)
            {
                // An int divided by a double gives a double; recomputed after GenerateTestGraphic
                // resets the cache to -1.
                m_dRadiusRange = m_RadiusPixel / m_dYResolution;
            }

            dblCorrectRange = m_dRadiusRange;

        }

        dblRet = (yStartVal - yVal - dblCorrectRange) * m_dYResolution;
        dblRet += 0.5;	// to round correctly
        int iRet = (int)dblRet;
        return iRet;
    }


    protected Double GetScreenPosToYValD(int yPosScreen)
    {
        // Reverse of GetYPosToScreen, measured from m_yHighVal and without rounding; meaningful
        // only after a graphic has been generated.
        Double dRet = m_yHighVal - ((double)yPosScreen / m_dYResolution);
        return dRet;
    }

    protected double GetMinMax(Boolean bMax, Double[] valsY)
    {
        int iRet, ix;
        double v;
        double[] lvalsY = null;


        // Null or empty input throws ArgumentException, so callers must check first, as
        // GenerateTestGraphic does.
        if (null == valsY || valsY.Length == 0)
        {
            throw new ArgumentException("Fehlender Parameter");
        }


        iRet = 0;
        ix = 0;
        lvalsY = valsY;

        for (int i = 0; i < lvalsY.Length; i++)
        {
            v = lvalsY[i];

            if (bMax)
            {
                // The strict comparison keeps the first index among equal extremes.
                if (v > valsY[iRet])
                {
                    iRet = ix;
                }
            }
            else
            {
                if (v < valsY[iRet])
                {
                    iRet = ix;
                }
            }

            ix++;
        }

        return valsY[iRet];
    }

    protected double GetMinArray(Double[] valsY)
    {
        double ret = GetMinMax(false, valsY);
        return ret;
    }

    protected double GetMaxArray(Double[] valsY)
    {
        double ret = GetMinMax(true, valsY);
        return ret;
    }

    protected int GetBrushForPoint(Double val, double minGood, double maxGood, double minBad, double maxBad)
    {
        eBrushes eRet = eBrushes.eBrushGreen;

        // Bad limits are tested first. With good 40..60 and bad 20..80: 50 is green, 70 yellow and
        // 90 red.
        if (val < minBad || val > maxBad)
        {
            eRet = eBrushes.eBrushRed;
        }
        else if (val < minGood || val > maxGood)
        {
            eRet = eBrushes.eBrushYellow;
        }

        int iRet = (int)eRet;
        return iRet;
    }

    protected String GenerateTestGraphic(Size bmSize,
                             double minGood,
                             double maxGood,
                             double minBad,
                             double maxBad,
                             double[] vals)
    {
        int iHeight;
        Bitmap bm = null;
        Graphics g = null;

        Brush bOrange = null;
        Brush bRed = null;
        Brush bGreen = null;

        int iHeightOrange;
        int iHeightRed;
        int iHeightOrange2;
        int iHeightRed2;

        int iWidthTestSpot;
        int i;
        int iQBm;
        String csRet = null;
        double dValMin;
        double dValMax;

        double ymin;
        double ymax;
        double dRealValRange;

        double dblWork;



        double dVal;
        double[] lvals;

        int yVal;
        int iX;
        int iPixCorrect = -12;

        Pen blackPen = null;

        // Without values, only a white bitmap is saved.
        bm = new Bitmap(bmSize.Width, bmSize.Height);

        g = Graphics.FromImage(bm);
        g.Clear(Color.White);


        if (null != vals && vals.Length > 0)
        {
            bRed = m_bBrushes[(int)(eBrushes.eBrushRed)];
            bOrange = m_bBrushes[(int)(eBrushes.eBrushYellow)];
            bGreen = m_bBrushes[(int)eBrushes.eBrushGreen];
            blackPen = new Pen(Color.Black, 3);

            dValMin = GetMinArray(vals);
            dValMax = GetMaxArray(vals);

            // get max value
            if (dValMax > maxBad)
                dblWork = dValMax;
            else
                dblWork = maxBad;

            ymax = dblWork;

            // get min value
            if (dValMin < minBad)
                dblWork = dValMin;
            else
                dblWork = minBad;

            ymin = dblWork;

            dRealValRange = ymax - ymin;

            // Example: a range of 0..100 gives newRange ≈ 108.7. A height of 150 then gives ≈ 1.38
            // px per unit, and each 4.35-unit margin becomes ≈ 6 px.
            double newRange = (dRealValRange * 100.0) / 92;	// lower and upper 4 % will be left blank

            m_dYResolution = bmSize.Height / newRange;
            m_dRadiusRange = -1; // to reinitialize calcutaion in GetYPosToScreen

            // The margins are split evenly above and below, so the used range fills the middle
            // 92%.
            ymax += ((newRange - dRealValRange) / 2.0);
            m_yHighVal = ymax;

            ymin -= ((newRange - dRealValRange) / 2.0);
            m_yLowVal = ymin;

            // Five band heights from the top: red above maxBad, yellow down to maxGood, green down
            // to minGood, yellow down to minBad, red below. Each is rounded separately, so their
            // sum can differ from the height by a few pixels.
            iHeightRed = GetYPosToScreen(ymax, maxBad);
            iHeightRed2 = GetYPosToScreen(minBad, ymin);

            iHeightOrange = GetYPosToScreen(maxBad, maxGood);
            iHeightOrange2 = GetYPosToScreen(minGood, minBad);
            iHeight = GetYPosToScreen(maxGood, minGood);

            yVal = 0;

            g.FillRectangle(bRed, 0, yVal, this.Size.Width, iHeightRed);
            yVal += iHeightRed;
            g.FillRectangle(bOrange, 0, yVal, this.Size.Width, iHeightOrange);
            yVal += iHeightOrange;
            g.FillRectangle(bGreen, 0, yVal, this.Size.Width, iHeight);
            yVal += iHeight;
            g.FillRectangle(bOrange, 0, yVal, this.Size.Width, iHeightOrange2);
            yVal += iHeightOrange2;
            g.FillRectangle(bRed, 0, yVal, this.Size.Width, iHeightRed2);
            yVal += iHeightRed2;

            // limit text
            iX = -12;
            // Each limit's text is placed 12 px above its line.
            iPixCorrect = GetYPosToScreen(ymax, maxBad) + iX;
            this.DrawString(g, 1, iPixCorrect, String.Format("{0:0.000}", maxBad), 8);

            iPixCorrect = GetYPosToScreen(ymax, maxGood) + iX;
            this.DrawString(g, 1, iPixCorrect, String.Format("{0:0.000}", maxGood), 8);

            iPixCorrect = GetYPosToScreen(ymax, minGood) + iX;
            this.DrawString(g, 1, iPixCorrect, String.Format("{0:0.000}", minGood), 8);

            iPixCorrect = GetYPosToScreen(ymax, minBad) + iX;
            this.DrawString(g, 1, iPixCorrect, String.Format("{0:0.000}", minBad), 8);


            // show vals in graph
            m_valsX = new int[vals.Length];
            // Equal slots per point: width 310 with 5 points gives 62-px slots at x 31, 93, 155
            // and so on. With more points than pixels, the slot width is 0 and every point stacks
            // at x 0.
            iWidthTestSpot = bmSize.Width / vals.Length;
            int iHiPointX = iWidthTestSpot / 2;
            i = 0;

            lvals = vals;
            foreach (double d in lvals)
            {
                dVal = d;
                yVal = GetYPosToScreen(ymax, dVal, true);
                m_valsX[i] = iHiPointX + (i * iWidthTestSpot);

                iQBm = m_RadiusPixel * 2;

                Brush bBrush = m_bBrushes[GetBrushForPoint(dVal, minGood, maxGood, minBad, maxBad)];

                // x is the circle's left edge and yVal its top edge after the radius shift.
                g.FillEllipse(bBrush, m_valsX[i], yVal, iQBm, iQBm);
                g.DrawEllipse(blackPen, m_valsX[i], yVal, iQBm, iQBm);

                // Point numbers start at 1, matching the box names and tooltip text.
                this.GenerateButton(i + 1, dVal, m_valsX[i], yVal, iQBm, iQBm);

                i++;
            }
        }

        // Saved even when no values were drawn.
        csRet = SaveBitmap(bm);


        return csRet;
    }

    /// <summary>
    /// Reuses an existing PictureBox by name; its position, size and tooltip text are updated.
    /// </summary>
    protected void GenerateButton(int iMessPoint, double val, int x, int y, int width, int height)
    {
        PictureBox pb = null;
        string csName = null;
        string text = null;

        csName = "ToolTip_For_Point_" + iMessPoint;

        pb = null;

        // Boxes are kept across redraws and found by name; a control with that name that is not a
        // PictureBox would make the cast throw.
        if (this.Controls.ContainsKey(csName))
        {
            int i = this.Controls.IndexOfKey(csName);

            pb = (PictureBox)this.Controls[i];

            pb.Visible = false;
        }
        else
        {
            pb = new PictureBox();

            pb.Name = csName;
            pb.Tag = iMessPoint;
            pb.Visible = false;
            // The handler is attached only when the box is created, so reuse never stacks
            // handlers. Tag holds the 1-based point number.
            pb.Click += new System.EventHandler(this.ToolTipClicked);

            this.Controls.Add(pb);
            pb.Parent = this;
            Color col = Color.Transparent;
            pb.BackColor = col;
        }

        int x1;
        x1 = iMessPoint;
        text = "  TestNr: " + x1 + ", Messwert: " + String.Format("{0:0.000}", val);
        this.m_ToolTip.SetToolTip(pb, text);

        Point p = new Point(x, y);
        pb.Location = p;
        Size s = new Size(width, height);
        pb.Size = s;

        pb.Visible = true;
    }

    protected void DrawString(Graphics g, int xPos, int yPos, String drawString, int iSizeText)
    {
        SolidBrush drawBrush = null;
        Font drawFont = null;

        drawFont = new System.Drawing.Font("Arial", iSizeText);
        drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);

        g.DrawString(drawString, drawFont, drawBrush, xPos, yPos);
    }

    #endregion

    #region Eventhandler

    protected void ToolTipClicked(Object sender, EventArgs args)
    {
        // Clicks are dropped when no delegate was set; the sender passed on is the clicked box.
        if (null != m_ClickEventHandler)
        {
            m_ClickEventHandler(sender, args);
        }
    }
    #endregion
}
