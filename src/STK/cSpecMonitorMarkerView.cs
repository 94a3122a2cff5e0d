/*
 * Draws a two-row text panel for two spectrum markers, six labels per marker. The constructor
 * keeps the caller's parameter object and marker array and builds twelve labels with placeholder
 * text. Setting MarkerRect places the labels in the top and bottom halves of the rectangle.
 * Setting SpePara or MarkersData rebuilds their text through AdjustMarker, which is not called
 * from the constructor. OnPaint draws the labels, then a dashed frame with a line across the
 * middle.
 */
using System.Drawing;
using Agilent.N9340B.UserLib;

namespace Agilent.N9340B.STK
{
    public class cSpecMonitorMarkerView
    {
        /// <summary>
        /// Labels 0-5 form marker 1's top row and 6-11 marker 2's bottom row; AssignRegion,
        /// AdjustMarker and OnPaint index straight into this fixed layout.
        /// </summary>
        const int LABEL_NUM =12;
        const int MARKER_NUM = 2;
        private cMonitorLable[] _Labels = new cMonitorLable[LABEL_NUM];
        private cInstrumentPara _SpePara;
        /// <summary>
        /// The constructor replaces this array with the caller's array, so the view reads whatever
        /// the caller later puts in it; AdjustMarker reads elements 0 and 1, so it needs at least
        /// two entries.
        /// </summary>
        private cSPEMarker[] _MarkersData = new cSPEMarker[MARKER_NUM];
        private Rectangle _MarkerRect = new Rectangle(0,0,0,0);
        public cSpecMonitorMarkerView(ref cInstrumentPara tSpePara, ref cSPEMarker[] tMarkersData)
        {
            _SpePara = tSpePara;
            _MarkersData = tMarkersData;

            // These texts show until a SpePara or MarkersData assignment runs AdjustMarker and
            // overwrites them.
            _Labels[0] = new cMonitorLable("Marker1:ON", 0,true,false, Color.Orange , 10);
            _Labels[1] = new cMonitorLable("Frame Number:", 1,true,false, Color.White , 10);
            _Labels[2] = new cMonitorLable("Time Stamp:", 2,true,false, Color.White , 10);
            _Labels[3] = new cMonitorLable("Time:",3, true, false, Color.White, 10);
            _Labels[4] = new cMonitorLable("Frequency:",4, true, false, Color.White, 10);
            _Labels[5] = new cMonitorLable("Value:",5, true, false, Color.White, 10);
            _Labels[6] = new cMonitorLable("Marker2:OFF", 6, true, false, Color.Orange, 10);
            _Labels[7] = new cMonitorLable("Frame Number:", 7,true,false, Color.White , 10);
            _Labels[8] = new cMonitorLable("Time Stamp:", 8, true, false, Color.White, 10);
            _Labels[9] = new cMonitorLable("Time:",9, true, false, Color.White, 10);
            _Labels[10] = new cMonitorLable("Frequency:", 10,true, false, Color.White, 10);
            _Labels[11] = new cMonitorLable("Value:",11, true, false, Color.White, 10);

        }

        /// <summary>
        /// Write-only; each assignment recomputes every label position from the new rectangle.
        /// </summary>
        public Rectangle MarkerRect
        {
            set
            {
                _MarkerRect = value;
                AssignRegion();
            }
        }

        /// <summary>
        /// Assigning runs AdjustMarker, which reads both the parameters and the marker array, so
        /// both must be non-null by then.
        /// </summary>
        public cInstrumentPara SpePara
        {
            set
            {
                _SpePara = value;
                AdjustMarker();
            }
        }

        public cSPEMarker[] MarkersData
        {
            set
            {
                _MarkersData = value;
                AdjustMarker();
            }
        }

        /// <summary>
        /// Columns sit at fixed pixel offsets 0, 100, 240, 460, 610 and 785 from Left, whatever the
        /// width. Row 2 starts at the integer midpoint plus one: Top=300, Height=41 gives
        /// 300+20+1=321.
        /// </summary>
        private void AssignRegion()
        {
            _Labels[0].X = _MarkerRect.Left ;
            _Labels[0].Y = _MarkerRect.Top + 1;

            _Labels[1].X = _MarkerRect.Left + 100;
            _Labels[1].Y = _MarkerRect.Top + 1;

            _Labels[2].X = _MarkerRect.Left + 240;
            _Labels[2].Y = _MarkerRect.Top + 1;

            _Labels[3].X = _MarkerRect.Left + 460;
            _Labels[3].Y = _MarkerRect.Top + 1;

            _Labels[4].X = _MarkerRect.Left + 610;
            _Labels[4].Y = _MarkerRect.Top + 1;

            _Labels[5].X = _MarkerRect.Left + 785;
            _Labels[5].Y = _MarkerRect.Top + 1;

            _Labels[6].X = _MarkerRect.Left;
            _Labels[6].Y = _MarkerRect.Top + _MarkerRect.Height / 2+1;

            _Labels[7].X = _MarkerRect.Left + 100;
            _Labels[7].Y = _MarkerRect.Top + _MarkerRect.Height / 2+1;
            _Labels[8].X = _MarkerRect.Left + 240;
            _Labels[8].Y = _MarkerRect.Top + _MarkerRect.Height / 2+1;

            _Labels[9].X = _MarkerRect.Left + 460;
            _Labels[9].Y = _MarkerRect.Top + _MarkerRect.Height / 2 + 1;

            _Labels[10].X = _MarkerRect.Left + 610;
            _Labels[10].Y = _MarkerRect.Top + _MarkerRect.Height / 2+1;

            _Labels[11].X = _MarkerRect.Left + 785;
            _Labels[11].Y = _MarkerRect.Top + _MarkerRect.Height / 2 + 1;

        }

        /// <summary>
        /// Rewrites both rows from the marker state. An ON marker gets frame, time stamp, time,
        /// frequency and a value in the current display unit; an OFF marker gets only its header,
        /// with the other five labels emptied.
        /// </summary>
        private void AdjustMarker()
        {
            string stringTemp="";
            double tempData;
            string freqUnit = "";

            // When flag_PSD is 1, "/Hz" is appended after the unit name in both Value labels.
            if (_SpePara.flag_PSD == 1)
            {
                freqUnit = "/Hz" ;
            }


            if (1 == _MarkersData[0].stateFlag)//"marker1 =ON
            {
                _Labels[0].Text = "Marker1: ON";
                // The stored frame number is shown one-based: frameNum 0 displays "Frame Number:
                // 1".
                _Labels[1].Text = "Frame Number: "+(_MarkersData[0].frameNum + 1).ToString();
                // Format "x2" prints each field as two lowercase hexadecimal digits and "x4"
                // prints the year as four, so a field holding 0x23 shows as "23".
                _Labels[2].Text = "Time Stamp:" + _MarkersData[0].absTime.hour.ToString("x2") + ":" + _MarkersData[0].absTime.minute.ToString("x2") + ":" + _MarkersData[0].absTime.second.ToString("x2") + " " + _MarkersData[0].absTime.month.ToString("x2") + "." + _MarkersData[0].absTime.date.ToString("x2") + "." + _MarkersData[0].absTime.year.ToString("x4");
                _Labels[3].Text = "Time: "+_MarkersData[0].time.ToString("0.000000")+" s";
                _Labels[4].Text = "Freq: "+CDATACOVER.DataLevelEx(_MarkersData[0].freq) + " Hz" ;
                // The marker value goes through ReturnPSDValue and is then converted from dBm into
                // the display unit CYUnit.
                tempData = CDATACOVER.ConverUnitValue(_SpePara.ReturnPSDValue(_MarkersData[0].value), EDATAUNIT.dBm, _SpePara.CYUnit);
                // Logarithmic units print with two decimals, and W and V go through DataLevel. Any
                // other unit leaves stringTemp as it was before this switch.
                switch (_SpePara.CYUnit)
                {
                    case EDATAUNIT.dBm:
                    case EDATAUNIT.dBmV:
                    case EDATAUNIT.dBuV:
                        stringTemp = tempData.ToString("0.00");
                        break;

                    case EDATAUNIT.W:
                    case EDATAUNIT.V:
                        stringTemp = CDATACOVER.DataLevel(tempData);
                        break;

                }
                _Labels[5].Text = "Value: "+stringTemp+" "+_SpePara.CYUnit.ToString()+ freqUnit;

            }
            else 
            {
                // Empties the detail labels so an OFF marker shows no leftover values from when it
                // was on.
                _Labels[0].Text = "Marker1: OFF";
                _Labels[1].Text = "";
                _Labels[2].Text = "";
                _Labels[3].Text = "";
                _Labels[4].Text = "";
                _Labels[5].Text = "";

            }

            // Same steps as marker 1, using marker array entry 1 and labels 6-11.
            if (1 == _MarkersData[1].stateFlag)
            {
                _Labels[6].Text = "Marker2: ON";
                _Labels[7].Text = "Frame Number: " + (_MarkersData[1].frameNum + 1).ToString();
                _Labels[8].Text = "Time Stamp:" + _MarkersData[1].absTime.hour.ToString("x2") + ":" + _MarkersData[1].absTime.minute.ToString("x2") + ":" + _MarkersData[1].absTime.second.ToString("x2") + " " + _MarkersData[1].absTime.month.ToString("x2") + "." + _MarkersData[1].absTime.date.ToString("x2") + "." + _MarkersData[1].absTime.year.ToString("x4");
                _Labels[9].Text = "Time: " + _MarkersData[1].time.ToString("0.000000") + " s";
                _Labels[10].Text = "Freq: "+ CDATACOVER.DataLevelEx(_MarkersData[1].freq) + " Hz";
                tempData = CDATACOVER.ConverUnitValue(_SpePara.ReturnPSDValue(_MarkersData[1].value), EDATAUNIT.dBm, _SpePara.CYUnit);
                switch (_SpePara.CYUnit)
                {
                    case EDATAUNIT.dBm:
                    case EDATAUNIT.dBmV:
                    case EDATAUNIT.dBuV:
                        stringTemp = tempData.ToString("0.00");
                        break;

                    case EDATAUNIT.W:
                    case EDATAUNIT.V:
                        stringTemp = CDATACOVER.DataLevel(tempData);
                        break;

                }
                _Labels[11].Text = "Value: "+stringTemp + " " + _SpePara.CYUnit.ToString() + freqUnit;

            }
            else
            {
                _Labels[6].Text = "Marker2: OFF";
                _Labels[7].Text = "";
                _Labels[8].Text = "";
                _Labels[9].Text = "";
                _Labels[10].Text = "";
                _Labels[11].Text ="";

            }  

        }

        /// <summary>
        /// Returns false at the first label whose OnPaint fails, skipping the remaining labels and
        /// the frame, or when anything throws. Returns true only when all twelve labels and the
        /// frame are drawn.
        /// </summary>
        public bool OnPaint(System.Drawing.Graphics tCanvas)
        {

            try
            {
                int i;

                for ( i = 0; i < LABEL_NUM; i++)
                {
                    if (false == _Labels[i].OnPaint(tCanvas))
                    {
                        return false;
                    }
                }

                // A dark grey dashed pen draws the outline; it is disposed once both shapes are
                // drawn.
                Pen dashPen = new Pen(Color.FromArgb(50, 50, 50));
                dashPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                tCanvas.DrawRectangle(dashPen,_MarkerRect);
                // The divider sits at Top + Height/2, the same integer midpoint AssignRegion uses,
                // so the second row starts one pixel below it.
                tCanvas.DrawLine(dashPen, new Point(_MarkerRect.Left, _MarkerRect.Top+_MarkerRect.Height/2), new Point(_MarkerRect.Right, _MarkerRect.Top + _MarkerRect.Height / 2));
                dashPen.Dispose();



            }
            catch
            {
                return false;
            }

            return true;








        }
    }
}
