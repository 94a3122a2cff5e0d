using System;
using System.Drawing;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// What a monitor hands to the printer: its grid, settings, traces, markers and per-graph view
    /// state. The monitors store their live arrays here, so the defaults below only matter until
    /// the first monitor is printed, and for the markers of a spectrogram monitor, which sets none.
    /// </summary>
    public class cPrintMonitor
    {
        private const int TRACE_NUM = 4;
        private const int MARKER_NUM = 6;
        private const int GRAPH_NUM = 4;

        private eMonitorGrid _GraphGrid = eMonitorGrid.FixedSingle;
        private cInstrumentPara _SpePara = new cInstrumentPara();
        private cTracePara[] _TrcPara = new cTracePara[TRACE_NUM];
        private cMarkerPara[] _MkrPara = new cMarkerPara[MARKER_NUM];
        private cTraceDatas[] _Traces = new cTraceDatas[TRACE_NUM];
        private cMarkerData[] _Markers = new cMarkerData[MARKER_NUM];
        private cMonitorGraphPara[] _GraphPara = new cMonitorGraphPara[GRAPH_NUM];

        /// <summary>
        /// One graph drawer serves every cell; it is loaded again before each graph.
        /// </summary>
        private cPrintMonitorGraph _PrintGraph = new cPrintMonitorGraph();

        public cPrintMonitor()
        {
            // Filled, not just allocated: cPrint.GetMarkerInf reads the marker flags without a
            // null check.
            for (int i = 0; i < TRACE_NUM; i++)
            {
                _TrcPara[i] = new cTracePara();
                _Traces[i] = new cTraceDatas();
            }
            for (int i = 0; i < MARKER_NUM; i++)
            {
                _MkrPara[i] = new cMarkerPara();
                _Markers[i] = new cMarkerData();
            }
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                _GraphPara[i] = new cMonitorGraphPara();
            }
        }

        public eMonitorGrid GraphGrid
        {
            get { return _GraphGrid; }
            set { _GraphGrid = value; }
        }

        public cInstrumentPara SpePara
        {
            get { return _SpePara; }
            set { _SpePara = value; }
        }

        public cTracePara[] TrcPara
        {
            set { _TrcPara = value; }
        }

        public cMarkerPara[] MkrPara
        {
            get { return _MkrPara; }
            set { _MkrPara = value; }
        }

        public cTraceDatas[] Traces
        {
            set { _Traces = value; }
        }

        public cMarkerData[] Markers
        {
            get { return _Markers; }
            set { _Markers = value; }
        }

        public cMonitorGraphPara[] GraphPara
        {
            set { _GraphPara = value; }
        }

        /// <summary>
        /// Draws graph tGraphIndex (0..3) of the monitor into tRect; false if drawing failed.
        /// </summary>
        public bool Print(Graphics tCanvas, Rectangle tRect, int tGraphIndex)
        {
            _PrintGraph.SpePara = _SpePara;
            _PrintGraph.TrcPara = _TrcPara;
            _PrintGraph.TracesData = _Traces;
            _PrintGraph.MkrPara = _MkrPara;
            _PrintGraph.MarkersData = _Markers;
            _PrintGraph.GraphPara = _GraphPara[tGraphIndex];
            return _PrintGraph.Print(tCanvas, tRect);
        }
    }
}
