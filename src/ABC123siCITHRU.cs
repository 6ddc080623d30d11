/*
 * Draws a price-panel overlay from a CCI(20) on the chart's own bars and a second 10-minute
 * series. Each primary bar does four things: it plots an EMA colored by its slope, colors bars and
 * draws zone markers from CCI strength, and tints the background by CCI trend. It also finds swing
 * highs and lows after strong-CCI runs, joins lower highs or higher lows with rays, and projects
 * the newest ray forward as an entry marker. All state lives in fields that carry from one
 * OnBarUpdate call to the next, so the order of the blocks inside OnBarUpdate matters.
 * Secondary-series updates only draw arrows at extreme CCI readings.
 */
#region Using declarations
using System;
using System.Collections.Generic;    // for List methods
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Core.FloatingPoint;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.DrawingTools;
#endregion

//This namespace holds Indicators in this folder and is required. Do not change it.
namespace NinjaTrader.NinjaScript.Indicators.OBVIVAN
{
	/// <summary>
	/// Holds all detection state as instance fields, so the indicator relies on bars arriving in
	/// order, one call per closed bar.
	/// </summary>
	public class ABC123siCITHRU : Indicator
	{		
		#region Variable
		//**************
        public CCI sCCI;    
		/// <summary>
		/// Built in DataLoaded on the primary series. The CCI decides bar colors, swings and the
		/// trend background. Only the sign of this MACD's main line is used, and it picks the
		/// candle outline color.
		/// </summary>
		public MACD sMACD;	
		
		private bool bDisplayBackground = true;
		/// <summary>
		/// Percent opacity for every tinted background. It is divided by 100, so the default 5
		/// gives a brush opacity of 0.05.
		/// </summary>
		private int nBackgroundOpacity = 5;
		
		/// <summary>
		/// Number of consecutive bars on the new side of zero before the background trend flips.
		/// Fade-colored bars are shown until then.
		/// </summary>
		private int nSensitivity = 10; // implied trend strength.
		
		private Brush eBuyBackground = Brushes.Green;
	    private Brush eSellBackground = Brushes.Red;
		private Brush eFadeBackground = Brushes.Yellow;
		
		/// <summary>
		/// The two trend flags are kept mutually exclusive. The counts hold consecutive bars with
		/// CCI above zero (up) or at or below zero (down), and each count is reset by the other
		/// side.
		/// </summary>
		bool bUptrend = false;
        bool bDownTrend = false;
        int nUpTrendCount = 0;
        int nDownTrendCount = 0;
		
		private bool bDisplayBarColor = true;
		private bool bDisplayWickColor = true;
		
		private Brush eSellColor = Brushes.Blue;
		private Brush eBuyColor = Brushes.Orange;
		private Brush eLowEnergyColor = Brushes.Silver;
		
		private bool bDisplayMarker = true;
		private int nMarkerEnergy = 4;
		/// <summary>
		/// Width, in bars extending to the right, of the zone-of-interest rectangle.
		/// </summary>
		private int nRectangleBoxLength = 5;		
		private int nZoneOfInterestOpacity = 10;
		
		/// <summary>
		/// Recomputed on every bar while imbalance display is on. They only gate the rectangle
		/// drawing on that same bar.
		/// </summary>
		private bool bTopImbalance = false;
		private bool bBottomImbalance = false;	
		
		private double dBottomImbalanceSize = 0.0;
		private double dTopImbalanceSize = 0.0;
		
		private Brush eImbalanceUp = Brushes.Ivory;
		private Brush eDownImbalance = Brushes.Gray;
		
	 	/// <summary>
	 	/// Used for swing dots, swing-bar recoloring, rays and zone rectangles in their direction.
	 	/// </summary>
	 	private Brush pUptrendCandleColor = Brushes.Olive;
		private Brush pDowntrendCandleColor = Brushes.Fuchsia;
		
		private bool bDisplayDot = true;
		private bool bDisplayRay = true;
		private int nRayLineThickness = 2;
		/// <summary>
		/// Upper limit of the cycling ray tag number. It sets how many rays per direction stay on
		/// the chart.
		/// </summary>
		private int nRayLineCount = 1;
		
		/// <summary>
		/// Shared by both directions. It counts strong-CCI bars since the last low-energy bar, so a
		/// zone marker is drawn only on the first strong bar after one.
		/// </summary>
		int nBarCount = 0;
		/// <summary>
		/// ATR over MarkerEnergy bars. Half of it gives the height of each zone rectangle.
		/// </summary>
		double dATRPointSize = 0.0;
		
		private bool bDisplayEntry = true;
		private Brush pEntryMarkerColor = Brushes.Gold;
		private bool bPlayCrossoverSound = true;
		private int nImbalanceOpacity = 50;
		
		private double dEMA20 = 0.0;
		private double dEMA20Old = 0.0;
		private bool bTradePointTrigger = false;
		private bool bTradePointTrigger0 = false;
		
		/// <summary>
		/// Ray1 is the newest swing and Ray2 the one before it. The up side starts at 0, so no
		/// swing high can be lower and the first one draws no ray.
		/// </summary>
		private double dRay1UpPrice = 0.0;
		private double dRay2UpPrice = 0.0;
		
		private double dRay1DownPrice = 0.0;
		private double dRay2DownPrice = double.MaxValue; // no earlier swing low yet, so the first one draws no ray
		
		/// <summary>
		/// Bar times are stored rather than indexes. Bars.GetBar turns them back into bar numbers
		/// for the slope.
		/// </summary>
		private DateTime tRay1UpTime;
		private DateTime tRay2UpTime;
		
		private DateTime tRay1DownTime;
		private DateTime tRay2DownTime;
		
		/// <summary>
		/// Cycle from 1 to RayLineCount and are then reset. Tags repeat, and a repeated tag
		/// replaces the older ray.
		/// </summary>
		int nUpRayCount = 0;
		int nDownRayCount = 0;
		
		/// <summary>
		/// Run-length flags. The first strong bar sets Solid1 and the second sets Solid2, so Solid1
		/// &amp;&amp; Solid2 means at least two consecutive strong bars.
		/// </summary>
		bool bUpSolid2 = false;
		bool bUpSolid1 = false;
		bool bUpSolid0 = false;
		
		bool bDownSolid2 = false;
		bool bDownSolid1 = false;
		bool bDownSolid0 = false;
		
		/// <summary>
		/// At most one is true, because activating one clears the other. That side's projection
		/// runs on every later bar until the opposite side draws a ray.
		/// </summary>
		bool bUpSlopeActivated = false;
		bool bDownSlopeActivated = false;
		
		/// <summary>
		/// Anchor bar index and price of the older swing of the newest ray. dSlopeRate is shared by
		/// both directions, which is safe here because only the active side reads it.
		/// </summary>
		int nRayUp1X = 0;
		double dRayUp1Y = 0.0;
		double dSlopeRate = 0.0;
		int nRayDown1X = 0;
		double dRayDown1Y = 0.0;
		
		/// <summary>
		/// Set when a ray is created and cleared after the next bar plays the alert, so each new
		/// ray sounds once.
		/// </summary>
		int nSoundCount = 0;
		bool bDisplayImbalance = false;
		bool bDisplayEntryBackground = false;
		bool bDisplayArrow = true;
		
		private bool bDisplayCrossoverLine = true;
		private Brush eCrossoverLineLong = Brushes.Fuchsia;
		private Brush eCrossoverLineShort = Brushes.Olive;
		private DashStyleHelper eCrossoverLineStyle = DashStyleHelper.Solid;
		private int nCrossoverLineWidth = 2;
		/// <summary>
		/// EMA period used both for the crossover line value and for its slope coloring.
		/// </summary>
		private int nColorSwitchStrength = 21;
		
		#endregion
		
	
		/// <summary>
		/// SetDefaults registers the one plot and default sound paths. Configure adds the second
		/// series and applies the user's line style. DataLoaded builds the CCI and MACD.
		/// </summary>
		protected override void OnStateChange()
		{
			if (State == State.SetDefaults)
			{
				Description									= "Enter the description for your new custom Indicator here.";
				Name										= "ABC123siCITHRU";
				// Each bar is processed once, after it closes, so index [0] is the finished bar
				// and every counter advances once per bar.
				Calculate									= Calculate.OnBarClose;
				IsOverlay									= true;
				DisplayInDataBox							= true;
				DrawOnPricePanel							= true;
				PaintPriceMarkers							= true;
				ScaleJustification							= NinjaTrader.Gui.Chart.ScaleJustification.Right;
				//Disable this property if your indicator requires custom values that cumulate with each new market data event. 
				//See Help Guide for additional information.
				IsSuspendedWhileInactive					= true;
				
				BuySoundFile = NinjaTrader.Core.Globals.InstallDir + @"\sounds\ABC123Tradersounds\BuySignal.wav";
				SellSoundFile = NinjaTrader.Core.Globals.InstallDir + @"\sounds\ABC123Tradersounds\SellSignal.wav";
				
				// Plot 0, exposed as the CrossoverLine series and colored bar by bar through
				// PlotBrushes.
				AddPlot(new Stroke(Brushes.Blue, DashStyleHelper.Solid, 1), PlotStyle.Line, "CrossoverLine");
			}
			else if (State == State.Configure)
			{
				// Becomes BarsArray[1]. Its updates arrive with BarsInProgress == 1 and only drive
				// the extreme-CCI arrows.
				AddDataSeries(BarsPeriodType.Minute, 10);
                // Applied in Configure because user property values are not yet in place during
                // SetDefaults.
                Plots[0].Width = nCrossoverLineWidth;
				Plots[0].DashStyleHelper = eCrossoverLineStyle;
                
			}
			else if (State == State.DataLoaded)
			{
				sCCI = CCI(20);
                sMACD = MACD(12,26,9); 
			}
		}

		/// <summary>
		/// The projection of the current ray runs first, using the slope from earlier bars. Swing
		/// detection follows and may start a new ray, which is first projected on the next bar.
		/// </summary>
		protected override void OnBarUpdate()
		{
			if (BarsInProgress == 0)
            {
				if (DisplayCrossoverLine && CurrentBar > 1 && BarsInProgress == 0)
				{
					// A rising EMA gives the long color, while a flat or falling one gives the
					// short color. For example, 101.2 against 101.0 is bullish.
					if (EMA(nColorSwitchStrength)[0] > EMA(nColorSwitchStrength)[1])
					{
						PlotBrushes[0][0] = CrossoverLineLong; //bullish
					}
					else
					{
						PlotBrushes[0][0] = CrossoverLineShort; //bearish
					}
					CrossoverLine[0] = EMA(nColorSwitchStrength)[0];
				}
				
				// ***************************** 
				// Upward imbalance Ray and Dot
				if (bUpSlopeActivated && CurrentBar > 5)
                {
					if(bDisplayEntryBackground)
					{
						BackBrush = eBuyBackground;
			
						// Predefined WPF brushes are frozen and cannot take an Opacity change, so
						// a clone is tinted. It is then frozen so the chart can render it from
						// another thread.
						Brush brushBack = BackBrush.Clone();
			
						brushBack.Opacity = nBackgroundOpacity / 100.0;
			
						brushBack.Freeze(); 
			
						BackBrush = brushBack;
					}
					
					// nSoundCount is non-zero only on the bar after a ray was drawn. Clearing it
					// here keeps the alert from repeating.
					if(bPlayCrossoverSound && nSoundCount > 0)
					{
						PlaySound(BuySoundFile);
						nSoundCount = 0;
					}
					
					DrawPoint(nRayUp1X, dRayUp1Y, dSlopeRate, 0);
				}
				
				// ***************************** 
				// Downward imbalance Ray and Dot
				if (bDownSlopeActivated && CurrentBar > 5)
                {
					DrawPoint(nRayDown1X, dRayDown1Y, dSlopeRate, 1);
					
					if(bDisplayEntryBackground)
					{
						BackBrush = eSellBackground;
			
						Brush brushBack = BackBrush.Clone();
			
						brushBack.Opacity = nBackgroundOpacity / 100.0;
			
						brushBack.Freeze(); 
			
						BackBrush = brushBack;
					}
						
					if(bPlayCrossoverSound && nSoundCount > 0)
					{
						PlaySound(SellSoundFile);
						nSoundCount = 0;
					}
				}
				
				// ***************************** 
				if (CurrentBar == 0)
				{
					 tRay1UpTime = Time[0];
					 tRay2UpTime = Time[0];
					
					 tRay1DownTime = Time[0];
					 tRay2DownTime = Time[0];
				}
				
				// ***************************** 
				if (CurrentBar > 1)
                {
					dEMA20 = EMA(20)[0];
					dEMA20Old = EMA(20)[1];
				
					double myrange = High[0] - Low[0];
					
					double OpenPoints = (Open[0] - Low[0]) / myrange;
					double ClosePoints = (Close[0] - Low[0]) / myrange;
					double TopPoints = (High[0] - Open[0]) / myrange;
					double BottomPoints = (High[0] - Close[0]) / myrange;
				
					double dPercent = 0.45;
					
					bTradePointTrigger = bTradePointTrigger0;
					
					if(dEMA20 < dEMA20Old)
					{
						if(OpenPoints >= dPercent && ClosePoints >= dPercent)
						{
							 bTradePointTrigger0 = true;
						}
						else
						{
							 bTradePointTrigger0 = false;
						}
					}
					else
					{
						if(TopPoints >= dPercent && BottomPoints >= dPercent)
						{
							bTradePointTrigger = true;
						}
						else
						{
							bTradePointTrigger = false;
						}
					}
				} 
				
                // Recomputed on every bar, even when no marker is drawn.
                dATRPointSize = ATR(nMarkerEnergy)[0];
				
				// ***************************** 
				if (DisplayImbalance && CurrentBar > 2)
                {			
                   // The middle bar opens at or above the low two bars ago and closes at or below
                   // the current high.
                   if(Low[2] <= Open[1] && High[0] >= Close[1])
					{
						bTopImbalance = true;
					}
					else
					{
						 bTopImbalance = false;
					}								
					
					// Positive only when the current high is below the low two bars ago. For
					// example, a low of 105 and a high of 102 give a 3-point gap.
					dTopImbalanceSize = Low[2] - High[0];
					if(bTopImbalance && dTopImbalanceSize > 0)
					{
						// Covers the gap from the previous bar to the current one, between Low[2]
						// and High[0].
						Draw.Rectangle(this, CurrentBar.ToString(), false,1, Low[2],0, High[0], eDownImbalance, eDownImbalance, nImbalanceOpacity);
					}
					// ----------
					
					
					if(High[2] >= Open[1] && Low[0] <= Close[1])
					{
						bBottomImbalance = true;
					}
					else
					{
						 bBottomImbalance = false;
					}								
					
					dBottomImbalanceSize = Low[0] - High[2];
					if(bBottomImbalance && dBottomImbalanceSize > 0)
					{
						Draw.Rectangle(this, CurrentBar.ToString(), false, 1, Low[0], 0, High[2], eImbalanceUp, eImbalanceUp, nImbalanceOpacity);
					}
			  } 
			  
			// ***************************** 
			if (CurrentBar <= 1)
			{
				if(sCCI[0] > 0)
				{
					bUptrend = true;
					bDownTrend = false;
					
					nUpTrendCount = nSensitivity;
                    nDownTrendCount = 0;
				}
				else
				{
					bUptrend = false;
                    bDownTrend = true;
                    
					nUpTrendCount = 0;
                    nDownTrendCount = nSensitivity;
				}
			}
			else
            {  													
				// The outline follows the MACD sign. A MACD of exactly 0 gets the sell color.
				if(DisplayWickColor)
				{
					if(sMACD[0] > 0)
					{
						CandleOutlineBrushes[0] = eBuyColor;
					}
					else
					{
						CandleOutlineBrushes[0] = eSellColor;
					}	
				}
				
			// ***************************** 
			// up
			if (sCCI[0] > 0)
            {
				// A strong bar. It is buy-colored and counted toward a swing run.
				if (sCCI[0] >= 100)
                {
					nBarCount++;
					
					if (DisplayBarColor)
					{
						BarBrushes[0] = eBuyColor;
					}
					
					if (nBarCount == 1 && DisplayMarker)
                    { 
					  Draw.Line(this, "bLine" + CurrentBar.ToString(), 0,Low[0], -2, Low[0], eBuyColor);
                      // Zone below the first strong bar's low. It is half an ATR tall and
                      // RectangleBoxLength bars wide into the future; a 4.0 ATR gives a 2.0-point
                      // box.
                      Draw.Rectangle(this,"bRect" + CurrentBar.ToString() ,false, 0,Low[0], -nRectangleBoxLength, Low[0]-dATRPointSize/2.0, pUptrendCandleColor, pUptrendCandleColor, nZoneOfInterestOpacity); 
                    }

					// Solid0 is set first, so the first branch below is skipped. Then Solid1 or
					// Solid2 is set depending on how many strong bars came before.
					bUpSolid0 = true;
					if (!bUpSolid0)
                    {
					   bUpSolid0 = true;
                    }
                    else if (!bUpSolid1 && bUpSolid0)
                    {
                       bUpSolid1 = true;
                    }
                    else if (bUpSolid1 && bUpSolid0)
                    {
                       bUpSolid2 = true;
                    } 
	 	         }
                 else
                 {
                 	if (DisplayBarColor)
                 	{
                 		BarBrushes[0] = eLowEnergyColor;
                 	}
                    nBarCount = 0;

	 			    // A run of two or more strong bars just ended. The previous bar, the last
	 			    // strong one, becomes the swing high.
	 			    if (bUpSolid2 && bUpSolid1)
                    {
						if(DisplayDot)
						{
							Draw.Dot(this, "pUpDot" + CurrentBar.ToString(), false, 1, High[1], pUptrendCandleColor);
						}
						if (DisplayBarColor)
						{
							BarBrushes[1] = pUptrendCandleColor;
						}
						
						dRay1UpPrice = High[1];
						tRay1UpTime = Time[1];
						
						// Only a lower high than the previous swing high makes a ray. For example,
						// a swing at 98 after one at 100 qualifies, but one at 101 does not.
						if(dRay1UpPrice < dRay2UpPrice)
						{
							nUpRayCount++;
							
							if(DisplayRay)
							{
								// The tag number repeats, so with RayLineCount 2 the tags run 1,
								// 2, 1, 2 and only the last two up rays remain.
								Draw.Ray(this, "dRayUp"+nUpRayCount.ToString(), tRay2UpTime, dRay2UpPrice, tRay1UpTime, dRay1UpPrice, pUptrendCandleColor, DashStyleHelper.Solid, nRayLineThickness);
							}
							
							//Calculate Slope 
							nRayUp1X = Bars.GetBar(tRay2UpTime);
							dRayUp1Y = dRay2UpPrice;
							int nRayUp2X = Bars.GetBar(tRay1UpTime);
							double dRayUp2Y = dRay1UpPrice;
							
							// Slope in price per bar between the two swings. For example, 100 at
							// bar 50 and 98 at bar 60 give -0.2.
							dSlopeRate = SetSlope(nRayUp1X, dRayUp1Y, nRayUp2X, dRayUp2Y);
							
							bUpSlopeActivated = true;
							bDownSlopeActivated = false;
					
							nSoundCount++;
						}
						
						// Wraps the counter once it reaches RayLineCount. With the default of 1,
						// every new up ray replaces the last one.
						if(nUpRayCount == nRayLineCount)
						{
							nUpRayCount = 0;
						}
						
						// The new swing becomes the reference whether or not a ray was drawn, so
						// each swing is compared only with the one directly before it.
						dRay2UpPrice = dRay1UpPrice;
						
						tRay2UpTime = tRay1UpTime;
						
						//First time true flip to false
						bTradePointTrigger = false;
					}
					
					// The up run flags are cleared only on a low-energy up bar. A jump straight to
					// negative CCI leaves them set.
					bUpSolid0 = false;
					bUpSolid1 = false;
					bUpSolid2 = false;
                  }
	 			  
	 			// Any positive-CCI bar restarts the down count and extends the up count used by
	 			// the fade logic below.
	 			nDownTrendCount = 0;
	 			nUpTrendCount ++;
				
				// The trend background is skipped while entry background is on, so the active-ray
				// tint set above is not overwritten.
				if(DisplayBackground && !DisplayEntryBackground)
				{				
					if (bUptrend)
					{
						BackBrush = eBuyBackground;
				
						Brush brushBack = BackBrush.Clone();
			
						brushBack.Opacity = nBackgroundOpacity / 100.0;
			
						brushBack.Freeze(); 
			
						BackBrush = brushBack;
					}
					else if (nUpTrendCount < nSensitivity-1 && !bUptrend)
                    {
						BackBrush = eFadeBackground;
					
						Brush brushBack = BackBrush.Clone();
			
						brushBack.Opacity = nBackgroundOpacity / 100.0;
			
						brushBack.Freeze(); 
			
						BackBrush = brushBack;
                    }
                    else
                    {
						// Switches the trend to up. Later positive bars take the first branch
						// until a down flip happens.
						bUptrend = true;
                        bDownTrend = false;
						
						BackBrush = eBuyBackground;
			
						Brush brushBack = BackBrush.Clone();
			
						brushBack.Opacity = nBackgroundOpacity / 100.0;
			
						brushBack.Freeze(); 
			
						BackBrush = brushBack;
						
                    }
				}
				
				}    				
				
			// ***************************** 
			else
			{
				// Strong down bar (CCI at or below -100), the mirror of the up side.
				if (sCCI[0] <= -100)
                {
					nBarCount++;
					if (DisplayBarColor)
					{
						BarBrushes[0] = eSellColor;
					}
					
					if(nBarCount == 1 && DisplayMarker)
                    {
					  Draw.Line(this, "bLine" + CurrentBar.ToString(), 0, High[0], -2, High[0], eSellColor);
                      // Zone above the first strong bar's high, extending half an ATR upward.
                      Draw.Rectangle(this, "bRect" + CurrentBar.ToString() ,false, 0, High[0], -nRectangleBoxLength, High[0]+dATRPointSize/2.0, pDowntrendCandleColor, pDowntrendCandleColor, nZoneOfInterestOpacity); 
                    }
					
					bDownSolid0 = true;
					if (!bDownSolid0)
                    {
					   bDownSolid0 = true;
                    }
                    else if (!bDownSolid1 && bDownSolid0)
                    {
                       bDownSolid1 = true;
                    }
                    else if (bDownSolid1 && bDownSolid0)
                    {
                       bDownSolid2 = true;
                    }
	 			 }
				 else
                 {
                 	if (DisplayBarColor)
                 	{
                 		BarBrushes[0] = eLowEnergyColor;
                 	}
                     nBarCount = 0;

	 			    // A run of two or more strong down bars just ended. The previous bar's low
	 			    // becomes the swing low.
	 			    if (bDownSolid2 && bDownSolid1)
                    {
						if(DisplayDot)
						{
							Draw.Dot(this, "DndSid" + CurrentBar.ToString(), false, 1, Low[1], pDowntrendCandleColor);
						}
						if (DisplayBarColor)
						{
							BarBrushes[1] = pDowntrendCandleColor;
						}
						
						dRay1DownPrice = Low[1];
						tRay1DownTime = Time[1];

						// Only a higher low than the previous swing low draws a ray. The MaxValue
						// start makes the first swing low only a reference.
						if(dRay1DownPrice > dRay2DownPrice)
						{
							nDownRayCount++;
							
							if(DisplayRay)
							{
								Draw.Ray(this, "dRayDown"+nDownRayCount.ToString(), tRay2DownTime, dRay2DownPrice, tRay1DownTime, dRay1DownPrice, pDowntrendCandleColor, DashStyleHelper.Solid, nRayLineThickness);
							}
							
							//Calculate Slope 
							nRayDown1X = Bars.GetBar(tRay2DownTime);
							dRayDown1Y = dRay2DownPrice;
							int nRayDown2X = Bars.GetBar(tRay1DownTime);
							double dRayDown2Y = dRay1DownPrice;
							
							dSlopeRate = SetSlope(nRayDown1X, dRayDown1Y, nRayDown2X, dRayDown2Y);
							
							bDownSlopeActivated = true;
							bUpSlopeActivated = false;
					
							nSoundCount++;
						}
						// Wraps the down tag counter in the same way as the up side.
						if(nDownRayCount == nRayLineCount)
						{
							nDownRayCount = 0;
						}
						dRay2DownPrice = dRay1DownPrice;
						
						tRay2DownTime = tRay1DownTime;
						
						//First time true flip to false
						bTradePointTrigger = false;
					}
					
					bDownSolid0 = false;
					bDownSolid1 = false;
					bDownSolid2 = false;
                  }
					
				// Any CCI at or below zero extends the down count and restarts the up count.
				nDownTrendCount ++;
				nUpTrendCount = 0;
				
				if(DisplayBackground && !DisplayEntryBackground)
				{		
					if (bDownTrend)
					{
						BackBrush = eSellBackground;
						
						Brush brushBack = BackBrush.Clone();
			
						brushBack.Opacity = nBackgroundOpacity / 100.0;
			
						brushBack.Freeze(); 
			
						BackBrush = brushBack;
					}
					else if (nDownTrendCount < nSensitivity-1 && !bDownTrend)
                    {
						BackBrush = eFadeBackground;
           				Brush brushBack = BackBrush.Clone();
			
						brushBack.Opacity = nBackgroundOpacity / 100.0;
			
						brushBack.Freeze(); 
			
						BackBrush = brushBack;
                    }
                    else
                    {
						// Switches the trend to down.
						bUptrend = false;
                        bDownTrend = true;
						
						BackBrush = eSellBackground;
			
						Brush brushBack = BackBrush.Clone();
			
						brushBack.Opacity = nBackgroundOpacity / 100.0;
			
						brushBack.Freeze(); 
			
						BackBrush = brushBack;
                    }
				}
				}
			}
		}
		
		// Runs for the 10-minute series. Arrows mark its CCI(20) below -300 (up arrow) or above 300
		// (down arrow) at that series' bar time.
		if(BarsInProgress == 1 && DisplayArrow)
		{
			// During this call Time, Low and High refer to the 10-minute bar. Tags use that
			// series' bar number, so each of its bars keeps its own arrow.
			if(CCI(BarsArray[1], 20)[0] < -300)
			{
				Draw.ArrowUp(this, "ArrowUp" + CurrentBar.ToString(), false,Time[0], Low[0], Brushes.Green);
			}
			if(CCI(BarsArray[1], 20)[0] > 300)
			{
				Draw.ArrowDown(this, "ArrowDown" + CurrentBar.ToString(), false, Time[0],High[0], Brushes.Red);
			}
		}
		}
		
		/// <summary>
		/// Rise over run in price per bar, with X taken as bar numbers. For example, (98 - 100) /
		/// (60 - 50) = -0.2.
		/// </summary>
		public double SetSlope(int nX1, double dY1, int nX2, double dY2)
        {
			return (dY2 - dY1) / (nX2 - nX1);
		}

		/// <summary>
		/// Extends the active ray from its older swing to the current bar. Fixed tags keep one
		/// entry dot and line per direction, moved forward on each call.
		/// </summary>
		public void DrawPoint(int nStartX, double dStartY, double dSlopeRate, int nDirection)
        {
			// Start price plus slope times the bars elapsed. For example, with a start of 100 at
			// bar 50 and a slope of -0.2, bar 65 gives 97.
			double dCandlePointY = (dStartY + (dSlopeRate * (CurrentBar - nStartX)));
						
			if(DisplayEntry)
			{
				if(nDirection == 0)
				{
					// Direction 0 (up) uses the t0/Ta tags and direction 1 uses t1/Tb. Redrawing
					// replaces the previous bar's marker.
					Draw.Dot(this, "t0", true, 0, dCandlePointY, pEntryMarkerColor);
				    // The line runs from the current bar to five bars into the future at the
				    // projected price.
				    Draw.Line(this, "Ta", 0,dCandlePointY, -5, dCandlePointY, pEntryMarkerColor);
				}
				else
				{
					Draw.Dot(this, "t1", true, 0, dCandlePointY, pEntryMarkerColor);
					Draw.Line(this, "Tb", 0,dCandlePointY, -5, dCandlePointY, pEntryMarkerColor);				
				}
			}
		}
		
		#region Properties	
	    [Display(Name="Display Background", Description="", Order=-1, GroupName="Background")]
        public bool DisplayBackground
        {
            get { return bDisplayBackground; }
            set { bDisplayBackground = value; }
        }
		
		/// <summary>
		/// Values below 1 are raised to 1. The value is used as a percentage of full opacity.
		/// </summary>
		[Display(ResourceType=typeof(Custom.Resource), Name = "Background Opacity (0 - 100)", Order = 0,  GroupName = "Background")]
  		public int BackgroundOpacity { get { return nBackgroundOpacity; } set { nBackgroundOpacity = Math.Max(1, value); }  }	

		/// <summary>
		/// Clamped to at least 1. At 1, Sensitivity-1 is 0, so the trend flips on the first bar of
		/// the other side.
		/// </summary>
		[Display(ResourceType=typeof(Custom.Resource), Name="Sensitivity", Order=1,  GroupName="Background")]
  		public int Sensitivity { get { return nSensitivity; } set { nSensitivity = Math.Max(1, value); }  }	
		
		/// <summary>
		/// Brushes are excluded from XML saving. The hidden string twin below stores them instead.
		/// </summary>
		[XmlIgnore]
        [Display(Name="Buy Color", Description="", Order=2, GroupName="Background")]
        public Brush BuyBackground
		{
			get {return eBuyBackground;}
			set {eBuyBackground = value;}
		}
		
		/// <summary>
		/// Hidden from the property grid. It converts the brush to and from text so the workspace
		/// can save it.
		/// </summary>
		[Browsable(false)]
	    public string BuyBackgroundSerialize
	    {
	        get { return Serialize.BrushToString(eBuyBackground); }
	        set { eBuyBackground = Serialize.StringToBrush(value); }
	    }
		
		[XmlIgnore]
        [Display(Name="Sell Color", Description="", Order=3, GroupName="Background")]
        public Brush SellBackground
		{
			get {return eSellBackground;}
			set {eSellBackground = value;}
		}
		
		[Browsable(false)]
	    public string SellBackgroundSerialize
	    {
	        get { return Serialize.BrushToString(eSellBackground); }
	        set { eSellBackground = Serialize.StringToBrush(value); }
	    }
		
		[XmlIgnore]
        [Display(Name="Fade Color", Description="", Order=4, GroupName="Background")]
        public Brush FadeBackground
		{
			get {return eFadeBackground;}
			set {eFadeBackground = value;}
		}
		
		[Browsable(false)]
	    public string FadeBackgroundSerialize
	    {
	        get { return Serialize.BrushToString(eFadeBackground); }
	        set { eFadeBackground = Serialize.StringToBrush(value); }
	    }

		//Bar Parameters
		[Display(Name="Display Bar Color", Description="", Order=0, GroupName="Bar Parameters")]
        public bool DisplayBarColor
        {
            get { return bDisplayBarColor; }
            set { bDisplayBarColor = value; }
        }
		
		[Display(Name="Display Wick Color", Description="", Order=1, GroupName="Bar Parameters")]
        public bool DisplayWickColor
        {
            get { return bDisplayWickColor; }
            set { bDisplayWickColor = value; }
        }
		
		[XmlIgnore]
        [Display(Name="Sell Color", Description="", Order=3, GroupName="Bar Parameters")]
        public Brush SellColor
		{
			get {return eSellColor;}
			set {eSellColor = value;}
		}
		
		[Browsable(false)]
	    public string SellColorSerialize
	    {
	        get { return Serialize.BrushToString(eSellColor); }
	        set { eSellColor = Serialize.StringToBrush(value); }
	    }
		
		[XmlIgnore]
        [Display(Name="Buy Color", Description="", Order=2, GroupName="Bar Parameters")]
        public Brush BuyColor
		{
			get {return eBuyColor;}
			set {eBuyColor = value;}
		}
		
		[Browsable(false)]
	    public string BuyColorSerialize
	    {
	        get { return Serialize.BrushToString(eBuyColor); }
	        set { eBuyColor = Serialize.StringToBrush(value); }
	    }
		
		[XmlIgnore]
        [Display(Name="Low Energy Color", Description="", Order=2, GroupName="Bar Parameters")]
        public Brush LowEnergyColor
		{
			get {return eLowEnergyColor;}
			set {eLowEnergyColor = value;}
		}
		
		[Browsable(false)]
	    public string LowEnergyColorSerialize
	    {
	        get { return Serialize.BrushToString(eLowEnergyColor); }
	        set { eLowEnergyColor = Serialize.StringToBrush(value); }
	    }
		
		//Zone of Interest
		[Display(Name="Display Marker", Description="", Order=0, GroupName="Zone of Interest")]
        public bool DisplayMarker
        {
            get { return bDisplayMarker; }
            set { bDisplayMarker = value; }
        }
  		
		/// <summary>
		/// ATR period used for the zone rectangle height, clamped to at least 1.
		/// </summary>
		[Display(ResourceType=typeof(Custom.Resource), Name = "Marker Energy", Order = 1,  GroupName = "Zone of Interest")]
  		public int MarkerEnergy { get { return nMarkerEnergy; } set { nMarkerEnergy = Math.Max(1, value); }  }	
		
		/// <summary>
		/// Clamped to at least 1 bar, so the zone always reaches at least one bar to the right.
		/// </summary>
		[Display(ResourceType=typeof(Custom.Resource), Name = "Box Length", Order = 2,  GroupName = "Zone of Interest")]
  		public int RectangleBoxLength { get { return nRectangleBoxLength; } set { nRectangleBoxLength = Math.Max(1, value); }  }	
		
		[Display(ResourceType=typeof(Custom.Resource), Name = "Marker Opacity (0 - 100)", Order = 3,  GroupName = "Zone of Interest")]
  		public int ZoneOfInterestOpacity { get { return nZoneOfInterestOpacity; } set { nZoneOfInterestOpacity = Math.Max(1, value); }  }	
		
		//Imbalance
		[Display(Name="Display Imbalance", Description="", Order=1, GroupName="Imbalance")]
        public bool DisplayImbalance
        {
            get { return bDisplayImbalance; }
            set { bDisplayImbalance = value; }
        }
		
		[XmlIgnore]	
        [Display(Name="Upward Imbalance", Description="", Order=2, GroupName="Imbalance")]
        public Brush ImbalanceUp
		{
			get {return eImbalanceUp;}
			set {eImbalanceUp = value;}
		}
		
		[Browsable(false)]
	    public string ImbalanceUpSerialize
	    {
	        get { return Serialize.BrushToString(eImbalanceUp); }
	        set { eImbalanceUp = Serialize.StringToBrush(value); }
	    }

		[XmlIgnore]	
        [Display(Name="Downward Imbalance", Description="", Order=3, GroupName="Imbalance")]
        public Brush DownImbalance
		{
			get {return eDownImbalance;}
			set {eDownImbalance = value;}
		}
		
		[Browsable(false)]
	    public string DownImbalanceSerialize
	    {
	        get { return Serialize.BrushToString(eDownImbalance); }
	        set { eDownImbalance = Serialize.StringToBrush(value); }
	    }
		
		/// <summary>
		/// Passed straight to Draw.Rectangle as the imbalance area opacity, with a minimum of 1.
		/// </summary>
		[Display(ResourceType=typeof(Custom.Resource), Name = "Imbalance Opacity (0 - 100)", Order = 4,  GroupName = "Imbalance")]
  		public int ImbalanceOpacity { get { return nImbalanceOpacity; } set { nImbalanceOpacity = Math.Max(1, value); }  }	
		
		[XmlIgnore]	
        [Display(ResourceType=typeof(Custom.Resource), Name="Uptrend Candle Color", Order=1, GroupName="Ray/Dot/Candle Parameters")]
        public Brush UptrendCandleColor
		{
			get {return pUptrendCandleColor;}
			set {pUptrendCandleColor = value;}
		}
		
		[Browsable(false)]
	    public string pUptrendCandleColorSerialize
	    {
	        get { return Serialize.BrushToString(pUptrendCandleColor); }
	        set { pUptrendCandleColor = Serialize.StringToBrush(value); }
	    }

		[XmlIgnore]	
        [Display(ResourceType=typeof(Custom.Resource), Name="Downtrend Candle Color", Order=2, GroupName="Ray/Dot/Candle Parameters")]
        public Brush DowntrendCandleColor
		{
			get {return pDowntrendCandleColor;}
			set {pDowntrendCandleColor = value;}
		}
		
		[Browsable(false)]
	    public string pDowntrendCandleColorSerialize
	    {
	        get { return Serialize.BrushToString(pDowntrendCandleColor); }
	        set { pDowntrendCandleColor = Serialize.StringToBrush(value); }
	    }

		[Display(Name="Display Dot", Description="", Order=5, GroupName="Ray/Dot/Candle Parameters")]
        public bool DisplayDot
        {
            get { return bDisplayDot; }
            set { bDisplayDot = value; }
        }

		[Display(Name="Display Ray", Description="", Order=6, GroupName="Ray/Dot/Candle Parameters")]
        public bool DisplayRay
        {
            get { return bDisplayRay; }
            set { bDisplayRay = value; }
        }
		
		[Display(ResourceType=typeof(Custom.Resource), Name = "Ray Thickness", Order = 7,  GroupName = "Ray/Dot/Candle Parameters")]
  		public int RayLineThickness { get { return nRayLineThickness; } set { nRayLineThickness = Math.Max(1, value); }  }	
		
		/// <summary>
		/// Clamped to at least 1, because the ray tag counter must reach it to wrap.
		/// </summary>
		[Display(ResourceType=typeof(Custom.Resource), Name = "Line Count", Order = 7,  GroupName = "Ray/Dot/Candle Parameters")]
  		public int RayLineCount { get { return nRayLineCount; } set { nRayLineCount = Math.Max(1, value); }  }	
		
		//Entry
		[Display(Name="Display Entry", Description="", Order=0, GroupName="Entry")]
        public bool DisplayEntry
        {
            get { return bDisplayEntry; }
            set { bDisplayEntry = value; }
        }	
		
		[XmlIgnore]	
        [Display(ResourceType=typeof(Custom.Resource), Name="Entry Marker Color", Order=1, GroupName="Entry")]
        public Brush EntryMarkerColor
		{
			get {return pEntryMarkerColor;}
			set {pEntryMarkerColor = value;}
		}
		
		[Browsable(false)]
	    public string pEntryMarkerColorSerialize
	    {
	        get { return Serialize.BrushToString(pEntryMarkerColor); }
	        set { pEntryMarkerColor = Serialize.StringToBrush(value); }
	    }

		[Display(Name="Play Alert Sound", Description="", Order=2, GroupName="Entry")]
        public bool PlayCrossoverSound
        {
            get { return bPlayCrossoverSound; }
            set { bPlayCrossoverSound = value; }
        }
		
		/// <summary>
		/// Full path of the wave file played on the bar after an up ray appears. The default points
		/// inside the platform's install folder.
		/// </summary>
		[PropertyEditor("NinjaTrader.Gui.Tools.FilePathPicker", Filter = "Wav Files (*.wav)|*.wav")]
		[Display(Name = "Buy Alert sound", Order = 3, GroupName = "Entry")]
		public string BuySoundFile { get; set; }
		
		[PropertyEditor("NinjaTrader.Gui.Tools.FilePathPicker", Filter = "Wav Files (*.wav)|*.wav")]
		[Display(Name = "Sell Alert sound", Order = 4, GroupName = "Entry")]
		public string SellSoundFile { get; set; }
		
		/// <summary>
		/// When on, the background follows the active ray direction instead of the CCI trend.
		/// </summary>
		[Display(Name="Display Entry Background", Description="", Order=2, GroupName="Entry")]
        public bool DisplayEntryBackground
        {
            get { return bDisplayEntryBackground; }
            set { bDisplayEntryBackground = value; }
        }	
		
		//Extreme Energy
		[Display(Name="Display Arrow", Description="", Order=1, GroupName="Extreme Energy")]
        public bool DisplayArrow
        {
            get { return bDisplayArrow; }
            set { bDisplayArrow = value; }
        }	

		[Display(ResourceType=typeof(Custom.Resource), Name="Display Crossover", Order=0, GroupName="Crossover")]
        public bool DisplayCrossoverLine
        {
            get { return bDisplayCrossoverLine; }
            set { bDisplayCrossoverLine = value; }
        }
		
		[XmlIgnore]
		[Display(Name="Crossover Color Long ", Description="", Order=1, GroupName="Crossover")]
		public Brush CrossoverLineLong
		{
			get { return eCrossoverLineLong; }
			set { eCrossoverLineLong = value; }
		}
		
		[Browsable(false)]
	    public string eCrossoverLineLongSerialize
	    {
	        get { return Serialize.BrushToString(eCrossoverLineLong); }
	        set { eCrossoverLineLong = Serialize.StringToBrush(value); }
	    }

		[XmlIgnore]
		[Display(Name="Crossover Color Short", Description="", Order=2, GroupName="Crossover")]
		public Brush CrossoverLineShort
		{
			get { return eCrossoverLineShort; }
			set { eCrossoverLineShort = value; }
		}
		
		[Browsable(false)]
	    public string eCrossoverLineShortSerialize
	    {
	        get { return Serialize.BrushToString(eCrossoverLineShort); }
	        set { eCrossoverLineShort = Serialize.StringToBrush(value); }
	    }
		
		[Display(ResourceType=typeof(Custom.Resource), Name = "Crossover Style", Order=3, GroupName="Crossover")]
        public DashStyleHelper CrossoverLineStyle
        {
            get { return eCrossoverLineStyle; }
            set { eCrossoverLineStyle = value; }
        }

		[Display(Name = "Crossover Width", Order = 4, GroupName = "Crossover")]
  		public int CrossoverLineWidth { get { return nCrossoverLineWidth; } set { nCrossoverLineWidth = Math.Max(1, value); }  }	
		
		/// <summary>
		/// Read on every primary bar as the EMA period for the crossover line and its color.
		/// </summary>
		[Display(ResourceType=typeof(Custom.Resource), Name="Color Change Strength", Order=7, GroupName="Color Change Strength")]
        public int ColorSwitchStrength
        {
            get { return nColorSwitchStrength; }
            set { nColorSwitchStrength = value; }
        }
		
		/// <summary>
		/// The plotted EMA values, stored in plot 0's series.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public Series<double> CrossoverLine
		{
			get { return Values[0]; }
		}
		
		#endregion
	}
}
