/*
 * Draws a row of bar gauges, one per configured channel, and lets the user type new values for
 * output channels. SetParConfig must run first: it stores the ChartSettings, builds parallel
 * per-channel lists of raw values, converted values, cell rectangles and row-3 text, and then
 * allows painting. SetValues and SetRow3Value update those lists and repaint, and ParamChart_Paint
 * lays out the bars and footer cells and records the cell rectangles that the mouse handlers
 * hit-test. Clicking a painted value or percentage cell of an output channel opens a text box, and
 * Enter or the next click validates the text, converts it to a raw integer and raises
 * ChartParValueChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using RtuAdmin.App.IoScaling;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Properties;

namespace RtuAdmin.App
{
    public class ParamChart : UserControl
    {
        /// <summary>
        /// Static, so one flag is shared by every ParamChart instance: a double-click on any chart
        /// switches the extra readout for all of them.
        /// </summary>
        private static bool _showExtra = false;
        /// <summary>
        /// Channel configuration set by SetParConfig. A list index is the channel number for this
        /// list and for every parallel list below.
        /// </summary>
        private List<ChartSettings> _chartSettings;
        /// <summary>
        /// Paint draws nothing while this is false. The constructor clears it and SetParConfig sets
        /// it.
        /// </summary>
        private bool _controlInitialised;
        private bool _displayLeftHeader;
        /// <summary>
        /// Non-null only while an edit box is open. EndEnterParProcessing removes the box and
        /// clears this field.
        /// </summary>
        private TextBox _enterValueBox;
        /// <summary>
        /// Channel of the open edit box. CalculateRaw also reads it to pick the scaling entry.
        /// </summary>
        private int _enteredChannelNum;
        private List<double> _extraValues;
        /// <summary>
        /// Set when the edit box was opened over a percentage cell, so EndEnterParProcessing turns
        /// the typed percent into a raw value instead of using the text as raw.
        /// </summary>
        private bool _isValuePercent;                                 // true - Value or Percentage
        /// <summary>
        /// Percentage cells from the last paint, used for hit-testing. Only shared-axis painting
        /// writes them, so in separate-axis mode they stay empty and never match a click.
        /// </summary>
        private List<Rectangle> _percentRects;
        /// <summary>
        /// Values exactly as passed to SetValues or taken from InitValue. The value row shows them
        /// in shared-axis mode.
        /// </summary>
        private List<double> _rawValues;
        private List<Brush> _row3Brushes;
        private List<Rectangle> _row3Rects;
        private string _row3Title = "";
        private List<string> _row3Values;
        private List<IoScalingItem> _scaling; 
        /// <summary>
        /// When false, every bar uses one axis labelled from channel 0. When true, each bar draws
        /// its own axis from its own LowVal and HighVal.
        /// </summary>
        private bool _separateYAxis = false;
        private bool _showRow3;
        /// <summary>
        /// Raw values converted by CalculateTrueValue with each channel's Algorithm. These drive
        /// bar heights and the percentage row.
        /// </summary>
        private List<double> _trueValues;
        /// <summary>
        /// Value-row cells from the last paint. Clicks on these open a raw-value edit.
        /// </summary>
        private List<Rectangle> _valueRects;
        private readonly IContainer components = null;


        /// <summary>
        /// InitializeComponent hooks the paint and mouse handlers, and CustomInitialise then clears
        /// _controlInitialised so nothing is drawn until SetParConfig supplies channels.
        /// </summary>
        public ParamChart()
        {
            InitializeComponent();
            CustomInitialise();
        }

        /// <summary>
        /// Caption drawn to the left of the third footer row when ShowRow3 is on.
        /// </summary>
        public string Row3Title
        {
            get { return _row3Title; }
            set { _row3Title = value; }
        }

        /// <summary>
        /// Optional per-channel scaling, indexed by channel number. When it is set, CalcPercentage
        /// channels convert between raw and percent using the entry's MinValueInt and MaxValueInt
        /// instead of the fixed 0 to 32767 range.
        /// </summary>
        public List<IoScalingItem> Scaling { set { _scaling = value; } }

        public bool ShowExtra
        {
            get { return _showExtra; }
            set { _showExtra = value; }
        }

        /// <summary>
        /// Adds a third footer row. Paint then reserves 3 × 20 pixels below the bars instead of 2 ×
        /// 20.
        /// </summary>
        public bool ShowRow3
        {
            get { return _showRow3; }
            set { _showRow3 = value; }
        }

        /// <summary>
        /// Ends an open edit and must only run while _enterValueBox is set. Valid text raises
        /// ChartParValueChanged with the channel and a raw integer. Invalid text is dropped without
        /// an event. In both cases the box is removed and the control repaints.
        /// </summary>
        public void EndEnterParProcessing()
        {
            string parValue = _enterValueBox.Text;

            if (!_isValuePercent)
            {
                // Raw mode accepts digits only, from 0 up to PeakRaw for the channel's algorithm,
                // so the text can be passed to the event as an integer directly.
                if (IsValidParValue(parValue, _chartSettings[_enteredChannelNum].Algorithm))
                {
                    ChartParEventArgs e = new ChartParEventArgs();
                    
                    e.ParNumber = _enteredChannelNum;
                    e.ParValue = Convert.ToInt32(parValue);
                    OnChartParValueChanged(e);
                }

            }
            else
            {
                // Percent mode accepts 0 to 100. The value is mapped back to raw, for example 50
                // on an unscaled CalcPercentage channel gives 50 × 327.67 = 16383.5, truncated to
                // 16383.
                if (IsValidParValuePerc(parValue))
                {
                    ChartParEventArgs e = new ChartParEventArgs();
                    e.ParNumber = _enteredChannelNum;
                    e.ParValue = CalculateRaw(Convert.ToDouble(parValue), _chartSettings[_enteredChannelNum].Algorithm);
                    OnChartParValueChanged(e);
                }
            }
            // The box is removed after raising the event so that the handler runs while the edit
            // state is still intact. Clearing the field lets the next click open a new box.
            this.Controls.Remove(_enterValueBox);
            _enterValueBox = null;
            this.Refresh();
        }

        /// <summary>
        /// Replaces the whole configuration and rebuilds every per-channel list with one entry per
        /// ChartSettings, in the same order. Values start from each InitValue converted through the
        /// channel's algorithm, and rectangles start empty until the next paint fills them.
        /// </summary>
        public void SetParConfig(List<ChartSettings> ParChartConf, bool separateYAxis, bool DisplayLeftHead)
        {
            _separateYAxis = separateYAxis;
            _displayLeftHeader = DisplayLeftHead;
            _chartSettings = ParChartConf;
            _rawValues = new List<double>();
            _trueValues = new List<double>();
            _valueRects = new List<Rectangle>();
            _percentRects = new List<Rectangle>();
            _row3Rects = new List<Rectangle>();
            _row3Values = new List<string>();
            _row3Brushes = new List<Brush>();
            _extraValues = new List<double>();


            int i = 0;
            foreach (ChartSettings chart in _chartSettings)
            {
                _rawValues.Add(chart.InitValue);
                // The index is passed so that CalcPercentage with Scaling and the DivideBy
                // algorithms can look up this channel's entries.
                _trueValues.Add(CalculateTrueValue(chart.InitValue, chart.Algorithm, i));
                _valueRects.Add(new Rectangle());
                _percentRects.Add(new Rectangle());
                _row3Rects.Add(new Rectangle());
                _row3Values.Add("");
                _row3Brushes.Add(Brushes.Black);
                i++;
            }

            // Painting starts only from here, because Paint reads these lists without null checks.
            _controlInitialised = true;
            Invalidate();
        }

        /// <summary>
        /// Sets the third-row text and brush for one channel. A repaint happens only when the text
        /// changes, so a new brush with the same text is not stored.
        /// </summary>
        public void SetRow3Value(int chan, string value, Brush brush)
        {
            if (_row3Values[chan] != value)
            {
                _row3Values[chan] = value;
                _row3Brushes[chan] = brush;
                Refresh();
            }
        }

        /// <summary>
        /// Expects rawValues to hold at least as many entries as configured channels, in channel
        /// order. A channel is updated only when its converted value moves by more than
        /// ChangeThreshold. With a threshold of 0.5, a change from 40.0 to 40.4 is ignored and 40.0
        /// to 40.6 is stored, and an equal difference is also ignored. One Refresh covers all
        /// changed channels.
        /// </summary>
        public void SetValues(List<double> rawValues)
        {
            bool doRefresh = false;

            for (int i = 0; i < _rawValues.Count; i++)
            {
                double newTrueVal = CalculateTrueValue(rawValues[i], _chartSettings[i].Algorithm, i);

                // Comparing against the stored converted value, not the last received one, means
                // slow drift still triggers an update once it passes the threshold in total.
                if (Math.Abs(newTrueVal - _trueValues[i]) > _chartSettings[i].ChangeThreshold)
                {
                    _rawValues[i] = rawValues[i];
                    _trueValues[i] = CalculateTrueValue(rawValues[i], _chartSettings[i].Algorithm, i);

                    doRefresh = true;
                }
            }

            if (doRefresh)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Inverts the percentage conversion for the channel being edited. With Scaling set and
        /// MinValueInt 0 and MaxValueInt 4000, 25% gives 1000. Otherwise the percent is scaled to
        /// PeakRaw, so 100% gives 32767, or 65534 for CalcMxPercentage. The int cast truncates
        /// toward zero.
        /// </summary>
        private int CalculateRaw(double percent, ParAlgorithm alg)
        {
            if (alg == ParAlgorithm.CalcPercentage && _scaling != null)
            {
                IoScalingItem scale = _scaling[_enteredChannelNum];
                double diff = scale.MaxValueInt - scale.MinValueInt;
                return (int) (percent/100.0*diff + scale.MinValueInt);
            }

            return (int) (percent * (PeakRaw(alg)/100.0));
        }

        /// <summary>
        /// Shorthand that fixes the CalcInRange bounds at 0 to 100. Those bounds only affect
        /// CalcInRange.
        /// </summary>
        private double CalculateTrueValue(double raw, ParAlgorithm alg, int index)
        {
            return CalculateTrueValue(raw, 0.0, 100.0, alg, index);
        }

        /// <summary>
        /// Converts one raw reading according to alg. low and high are used only by CalcInRange,
        /// and index selects the Scaling entry or the ChartSettings for algorithms that need them.
        /// Algorithms without a case return 0.
        /// </summary>
        private double CalculateTrueValue(double raw, double low, double high, ParAlgorithm alg, int index)
        {
            // A raw value of exactly -100000.0 is shown as 0 under every algorithm.
            if (raw == -100000.0)
            {
                return 0;
            }

            switch (alg)
            {
                case ParAlgorithm.None:
                    return raw;

                case ParAlgorithm.CalcPercentage:
                {
                    if (_scaling == null)
                    {
                        // Without scaling, raw 32767 maps to 100.00, for example 16384 gives
                        // 50.00, rounded to 2 places.
                        return Math.Round((raw/327.67), 2);
                    }
                    else
                    {
                        IoScalingItem scale = _scaling[index];
                        double diff = scale.MaxValueInt - scale.MinValueInt;
                        // Scaled percent is not rounded. For example, raw 3000 with MinValueInt
                        // 1000 and MaxValueInt 5000 gives 0.5, returned as 50.
                        double percent = ((raw - scale.MinValueInt)/diff);

                        return percent*100.0;
                    }
                }

                case ParAlgorithm.CalcMxPercentage:
                    // Raw 65534 maps to 100.00, matching the 65534 ceiling in PeakRaw.
                    return Math.Round((raw/655.34), 2);

                case ParAlgorithm.CalcPSVS:
                    // Equivalent to raw / 1000 rounded to 2 places, so raw 12345 gives 12.35.
                    return Math.Round((raw/32767.0*32.767), 2);

                case ParAlgorithm.CalcPSIBut:
                    return new Ps12XCurrentConverter().Convert(raw);

                // Uses the same current converter as CalcPSIBut. A new converter instance is built
                // for every call.
                case ParAlgorithm.CalcPSISup:
                    return new Ps12XCurrentConverter().Convert(raw);

                case ParAlgorithm.CalcPSTemp:
                    return new Ps12XTemperatureConverter().Convert(raw);

                case ParAlgorithm.CalcInRange:
                {
                    // Calculate value in range - raw is 0 - 32767
                    double rawPercent = raw/32767.0;
                    double range = high - low;
                    // Linear map from 0 to 32767 onto low to high. With low 4 and high 20, raw 0
                    // gives 4, raw 32767 gives 20 and raw 16383.5 gives 12.
                    double val = range*rawPercent + low;

                    return val;
                }

                case ParAlgorithm.DivideBy100:
                {
                    // Needs a ChartSettings at index, so the index must be a configured channel.
                    double val = DivideByN(raw, 100, _chartSettings[index]);
                    return val;
                }
                case ParAlgorithm.DivideBy1000:
                {
                    double val = DivideByN(raw, 1000, _chartSettings[index]);
                    return val;
                }

            }

            return 0;
        }

        /// <summary>
        /// Kept separate from InitializeComponent so the designer-style setup stays apart from the
        /// chart state.
        /// </summary>
        private void CustomInitialise()
        {
            _controlInitialised = false;
        }

        /// <summary>
        /// Returns raw divided by n, for example raw 2345 with n 100 gives 23.45. The settings
        /// range does not change the result.
        /// </summary>
        private double DivideByN(double raw, double n, ChartSettings settings)
        {
            double val = raw/n;
            double range = settings.HighVal - settings.LowVal;
            double rawPercent = 0;

            if (range != 0)
            {
                rawPercent = (val - settings.LowVal)/range;
            }

            return val;
        }

        /// <summary>
        /// Returns the first channel whose last-painted percentage cell contains the point, or -1.
        /// Cells are empty rectangles until painted, and empty rectangles contain no point.
        /// </summary>
        private int GetSelectedPercentage(Point pt)
        {
            for (int i = 0; i < _percentRects.Count; i++)
            {
                if (_percentRects[i].Contains(pt))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Same search over the value-row cells. A match in either mode opens a raw-value edit box.
        /// </summary>
        private int GetSelectedRaw(Point pt)
        {
            for (int i = 0; i < _valueRects.Count; i++)
            {
                if (_valueRects[i].Contains(pt))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Empty text is rejected explicitly, because the digits pattern also matches an empty
        /// string. Text with no sign or decimal point is then parsed and checked against 0 to
        /// PeakRaw. For example, 40000 fails on a 32767 channel but passes on a CalcMxPercentage
        /// channel.
        /// </summary>
        private bool IsValidParValue(string parValue, ParAlgorithm algorithm)
        {
            if (parValue.Length == 0)
            {
                return false;
            }

            Regex reDigits = new Regex(@"^[0-9]*$");
            if (!reDigits.IsMatch(parValue))
            {
                return false;
            }

            int parValInt = Convert.ToInt32(parValue);

            int maxValue = PeakRaw(algorithm);

            if ((parValInt < 0) || (parValInt > maxValue))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The pattern needs a leading digit and allows one optional fractional part, so 12.5 and
        /// 50. pass but .5 and -1 fail. The parsed value must lie between 0 and 100 inclusive.
        /// </summary>
        private bool IsValidParValuePerc(string parValue)
        {
            if (parValue.Length == 0)
            {
                return false;
            }

            Regex reDigits = new Regex(@"^[0-9][0-9]*(\.[0-9]*)?$");
            if (!reDigits.IsMatch(parValue))
            {
                return false;
            }

            double parValInt = Convert.ToDouble(parValue);

            int maxValue = 100;

            if ((parValInt < 0) || (parValInt > maxValue))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Attached to the edit box's KeyPress, so Enter commits the edit. Other keys go on to the
        /// text box unchanged.
        /// </summary>
        private void ParamChart_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char) Keys.Enter)
            {
                EndEnterParProcessing();
                return;
            }
        }

        /// <summary>
        /// A click anywhere first commits any open edit, so at most one box exists at a time. The
        /// click position is then tested against value cells first and percentage cells second, and
        /// only output channels open a box.
        /// </summary>
        private void ParamChart_MouseClick(object sender, MouseEventArgs e)
        {
            if (_enterValueBox != null)
            {
                EndEnterParProcessing();
            }

            if (e.Button == MouseButtons.Left)
            {
                Point pt = new Point(e.X, e.Y);

                int selRaw = GetSelectedRaw(pt);

                // Only output channels are editable. Their cells are painted white so the user can
                // see which ones accept input.
                if (selRaw != -1 && _chartSettings[selRaw].IsOutput)
                {
                    CustomizedTextBox enterBox = new CustomizedTextBox(this);
                    // create custom inner textbox

                    enterBox.Location = new Point(_valueRects[selRaw].X, _valueRects[selRaw].Y);
                    enterBox.Size = new Size(_valueRects[selRaw].Width, 20);
                    // The box starts with the current raw value. MaxLength 5 limits typed input to
                    // numbers up to 99999.
                    enterBox.Text = _rawValues[selRaw].ToString();
                    enterBox.MaxLength = 5;
                    enterBox.KeyPress += ParamChart_KeyPress;

                    Controls.Add(enterBox);

                    // Setting ActiveControl focuses the box so typing and Enter reach it
                    // immediately.
                    ActiveControl = enterBox;

                    _enterValueBox = enterBox;
                    _isValuePercent = false;
                    _enteredChannelNum = selRaw;
                    // Returning here skips the percentage hit-test for this click.
                    return;
                }

                int selPerc = GetSelectedPercentage(pt);

                if (selPerc != -1 && _chartSettings[selPerc].IsOutput)
                {
                    CustomizedTextBox enterBox = new CustomizedTextBox(this);

                    enterBox.Location = new Point(_percentRects[selPerc].X, _percentRects[selPerc].Y);
                    enterBox.Size = new Size(_percentRects[selPerc].Width, 20);
                    // Prefilled with one decimal, for example 45.0. Five characters still allow
                    // 100.0.
                    enterBox.Text = string.Format("{0:0.0}", _trueValues[selPerc]);
                    enterBox.MaxLength = 5;
                    enterBox.KeyPress += ParamChart_KeyPress;

                    Controls.Add(enterBox);

                    ActiveControl = enterBox;

                    _enterValueBox = enterBox;
                    _isValuePercent = true;
                    _enteredChannelNum = selPerc;
                }
            }
        }

        /// <summary>
        /// A double-click toggles the extra readout. The static field means every chart instance
        /// changes.
        /// </summary>
        private void ParamChart_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ShowExtra = !ShowExtra;
            Refresh();
        }

        /// <summary>
        /// Needs at least one channel, since the layout divides by the channel count and reads
        /// channel 0. The layout is recomputed on every paint from the control size. From the top
        /// down it has a 15-pixel name row, a 10-pixel gap, the bar area, a 10-pixel gap and then 2
        /// or 3 footer rows of 20 pixels each. The value and percentage cell rectangles are
        /// rewritten here, so clicks always hit-test against the last paint.
        /// </summary>
        private void ParamChart_Paint(object sender, PaintEventArgs e)
        {
            if (!_controlInitialised)
            {
                return;
            }

            Graphics g = e.Graphics;

            int numCharts = _rawValues.Count;

            int yLeft = 40;
            int headerHeight = 15;
            int footerHeight = 20;
            int numCont = 2;

            if (_showRow3)
            {
                numCont = 3;
            }

            int headHeight = 10;
            int footHeight = 10;

            Size ctrlSize = Size;

            Pen myPen = new Pen(Color.Blue, 1);
            Pen lightPen = new Pen(Color.LightGray, 1);

            Font myFont = new Font("Microsoft Sans Serif", 8);
            Font extraFont = new Font("Microsoft Sans Serif", 7);
            Font headFont = new Font("Microsoft Sans Serif", 6);

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            // Shared-axis mode: one axis at the left, labelled from channel 0, with bars sized as
            // percentages.
            if (!_separateYAxis)
            {
                Rectangle barArea;

                if (_displayLeftHeader)
                {
                    // For the default 300 × 300 control with two footer rows, this gives width 300
                    // − 40 − 1 = 259 and height 300 − 15 − 40 − 10 − 10 − 1 = 224.
                    barArea = new Rectangle(yLeft, headerHeight + headHeight, ctrlSize.Width - yLeft - 1,
                        ctrlSize.Height - headerHeight - (footerHeight * numCont) - footHeight - headHeight - 1);
                }
                else
                {
                    barArea = new Rectangle(30, headerHeight + headHeight, ctrlSize.Width - 30 - 1,
                        ctrlSize.Height - headerHeight - (footerHeight * numCont) - footHeight - headHeight - 1);
                }

                // Integer division, so 259 pixels across 3 channels gives 86 each, and the 1 pixel
                // left over stays blank.
                int barWidth = barArea.Width/numCharts;

                List<Rectangle> barChartAreas = new List<Rectangle>();

                for (int i = 0; i < numCharts; i++)
                {
                    barChartAreas.Add(new Rectangle(barArea.X + (barWidth*i), barArea.Y, barWidth, barArea.Height));
                }

                Rectangle zeroBar = barChartAreas[0];
                int footerTop = zeroBar.Y + zeroBar.Height + footHeight;
                // The row captions sit in the 40-pixel strip left of the first bar. Without the
                // left header that strip is only 30 pixels, so it starts 10 pixels off the
                // control's left edge.
                int footerX = zeroBar.X - yLeft;

                if (_displayLeftHeader)
                {
                    g.DrawString("Ch", myFont, Brushes.Black,
                        new Rectangle(footerX, zeroBar.Y - headerHeight - headHeight, yLeft, headerHeight), format);
                    g.DrawString("%", myFont, Brushes.Black, new Rectangle(footerX, footerTop, yLeft, footerHeight),
                        format);
                    g.DrawString("Value", myFont, Brushes.Black,
                        new Rectangle(footerX, footerTop + footerHeight, yLeft, footerHeight), format);
                    if (_showRow3)
                    {
                        g.DrawString(_row3Title, myFont, Brushes.Black,
                            new Rectangle(footerX, footerTop + (footerHeight*2), yLeft, footerHeight), format);
                    }
                }
                else
                {
                    g.DrawString("% ", myFont, Brushes.Black, new Rectangle(footerX + 5, footerTop, yLeft - 5, footerHeight),
                        format);
                    g.DrawString("Val ", myFont, Brushes.Black,
                        new Rectangle(footerX + 5, footerTop + footerHeight, yLeft - 5, footerHeight), format);
                    if (_showRow3)
                    {
                        g.DrawString(_row3Title, myFont, Brushes.Black,
                            new Rectangle(footerX + 5, footerTop + (footerHeight * 2), yLeft - 5, footerHeight), format);
                    }
                }

                // Draw zero tick and labels

                g.DrawLine(myPen, zeroBar.X, zeroBar.Y, zeroBar.X, zeroBar.Y + zeroBar.Height);

                StringFormat rformat = new StringFormat();
                rformat.Alignment = StringAlignment.Far;

                // Top
                g.DrawLine(myPen, zeroBar.X - 3, zeroBar.Y, zeroBar.X, zeroBar.Y);
                // The axis labels come only from channel 0, so channels with other limits are
                // still drawn against this scale.
                g.DrawString(_chartSettings[0].HighVal + "%", myFont, Brushes.Black,
                    new Rectangle(zeroBar.X - yLeft - 3, zeroBar.Y - 7, yLeft, 15), rformat);

                // Bottom
                g.DrawLine(myPen, zeroBar.X - 3, zeroBar.Y + zeroBar.Height, zeroBar.X, zeroBar.Y + zeroBar.Height);
                g.DrawString(_chartSettings[0].LowVal + "%", myFont, Brushes.Black,
                    new Rectangle(zeroBar.X - yLeft - 3, zeroBar.Y + zeroBar.Height - 7, yLeft, 15), rformat);

                // Middle
                int zeroGap = Convert.ToInt32(zeroBar.Height*_chartSettings[0].HighVal/
                                              (_chartSettings[0].HighVal + _chartSettings[0].LowVal*-1));
                g.DrawLine(myPen, zeroBar.X - 3, zeroBar.Y + zeroGap, zeroBar.X, zeroBar.Y + zeroGap);
                g.DrawString("0%", myFont, Brushes.Black,
                    new Rectangle(zeroBar.X - yLeft - 3, zeroBar.Y + zeroGap - 7, yLeft, 15), rformat);
                g.DrawLine(myPen, zeroBar.X, zeroBar.Y + zeroGap, zeroBar.X + barArea.Width, zeroBar.Y + zeroGap);

                for (int i = 0; i < _chartSettings.Count; i++)
                {
                    ChartSettings chart = _chartSettings[i];
                    Rectangle area = barChartAreas[i];
                    double valRaw = _rawValues[i];
                    double valTrue = _trueValues[i];

                    // Only the upper side is capped here, and the capped value is also what the
                    // percentage row shows.
                    if (valTrue > 100)
                    {
                        valTrue = 100;
                    }

                    double valExtra = 0;
                    
                    if (chart.HasExtra)
                    {
                        valExtra = CalculateTrueValue(valRaw, chart.ExtraLow, chart.ExtraHigh, ParAlgorithm.CalcInRange, i);
                    }

                    // The value is rounded to a whole percent, then clamped to this channel's
                    // LowVal and HighVal before sizing the bar.
                    int truePercentage = Convert.ToInt32(valTrue);

                    if (truePercentage > chart.HighVal)
                    {
                        truePercentage = chart.HighVal;
                    }

                    if (truePercentage < chart.LowVal)
                    {
                        truePercentage = chart.LowVal;
                    }

                    Bitmap img;

                    // Output channels draw in the orange fill so they stand apart from input bars.
                    if (!_chartSettings[i].IsOutput)
                    {
                        img = new Bitmap(Resources.AnalogFill);
                    }
                    else
                    {
                        img = new Bitmap(Resources.AnalogFillOrange);
                    }

                    Rectangle barBitmapRect = new Rectangle();

                    int xPos = area.X + area.Width/2 - img.Width/2;

                    if (truePercentage > 0)
                    {
                        // Integer arithmetic: with zeroGap 112, HighVal 100 and 50%, the height is
                        // 56 pixels up from the zero line. The zero line comes from channel 0, but
                        // the divisor is this channel's HighVal.
                        int height = Convert.ToInt32(zeroGap*truePercentage/chart.HighVal);
                        barBitmapRect = new Rectangle(xPos, (area.Y + zeroGap) - height, 26, height);
                    }
                    else if (truePercentage < 0)
                    {
                        // LowVal and the percentage are both negative, so the quotient is a
                        // positive height drawn downward from the zero line.
                        int height = Convert.ToInt32(((area.Height - zeroGap)*truePercentage/chart.LowVal));
                        barBitmapRect = new Rectangle(xPos, area.Y + zeroGap, 26, height);
                    }
                    else
                    {
                        // A zero value still draws a 1-pixel line at the zero position.
                        barBitmapRect = new Rectangle(xPos, (area.Y + zeroGap), 26, 1);
                    }

                    // Half-pixel offset with nearest-neighbour interpolation stretches the fill
                    // bitmap to the bar without blending its edges.
                    g.PixelOffsetMode = PixelOffsetMode.Half;
                    g.InterpolationMode = InterpolationMode.NearestNeighbor;
                    g.DrawImage(img, barBitmapRect);

                    g.DrawString(chart.Name, myFont, Brushes.Black,
                        new Rectangle(area.X, area.Y - headerHeight - headHeight, area.Width, headerHeight), format);

                    Rectangle footerArea;

                    footerArea = new Rectangle(area.X, area.Y + area.Height + footHeight, area.Width, footerHeight);
                    if (_chartSettings[i].IsOutput)
                    {
                        g.FillRectangle(Brushes.White, footerArea);
                    }
                    g.DrawRectangle(lightPen, footerArea);
                    g.DrawString(valTrue.ToString("0.0"), myFont, Brushes.Black, footerArea, format);

                    // Stored so that a later click on this cell opens a percentage edit.
                    _percentRects[i] = footerArea;

                    footerArea = new Rectangle(area.X, area.Y + area.Height + footerHeight + footHeight, area.Width,
                        footerHeight);
                    if (_chartSettings[i].IsOutput)
                    {
                        g.FillRectangle(Brushes.White, footerArea);
                    }
                    g.DrawRectangle(lightPen, footerArea);
                    string txt = valRaw.ToString();
                    // The raw text's font is chosen by StringUtil.AppropriateFont with 6 and 8 as
                    // the bounds, so long numbers can shrink to fit the cell.
                    Font fnt = StringUtil.AppropriateFont(g, 6f, 8f, footerArea.Size, txt, myFont);
                    g.DrawString(txt, fnt, Brushes.Black, footerArea, format);
                    _valueRects[i] = footerArea;

                    if (_showRow3)
                    {
                        footerArea = new Rectangle(area.X, area.Y + area.Height + (footerHeight*2) + footHeight, area.Width,
                            footerHeight);
                        if (_chartSettings[i].IsOutput)
                        {
                            g.FillRectangle(Brushes.White, footerArea);
                        }
                        g.DrawRectangle(lightPen, footerArea);

                        // Null text is skipped, and the empty string set by SetParConfig draws
                        // nothing.
                        if (_row3Values[i] != null)
                        {
                            g.DrawString(_row3Values[i], myFont, _row3Brushes[i], footerArea, format);
                        }
                        _row3Rects[i] = footerArea;
                    }

                    // The extra value is the raw reading mapped onto ExtraLow to ExtraHigh. It is
                    // drawn at a fixed y of 32, using the x of the last footer cell drawn for this
                    // channel.
                    if (chart.HasExtra && ShowExtra) // Debug ony
                    {
                        Rectangle valueRect = new Rectangle(footerArea.X, 32, footerArea.Width, footerArea.Height);
                        g.DrawString(valExtra.ToString("n2"), myFont, Brushes.Black, valueRect, format);
                    }
                }
            }
            else
            {
                // Separate Y Axes

                Rectangle barArea = new Rectangle(20, headerHeight + headHeight, ctrlSize.Width - 1 - 20,
                    ctrlSize.Height - headerHeight - (footerHeight*numCont) - footHeight - headHeight - 1);
                int barWidth = barArea.Width/numCharts;

                List<Rectangle> barChartAreas = new List<Rectangle>();

                for (int i = 0; i < numCharts; i++)
                {
                    barChartAreas.Add(new Rectangle(barArea.X + (barWidth*i), barArea.Y, barWidth, barArea.Height));
                }

                for (int i = 0; i < _chartSettings.Count; i++)
                {
                    ChartSettings chart = _chartSettings[i];
                    Rectangle area = barChartAreas[i];

                    double valRaw = _rawValues[i];
                    double valTrue = _trueValues[i];

                    double valExtra = 0;
                    if (chart.HasExtra)
                    {
                        valExtra = CalculateTrueValue(valRaw, chart.ExtraLow, chart.ExtraHigh, ParAlgorithm.CalcInRange, i);
                    }

                    //Draw zero tick and labels

                    g.DrawLine(myPen, area.X, area.Y, area.X, area.Y + area.Height);

                    StringFormat rformat = new StringFormat();
                    rformat.Alignment = StringAlignment.Far;

                    g.DrawLine(myPen, area.X - 3, area.Y, area.X, area.Y);
                    g.DrawString(chart.HighVal.ToString(), myFont, Brushes.Black,
                        new Rectangle(area.X - yLeft - 3, area.Y - 7, yLeft, 15), rformat);

                    g.DrawLine(myPen, area.X - 3, area.Y + area.Height, area.X, area.Y + area.Height);
                    g.DrawString(chart.LowVal.ToString(), myFont, Brushes.Black,
                        new Rectangle(area.X - yLeft - 3, area.Y + area.Height - 7, yLeft, 15), rformat);
                    
                    // Same zero-line rule as the shared axis, but taken from this channel's own
                    // LowVal and HighVal.
                    int zeroGap = Convert.ToInt32(area.Height*chart.HighVal/(chart.HighVal + chart.LowVal*-1));
                    
                    g.DrawLine(myPen, area.X - 3, area.Y + zeroGap, area.X, area.Y + zeroGap);
                    g.DrawString("0", myFont, Brushes.Black,
                        new Rectangle(area.X - yLeft - 3, area.Y + zeroGap - 7, yLeft, 15), rformat);


                    // Draw Bar
                    if (valTrue > chart.HighVal)
                    {
                        valTrue = chart.HighVal;
                    }

                    if (valTrue < chart.LowVal)
                    {
                        valTrue = chart.LowVal;
                    }

                    Rectangle barBitmapRect = new Rectangle();

                    if (valTrue > 0)
                    {
                        int height = Convert.ToInt32(zeroGap*valTrue/chart.HighVal);
                        // Any non-zero value that would round to 0 pixels is forced to 1 pixel, so
                        // small readings stay visible.
                        if (height == 0)
                        {
                            height = 1;
                        }

                        barBitmapRect = new Rectangle(area.X + 3, (area.Y + zeroGap) - height, 26, height);
                    }
                    else if (valTrue < 0)
                    {
                        int height = Convert.ToInt32((area.Height - zeroGap)*valTrue/chart.LowVal);
                        if (height == 0)
                        {
                            height = 1;
                        }

                        barBitmapRect = new Rectangle(area.X + 3, area.Y + zeroGap, 26, height);
                    }
                    else
                    {
                        barBitmapRect = new Rectangle(area.X + 3, (area.Y + zeroGap), 26, 1);
                    }

                    // Outputs in this mode use the same fill as inputs. Their white value cells
                    // mark them as outputs instead.
                    var img = new Bitmap(Resources.AnalogFill);
                    g.PixelOffsetMode = PixelOffsetMode.Half;
                    g.InterpolationMode = InterpolationMode.NearestNeighbor;
                    g.DrawImage(img, barBitmapRect);


                    // Names get 12 extra pixels on each side so longer labels can spill over the
                    // neighbouring bars.
                    g.DrawString(chart.Name, myFont, Brushes.Black,
                        new Rectangle(area.X - 12, area.Y - headerHeight - headHeight, area.Width + 24, headerHeight), format);

                    Rectangle footerArea;

                    footerArea = new Rectangle(area.X, area.Y + area.Height + footHeight, area.Width, footerHeight);
                    // The first footer row holds the unit instead of a percentage, and no
                    // percentage cell is recorded here.
                    g.DrawString(chart.Unit, myFont, Brushes.Black, footerArea, format);

                    footerArea = new Rectangle(area.X, area.Y + area.Height + footerHeight + footHeight, area.Width,
                        footerHeight);
                    if (_chartSettings[i].IsOutput)
                    {
                        g.FillRectangle(Brushes.White, footerArea);
                    }
                    g.DrawRectangle(lightPen, footerArea);

                    // Shows the converted value, not the raw one, with DecimalPlaces digits: "n" +
                    // 2 gives a format such as 1,234.57.
                    g.DrawString(valTrue.ToString("n" + chart.DecimalPlaces), myFont, Brushes.Black, footerArea, format);
                    // Clicking this cell opens a raw-value edit, prefilled with the raw value.
                    _valueRects[i] = footerArea;

                    if (chart.HasExtra && ShowExtra) // Debug ony
                    {
                        Rectangle valueRect = new Rectangle(footerArea.X, 32, footerArea.Width, footerArea.Height);
                        g.DrawString(valExtra.ToString("n2"), myFont, Brushes.Black, valueRect, format);
                    }
                }
            }
        }

        /// <summary>
        /// Largest raw value accepted for typed input, and the 100% point for unscaled percent
        /// conversion. It is 65534 for CalcMxPercentage and 32767 for every other algorithm,
        /// matching the 655.34 and 327.67 divisors in CalculateTrueValue.
        /// </summary>
        private int PeakRaw(ParAlgorithm algorithm)
        {
            int peakRaw = 32767;

            if (algorithm == ParAlgorithm.CalcMxPercentage)
            {
                peakRaw = 65534;
            }

            return peakRaw;
        }

        #region Event Handlers

        /// <summary>
        /// Raised by EndEnterParProcessing after a valid edit. ParNumber is the channel index and
        /// ParValue is the raw integer to apply.
        /// </summary>
        public event EventHandler<ChartParEventArgs> ChartParValueChanged;

        // Wrap event invocations inside a protected virtual method
        // to allow derived classes to override the event invocation behavior
        protected virtual void OnChartParValueChanged(ChartParEventArgs e)
        {
            // Make a temporary copy of the event to avoid possibility of
            // a race condition if the last subscriber unsubscribes
            // immediately after the null check and before the event is raised.
            EventHandler<ChartParEventArgs> handler = ChartParValueChanged;

            // Event will be null if there are no subscribers
            if (handler != null)
            {
                // Use the () operator to raise the event.
                handler(this, e);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Double buffering draws each frame off-screen first, which stops the frequent Refresh
        /// calls from SetValues from flickering.
        /// </summary>
        protected void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            DoubleBuffered = true;
            Name = "ParamChart";
            Size = new Size(300, 300);
            Paint += ParamChart_Paint;
            MouseDoubleClick += ParamChart_MouseDoubleClick;
            MouseClick += ParamChart_MouseClick;
            ResumeLayout(false);
        }
    }

    #region Classes

    /// <summary>
    /// Per-channel settings read by ParamChart. LowVal and HighVal are the axis limits, and the
    /// zero line is placed between them. Algorithm picks the raw conversion, IsOutput makes the
    /// channel's cells editable, and ChangeThreshold stays 0 unless the threshold constructor is
    /// used, so any change repaints.
    /// </summary>
    public class ChartSettings
    {
        public ParAlgorithm Algorithm;
        public double ChangeThreshold;
        public int NumDecimals;
        public double ExtraHigh;
        public double ExtraLow;
        public bool HasExtra;
        public int HighRaw;
        public int HighVal;
        public double InitValue;
        public bool IsOutput;
        public int LowRaw;
        public int LowVal;
        public string Name;
        public string Output;
        public string Unit;
        /// <summary>
        /// Defaults to 2, but every constructor overwrites it with decimals. Paint reads this field
        /// for the value format in separate-axis mode.
        /// </summary>
        public int DecimalPlaces = 2;

        public ChartSettings(string name, string unit, double initValue, int lowVal, int highVal, ParAlgorithm algorithm, bool isOutput, int decimals)
        {
            Name = name;
            Unit = unit;
            InitValue = initValue;
            LowVal = lowVal;
            HighVal = highVal;
            Algorithm = algorithm;
            IsOutput = isOutput;
            NumDecimals = decimals;
            DecimalPlaces = decimals;
        }

        /// <summary>
        /// Adds a minimum change that the converted value must exceed before SetValues stores a new
        /// reading.
        /// </summary>
        public ChartSettings(string name, string unit, double initValue, int lowVal, int highVal, ParAlgorithm algorithm, bool isOutput, int decimals, double changeThreshold)
            : this(name, unit, initValue, lowVal, highVal, algorithm, isOutput, decimals)
        {
            ChangeThreshold = changeThreshold;
        }

        /// <summary>
        /// The extra range (for example 4 to 20 mA) is shown beside the percentage.
        /// </summary>
        public ChartSettings(string name, string unit, double initValue, int lowVal, int highVal, ParAlgorithm algorithm, bool isOutput, int decimals, double extraLow, double extraHigh, string extraUnit)
            : this(name, unit, initValue, lowVal, highVal, algorithm, isOutput, decimals)
        {
            // Enables the extra readout shown on double-click. The unit text is kept in Output.
            HasExtra = true;
            ExtraLow = extraLow;
            ExtraHigh = extraHigh;
            Output = extraUnit;
        }
    }

    #endregion
}
