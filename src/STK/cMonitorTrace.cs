/*
 * Draws one monitor trace on a Graphics canvas. AdjustPointsList scales the raw trace samples into
 * pixel points inside a rectangle. OnPaint draws those points as a curve, then adds level labels
 * down the left side and, for some grid layouts, frequency or time labels along the bottom.
 * SpePara must be set before OnPaint, because its setter works out the top level in dBm that the
 * labels use. AdjustPointsList must also run first, so the points and the label rectangle are
 * filled in.
 */
using System;
using System.Drawing;
using Agilent.N9340B.UserLib;

namespace Agilent.N9340B.STK
{
    public class cMonitorTrace
    {
        private int _Index = 0;
        /// <summary>
        /// AdjustPointsList writes index 460, so this array relies on _DATA_NUM being at least 461.
        /// </summary>
        private Point[] _Points = new Point[cTraceDatas._DATA_NUM];
        private bool _Visible = true;
        /// <summary>
        /// Starts true, so nothing is drawn until a caller clears it through Bland.
        /// </summary>
        private bool _Bland = true;

        private bool _HalfDisplay = false;
        private Color _Color;

        private cInstrumentPara _SpePara = null;

        private double _topValue = 0;
        private double _BottomValue = 0;
        private double _TopdBm = 0;
        private double _BotdBm = 0;
        private Rectangle _TraceRect;

        private eMonitorGrid _GraphGrid;

        private bool _DisplayInPrintReview;

        /// <summary>
        /// In print review the labels are drawn in black instead of white, and the bottom axis
        /// labels are left out.
        /// </summary>
        public cMonitorTrace(Color tColor, int tIndex, bool tInPrintReview = false)
        {
            _Color = tColor;
            _Index = tIndex;
            for (int i = 0; i < cTraceDatas._DATA_NUM; i++)
            {
                _Points[i] = new Point(0, 0);
            }
            _DisplayInPrintReview = tInPrintReview;
        }

        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; }
        }

        public bool Bland
        {
            set { _Bland = value; }
        }

        public bool HalfDisplay
        {
            get { return _HalfDisplay; }
            set { _HalfDisplay = value; }
        }

        public void AdjustPointsList(Rectangle tRect, ref cTraceDatas tTraceData)
        {
            // Samples map onto 461 columns and 351 vertical units. For example, a width of 922
            // gives xSc 2, so point i lands at X = 2i + tRect.X.
            float xSc = (float)tRect.Width / 461;
            int tmpY;
            _TraceRect = tRect;
            float ySc = (float)tRect.Height / 351;
            for (int i = 0; i < cTraceDatas._DATA_NUM; i++)
            {
                _Points[i].X = (int)(xSc * i) + tRect.X;
                tmpY = tTraceData._TraceXY[i];
                // Values above 351 are clamped to the bottom edge, and negative values are clamped
                // to the top edge below.
                if(tmpY > 351)
                {
                    tmpY = 351;
                }
                _Points[i].Y = (int)(ySc * tmpY) + tRect.Y;
                if (_Points[i].Y < tRect.Y)
                {
                    _Points[i].Y = tRect.Y;
                }
            }
            // Pins the first and last points to the exact edges, which removes any gap left by
            // rounding the scale factor.
            _Points[0].X = tRect.Left;
            _Points[460].X = tRect.Right - 1;
        }

        public bool OnPaint(Graphics tCanvas)
        {
            //确定是否具备绘图条件
            if (!_Visible)
                return true;
            // A trace that is hidden or blanked counts as painted successfully.
            if (_Bland)
                return true;
             Font fnt = new Font("Tahoma", 8);
            //开始绘制实际的轨迹
            try
            {
                Pen pen = new Pen(_Color);
                // Tension 0 draws straight segments between the points.
                tCanvas.DrawCurve(pen, _Points, 0f);
                pen.Dispose();

                SolidBrush tBrush;
                if (_DisplayInPrintReview)
                {
                    tBrush = new SolidBrush(Color.Black);
                }
                else
                {
                    tBrush = new SolidBrush(Color.White);
                }

                double ValueY;
                String strY = "";

                double minValue;
                double maxValue;
                double Step;
                //左边边计量坐标
                for (int i = 1; i < 11; i++)
                {
                    // On a log scale each of the ten divisions spans flag_Scale squared plus 1 dB.
                    // For example, flag_Scale 2 gives 5 dB per division, so a top of 0 dBm gives
                    // labels from -5 down to -50.
                    if (_SpePara.flag_ScaleType == 0)
                    {
                        ValueY = _TopdBm - i * (_SpePara.flag_Scale * _SpePara.flag_Scale + 1);
                    }
                    else
                    {
                        // On any other scale type, a 100 dB range is converted to volts, split
                        // linearly into ten steps, and each step is converted back to dBm.
                        minValue = CDATACOVER.ConverUnitValue(_TopdBm, EDATAUNIT.dBm, EDATAUNIT.V);
                        maxValue = CDATACOVER.ConverUnitValue(_TopdBm - 100, EDATAUNIT.dBm, EDATAUNIT.V);
                        Step = (minValue - maxValue) / 10;

                        ValueY = minValue - i * Step;
                        ValueY = CDATACOVER.ConverUnitValue(ValueY, EDATAUNIT.V, EDATAUNIT.dBm);
                    }

                    //最终显示在本地的值的单位均为dBm，需要转换成当前单位
                    ValueY = CDATACOVER.ConverUnitValue(_SpePara.ReturnPSDValue(ValueY), EDATAUNIT.dBm, _SpePara.CYUnit);
                    // Units that are not listed keep the previous label text.
                    switch (_SpePara.CYUnit)
                    {
                        case EDATAUNIT.dBm:
                        case EDATAUNIT.dBmV:
                        case EDATAUNIT.dBuV:
                            strY = ValueY.ToString("0.00");
                            break;
                        case EDATAUNIT.W:
                        case EDATAUNIT.V:
                            strY = CDATACOVER.ShortDataLevel(ValueY);
                            break;
                    }
                    // Each label sits 3 px from the left edge and 13 px above its division line.
                    tCanvas.DrawString(strY, fnt, tBrush, _TraceRect.X + 3, _TraceRect.Y - 13 + i * _TraceRect.Height / 10);
                }

                double ValueX;
                double stepX;
                string strUnit;
                string strFormat;
                //时域状态下
                if (_SpePara.Span == 0)
                {
                    // A zero span means a time-domain sweep, so the axis runs from 0 to the sweep
                    // time.
                    ValueX = 0;
                    stepX = _SpePara.SwpTime / 10;
                    strUnit = "s";
                    strFormat = ".000000";
                }
                else
                {
                    ValueX = _SpePara.StartFreq;
                    stepX = _SpePara.Span / 10;
                    strUnit = "Hz";
                    strFormat = "0";
                }

                // The bottom labels are skipped for the two fixed grid layouts and in print
                // review.
                if (_GraphGrid != eMonitorGrid.Fixed2C1R && _GraphGrid != eMonitorGrid.Fixed2C2R &&!_DisplayInPrintReview)
                {
                    for (int i = 0; i < 11; i++)
                    {
                        strY = (ValueX + i * stepX).ToString(strFormat) + strUnit;
                        // Shifts each label left by about half its length to centre it. For
                        // example, a 9-character label moves left (4-1)*8 = 24 px.
                        tCanvas.DrawString(strY, fnt, tBrush, _TraceRect.X + i * (_TraceRect.Width / 10) - ((strY.Length / 2 - 1) * 8), _TraceRect.Bottom + 2);
                    }
                }
                tBrush.Dispose();
                fnt.Dispose();
            }
            catch
            {
                // Any exception during drawing is reported as false.
                return false;
            }
            return true;
        }

        public cInstrumentPara SpePara
        {
            set
            {
                _SpePara = value;

                // Converts the reference level into dBm, then sets the bottom level ten divisions
                // below it. For example, flag_Scale 1 gives 2 dB per division, so the bottom is 20
                // dB under the top.
                _topValue = _SpePara.RefLevel;
                _TopdBm = CDATACOVER.ConverUnitValue(_topValue, _SpePara.CYUnit, EDATAUNIT.dBm);

                _BotdBm = _TopdBm - 10 * (_SpePara.flag_Scale * _SpePara.flag_Scale + 1);
                _BottomValue = CDATACOVER.ConverUnitValue(_BotdBm, EDATAUNIT.dBm, _SpePara.CYUnit);
            }
        }

        public eMonitorGrid GraphGrid
        {
            set { _GraphGrid = value; }
        }

    }
}
