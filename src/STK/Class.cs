/*
 * Plain data holders for a spectrum analyzer program: trace buffers, trace and instrument
 * settings, measurement parameters (channel power, ACPR, OBW, FSM, SEM, power meter, limit lines),
 * AM/FM and FSK demodulation values, spectrogram frames and markers, and time values. Nearly every
 * class is public fields with no logic, so callers read and write the state directly and nothing
 * here checks ranges or keeps related fields in step. Constructors or initializers allocate the
 * nested arrays and objects, so those slots are not null. Logic is limited to cTimeSpan, which
 * keeps a derived total, and cSPEPara, which offers a shallow clone.
 */
using System;
using System.Collections;
using Agilent.N9340B.UserLib;

namespace Agilent.N9340B.STK
{
    #region 全局变量定义
    #region 封装好的数据
    /*************************************
     Spectrum Analyzer的测试数据对活
     *************************************/
    public class cTraceDatas
    {
        /// <summary>
        /// Per-point arrays size from this constant: the three trace arrays below and
        /// cSPEFramePara.measValue. Changing it resizes them together, but cN9340LimPara._POINT_NUM
        /// is a separate literal and would not follow.
        /// </summary>
        public const int _DATA_NUM = 461; //Trace中的数据存储数量

        /// <summary>
        /// The three arrays are allocated once per instance with the same length, so index i in
        /// each refers to the same trace point; nothing here resizes them.
        /// </summary>
        public ushort[] _TraceXY = new ushort[_DATA_NUM];  //数据缓冲区，存储ADC直接采样的数据
        public float[] _TraceYData = new float[_DATA_NUM]; //根据当前采样模式，转换后的频率随频率或时间轴变化的Y轴数据,转换后的数据在YUnit单位
        public double[] _TraceXData = new double[_DATA_NUM];//仪器的X轴数据

        /// <summary>
        /// Starts at 0 on a new instance; nothing in this class increments or resets it.
        /// </summary>
        public UInt32 _AVGConut;	   //在求平均值时使用
    }

    /*************************************
     Spectrum Analyzer各种运行参数对活
     *************************************/
    public class cTracePara
    {
        /// <summary>
        /// A new instance has every byte at 0, which by the codes listed here means upper half,
        /// Clear/Write, DTE off and the mul operation.
        /// </summary>
        public byte _TraceHalf;			//0=上半部分，1=下半部分
        public byte _TraceMode;			//0=Clear/Write, 1=Max, 2=Min, 3=Average, 4=View
        public byte _TraceDte;				//0=off，1=on	//DTE是相对于trace基础上的数学函数
        public byte _TraceDteflag;			//0=mul，1=div，2=add, 3=sub  //DTE是相对于trace基础上的数学函数
        /// <summary>
        /// Nothing here checks the 2~500 range, and a new instance holds 0, so whoever sets this
        /// field must keep it in that range.
        /// </summary>
        public ushort _TraceVideoAvgValue;  		//2~500 显示的点数比率
        public byte _TraceAvgflag;			// 0=简单平均，1=PowAve，//图标显示，前面需加上 T1，T2
    }

    /// <summary>
    /// Instrument-wide settings shared as one object; most settings are a byte flag choosing a mode
    /// plus a double holding the value used in that mode.
    /// </summary>
    public class cInstrumentPara
    {
        public byte flag_Atten;			//衰减器
        public byte flag_PreAmp;			//前置放大器
        public byte flag_PSD;			//相位噪声
        public bool flag_PSDEnable;			//是否显示相位噪声菜单
        public byte flag_Scale;			//刻度，0 = log, 1 = lin	
        public byte flag_ScaleType;		//采样类型 0 = linear trace data, 1 = downsampled, 2 = smooth
        public byte value_Atten;			//衰减量，单位dBm
        public byte flag_RBW;				//RBW设置标志
        public byte flag_VBW;				//VBW设置标志
        public byte flag_BW;				//VBW与RBW的比值设置标志
        public byte flag_SwpTime;			//扫描时间设置标志
        public byte flag_Swp;				//扫描时间：0=auto,1=manual		//FFT
        public byte flag_FastSwp;			//Fast Swp : 0=off, 1=on			//FFT
        public byte flag_Average;			//trace相加求平均次数的设置标志
        public byte flag_AM, flag_FM, flag_ExtIn; //解调
        /// <summary>
        /// RefLevel and RefLeveldBm are separate fields and nothing here converts between them, so
        /// code that changes one must also update the other.
        /// </summary>
        public double RefLevel;			//刻度值参考等级，单位由YUnit定
        public double RefLeveldBm;		//以dBm为单位的参考等级值
        public double RefOffset;			//刻度值相对失真保持cTraceDatas._TraceYData数据的原始状态
        /// <summary>
        /// CenterFreq, Span, StartFreq and EndFreq are stored independently; this class derives
        /// none of them from the others.
        /// </summary>
        public double CenterFreq;			//中心频率
        public double CenterFreqStep;		//中心频率步进
        public double Span;				//扫描宽度
        public double StartFreq;			//扫描起始频率
        public double EndFreq;			//扫描终止频率
        public double VBW;				//VBW设置是数值
        public double RBW;				//RBW设置是数值
        public double SwpTime;			//扫描时间设置
        public double VBWrbm;				//VBW设置是的比例
        public byte flag_UnCal;
        public byte flag_FFT;				// 1=ON, 0=OFF
        /// <summary>
        /// flag_YLog and flag_YLin are two separate bytes with the same described encoding; nothing
        /// ties their values together.
        /// </summary>
        public byte flag_YLog;			// 0 = linear, Ylin (W, V); 1 = log, YLog (dBm, dBuV), ...	
        public byte flag_YLin;			// 0 = linear, Ylin (W, V); 1 = log, YLog (dBm, dBuV), ...	
        /// <summary>
        /// The four Span0_ fields are only plain storage; their meaning comes from the code that
        /// reads them.
        /// </summary>
        public byte Span0_ETrg;			// sweep time为零扫宽模式的参数
        public byte Span0_Mode;			// sweep time为零扫宽模式的参数
        public UInt16 Span0_VtrgX;			// sweep time为零扫宽模式的参数
        public double Span0_VtrgValue;		// sweep time为零扫宽模式的参数
        public byte flag_OL;				// 获取adt8in或adt8out参数

        public bool flag_CMM;
        /// <summary>
        /// Until assigned this holds the EDATAUNIT value 0.
        /// </summary>
        public EDATAUNIT CYUnit; //当前Y轴的单位

        /// <summary>
        /// 根据当前参考值在dBm单位下的值，返回当前参考值单位下的值
        /// </summary>
        /// <param name="dBmValue">以dBm单位下的值</param> 
        /// <returns>返回当前参考值单位下的值</returns>
        public double ReturnPSDValue(double dBmValue)
        {
            return dBmValue;
        }

        /// <summary>
        /// 根据当前参考值在其他单位下的值(线性)，返回当前参考值单位下的值
        /// </summary>
        /// <param name="linUnitValue">以其他单位下的值</param> 
        /// <param name="unit">该值的单位</param> 
        /// <returns>返回当前参考值单位下的值</returns>
        public double ReturnLinUnitPSDValue(double linUnitValue, EDATAUNIT unit)
        {
            return linUnitValue;
        }

    }

    /*************************************
    Power各种运行参数对活
    *************************************/
    public class cChannelPowerPara
    {
        public ushort IBWx1;
        public ushort IBWx2;
        public double IBW;		//积分通道宽度(Hz)
        public double power;		//Power
        public double density;   //Power密度
    }
    public class cACPRPara
    {
        public ushort x1;			//Main对应的数据坐标域
        public ushort x2;
        public ushort xl1;			//Lower对应的数据坐标域
        public ushort xl2;
        public ushort xu1;			//Upper对应的数据坐标域
        public ushort xu2;
        public double main;		//Main channel bandwidth (MHz)
        public double adjacent;		//adjacent channel spacing (MHz)
        public double offset;		//积分通道偏离中心(MHz)
        public double lowerpower;	//ACPR (dBr)
        public double upperpower;	//ACPR (dBr)
        public double mainpower;
    }
    /*************************************
    About Time
    *************************************/
    public class cTime
    {
        public byte msecond;
        public byte second;
        public byte minute;
        public byte hour;
        public byte day;			//0x00 = Sunday, 0x01 = Monday，0x02 = Tuesday，0x03 = Wednesday，0x04 = Thursday，0x05 = Friday，0x06 = Saturday
        public byte date;
        public byte month;
        public UInt16 year;
    };

    /// <summary>
    /// Splits a duration into hours, minutes and seconds and keeps their total in seconds, updated
    /// on every set, so reading totalSeconds does no work.
    /// </summary>
    public class cTimeSpan
    {
        private int _Hours;
        private int _Minutes;
        private int _Seconds;
        private int _totalSeconds;

        public int Hours
        {
            get { return _Hours; }
            set
            {
                _Hours = value;

                // Each setter recomputes the total from all three parts, so the order of sets does
                // not matter: Hours=1, Minutes=2, Seconds=3 gives 3600+120+3 = 3723. The parts are
                // not normalised, so Minutes=90 adds 5400 seconds, and negative parts subtract.
                _totalSeconds = 60 * 60 * _Hours + 60 * _Minutes + _Seconds;
            }
        }
        public int Minutes
        {
            get { return _Minutes; }
            set
            {
                _Minutes = value;
                _totalSeconds = 60 * 60 * _Hours + 60 * _Minutes + _Seconds;
            }
        }
        public int Seconds
        {
            get { return _Seconds; }
            set
            {
                _Seconds = value;
                // The arithmetic is int and unchecked by default, so Hours above 596523 overflows
                // and wraps the total.
                _totalSeconds = 60 * 60 * _Hours + 60 * _Minutes + _Seconds;
            }
        }

        /// <summary>
        /// Read-only, so the total can only change through the three setters; a new instance
        /// reports 0.
        /// </summary>
        public int totalSeconds
        {
            get { return _totalSeconds; }
        }

    }


    public class cTGNPara
    {
        public byte outputflag;		//对应标节中，定义mTgenFlag的参数
        public byte normflag;
        public byte savetrace;
        public byte reftraceflag;
        public UInt16 normposnypoint;
        public double normposnoridata;
        public double ampt;
        public double amptstep;
        public double amptoffset;
        public double normlvl;
    }
    /// <summary>
    /// Fields split into S_-prefixed and R_-prefixed groups; most R_ values come as a
    /// current/Max/Min triple of floats.
    /// </summary>
    public class cAFMPara
    {
        public byte S_U8IFBWFlag;
        public byte S_U8EqLPFFlag;
        public byte S_U8AveFlag;
        public byte S_U8AveNum;
        public byte S_U8Avecnt;
        public byte S_U8ResultTypeFlag;
        public byte S_U8XAutoScaleFlag;
        public byte S_U8XRefPosition;
        public byte S_U8YRefPosition;
        public byte S_U8Detector;
        public byte S_U8PeakHoldFlag;
        public byte S_U8LimitFlag;
        public byte S_U8SingContFlag;
        public byte S_U8AutoCarrFreqFlag;
        public byte S_U8EqLPF;
        public byte S_U8VCOcode;
        public byte S_U8YAutoScaleFlag;
        public float S_FTIFBW;
        public float S_FTYRefValue;
        public float S_FTYScaleDiv;
        public float S_FTExtGain;
        public float S_FTXScaleDiv;
        public float S_FTXRefValue;
        public float S_FTLmCarrPow;
        public float S_FTLmDFUp;
        public float S_FTLmDFLow;
        public float S_FTLmCarrFreqOff;
        public double S_DBcarrfreq;
        public double S_DBCarrFreqStep;
        public byte R_U8AutoEqLPF;
        public float R_FTCarrPow;
        public float R_FTCarrPowMax;
        public float R_FTCarrPowMin;
        public float R_FTDepthDevi;		//FM,PM,ASK结果
        public float R_FTDepthDeviMax;
        public float R_FTDepthDeviMin;
        public float R_FTModRate;		//模拟解调结果
        public float R_FTModRateMax;
        public float R_FTModRateMin;
        public float R_FTSINAD;			//SINAD
        public float R_FTSINADMax;
        public float R_FTSINADMin;
        public float R_FTCarrFreqOff;		//载波偏离
        public float R_FTCarrFreqOffMax;
        public float R_FTCarrFreqOffMin;
        public float R_FTAutoIFBW;
        public float R_FTAutoXScaleDIV;
        public float R_FTMaxXaxis;
        public float R_FTYScaleDiv;

    }
    /// <summary>
    /// Uses the same S_/R_ split as cAFMPara; the ASK rise, fall and width values come as
    /// Max/Ave/Min triples.
    /// </summary>
    public class cAFSKPara
    {
        public byte S_U8MeasFilter;		//调制滤波类型
        public byte S_U8RefFilter;		//参考滤波类型
        public byte S_U8FiltSymbol;		//参考滤波符号
        public byte S_U8AveFlag;		//平均方式
        public byte S_U8AveNum;
        public byte S_U8Avecnt;
        public byte S_U8XAutoScaleFlag;
        public byte S_U8YRefPosition;
        public byte S_U8XRefPosition;
        public byte S_U8LimitFlag;
        public byte S_U8SingContFlag;
        public byte S_U8AutoCarrFreqFlag;
        public byte S_U8TriggerFlag;
        public byte S_U8TrigDelayFlag;
        public byte S_U8TrigSlop;
        public byte S_U8YAutoScaleFlag;
        public byte S_U8ViewDispFlag;		//Sample Point显示选择
        public byte S_U8VCOcode;		//ASK码
        public UInt16 S_U16MeasLength;
        public float S_FTXRefValue;
        public float S_FTXScaleDiv;
        public float S_FTSymbolRate;
        public float S_FTAlphaBbT;
        public float S_FTYRefValue;
        public float S_FTYScaleDiv;
        public float S_FTExtGain;
        public float S_FTLmCarrPow;		//载波功率限值
        public float S_FTLmDFUp;
        public float S_FTLmDFLow;
        public float S_FTLmCarrFreqOff;
        public float S_FTTrigLevel;
        public float S_FTTrigDelay;
        public float S_FTASKThreshold;
        public double S_DBcarrfreq;
        public double S_DBCarrFreqStep;
        public float R_FTCarrPow;		//载波功率结果
        public float R_FTCarrPowMax;
        public float R_FTCarrPowMin;
        public float R_FTCarrFreqOff;
        public float R_FTCarrFreqOffMax;
        public float R_FTCarrFreqOffMin;
        public float R_FTFSKMagErr;		//FSK幅度误差
        public float R_FTFSKMagErrMax;
        public float R_FTFSKMagErrMin;
        public float R_FTFSKError;		//FSK误差
        public float R_FTFSKErrorMax;
        public float R_FTFSKErrorMin;
        public float R_FTASKError;		//ASK误差
        public float R_FTASKErrorMax;
        public float R_FTASKErrorMin;
        public float R_FTFSKDevi;
        public float R_FTFSKDeviMax;
        public float R_FTFSKDeviMin;
        public float R_FTASKIndex;
        public float R_FTASKIndexMax;
        public float R_FTASKIndexMin;
        public float R_FTASKDepth;
        public float R_FTASKDepthMax;
        public float R_FTASKDepthMin;
        public float R_FTASKOccupy;
        public float R_FTASKOccupyMax;
        public float R_FTASKOccupyMin;
        public float R_FTASKRiseMax;
        public float R_FTASKRiseAve;
        public float R_FTASKRiseMin;
        public float R_FTASKFallMax;
        public float R_FTASKFallAve;
        public float R_FTASKFallMin;
        public float R_FTASKOnWidthMax;
        public float R_FTASKOnWidthMin;
        public float R_FTASKOnWidthAve;
        public float R_FTASKOffWidthMax;
        public float R_FTASKOffWidthMin;
        public float R_FTASKOffWidthAve;
        public float R_FTYScaleDiv;
    }

    /*************************************
     Marker data and flags
     *************************************/
    public class cMarkerData
    {
        public ushort _MakerX;              //point index 0..460
        public ushort _MakerY;              //screen Y 0..350
        public double _MakerXValue;
        public double _MakerYValue;
        public double _MakerYValuedBm;
        /// <summary>
        /// The Delta fields mirror the marker fields above: integer position, converted values, and
        /// a dBm copy of the Y value.
        /// </summary>
        public ushort _DeltaX;
        public ushort _DeltaY;
        public double _DeltaXValue;
        public double _DeltaYValue;
        public double _DeltaYValuedBm;
        /// <summary>
        /// The two Set fields are doubles kept next to the delta result values; nothing here
        /// relates them.
        /// </summary>
        public double _DeltaXValueSet;
        public double _DeltaYValueSet;
    }

    public class cMarkerPara
    {
        public byte _flag_MarkerOn;         //1 = on
        public byte _flag_DeltaOn;          //1 = delta
        public byte _flag_Mode;             //0 = normal, 1 = freq count, 2 = noise
        public byte _flag_Trace;            //trace index 0..3
    }

    public class cMonitorGraphPara
    {
        /// <summary>
        /// Fixed sizes: four trace slots, six marker slots and 53 label slots, all false on a new
        /// instance; _ActiveTrace starts at 0.
        /// </summary>
        public bool[] _TraceVisible = new bool[4];
        public bool[] _MarkerVisible = new bool[6];
        public bool[] _LableSpecialflag = new bool[53];
        public bool[] _LableVisible = new bool[53];
        public int _ActiveTrace;
    }

    /*************************************
     Measurement parameters
     *************************************/
    public class cOBWPara
    {
        public ushort x1;
        public ushort x2;
        public byte method;                 //0 = percent, else dBc
        public float percent;
        public float dbc;
        public ushort key;
        public double bw;
        public double bcentroid;
    }

    public class cFSMPara
    {
        public byte limitSwitch;
        public byte limitBeep;
        public double upperLimit;
        public ushort upperLimity;
        public double upperLimitOld;
        public ushort upperLimitOldy;
        public double lowerLimit;
        public ushort lowerLimity;
        public double lowerLimitOld;
        public ushort lowerLimitOldy;
        public ushort antennaPoint;
        public double antStartFreq;
        public double antStopFreq;
        /// <summary>
        /// antFileName and antFilePath are byte arrays with no initializer, so they stay null until
        /// assigned.
        /// </summary>
        public byte[] antFileName;
        public byte[] antFilePath;
    }

    public class cSEMOffsetPara
    {
        public byte startFreqFlag;
        public byte swpTimeFlag;
        public byte rbwFlag;
        public byte absStopFlag;
        public byte relStopFlag;
        public byte failMask;
        public byte failPassLower;
        public byte failPassUpper;
        public ushort measBw;
        public double startFreq;
        public double stopFreq;
        public double swpTime;
        public double rbw;
        public float totalPwrLower;
        public float totalPwrUpper;
        public float absStart;
        public float absStop;
        public float relStart;
        public float relStop;
        public double peakFreqLower;
        public double peakFreqUpper;
    }

    public class cSEMPara
    {
        public byte avgFlag;
        public byte swpTimeFlag;
        public byte rbwFlag;
        public byte totalPwrFlag;
        public byte measType;
        public ushort avgNum;
        public double chanCf;
        public double intBw;
        public double spanBw;
        public double sweTime;
        public double rbw;
        public float totalPwr;
        public ushort key;
        /// <summary>
        /// Sized from the eOffBand.TOTAL enum member, so adding offset bands to that enum grows
        /// this array.
        /// </summary>
        public cSEMOffsetPara[] offset = new cSEMOffsetPara[(int)eOffBand.TOTAL];

        /// <summary>
        /// Field initializers run before this body, so offset already has its length here; the loop
        /// fills every slot so no entry is null.
        /// </summary>
        public cSEMPara()
        {
            for (int i = 0; i < offset.Length; i++)
                offset[i] = new cSEMOffsetPara();
        }
    }

    public class cPowPara
    {
        public float RefCalFac;
        public float Top;
        public float Bottom;
        public double Frequency;
        public float UpperLimit;
        public float LowerLimit;
        public float Rel;
        public float Offset;
        public ushort AutoZeroFlag, AutoCalFlag, DispAutoRangeFlag, PowerAutoRangeFlag, PowerRangeFlag;
        public ushort LimitFlag, LimitFailFlag, LimitBeepFlag, RelFlag, OffsetFlag, AverageFlag;
        public ushort AutoAvgCntFlag, StepDetectFlag, ConnectFlag, Resolution, AvgCnt, LimitFailCnt;
        public ushort DisplayMode, EditingType, ZeroTypeFlag;
        public double MeasInterval;
    }

    public class cN9340LimPara
    {
        /// <summary>
        /// Matches the trace point count by value only; it is not tied to cTraceDatas._DATA_NUM.
        /// </summary>
        public const int _POINT_NUM = 461;

        public double StartF;               //MHz
        public double StopF;                //MHz
        public double RefLev;
        public double Offset;
        public byte ScaleType;              //0 = log, 1 = lin
        public int ScaleDiv;                //1, 2, 5, 10
        public EDATAUNIT DataUnit;
        public EDATAUNIT DefDataUnit;
        public byte XType;                  //0 = freq, 1 = time
        public byte XMode;                  //0 = fixed, 1 = relative
        /// <summary>
        /// MSKPoints is a fixed 461-slot array indexed by point; MSKPointList starts empty, holds
        /// untyped objects, and grows as entries are added.
        /// </summary>
        public MSKPoint[] MSKPoints = new MSKPoint[_POINT_NUM];     //display points
        public ArrayList MSKPointList = new ArrayList();            //edit points

        /// <summary>
        /// Fills every display slot with a default MSKPoint, so indexing MSKPoints never returns
        /// null.
        /// </summary>
        public cN9340LimPara()
        {
            for (int i = 0; i < _POINT_NUM; i++)
                MSKPoints[i] = new MSKPoint();
        }
    }

    /*************************************
     Spectrogram
     *************************************/
    public class cSPEMeasPara
    {
        public double startFreq;
        public double stopFreq;
        public double freqSpan;
    }

    public class cSPEFramePara
    {
        public double measTime;             //s since start
        public cSPEMeasPara measPara = new cSPEMeasPara();
        public cTime absTime = new cTime();
        /// <summary>
        /// One value per trace point, so each spectrogram frame stores a full sweep of 461 floats.
        /// </summary>
        public float[] measValue = new float[cTraceDatas._DATA_NUM];
    }

    public class cSPEPara
    {
        /// <summary>
        /// A new instance holds 0 in every byte flag, which by the codes listed means RUN and the
        /// Normal detector.
        /// </summary>
        public byte runningLFlag;           //0 = RUN, 1 = PAUSE
        public byte UGIntervalFlag;
        public double UGInterval;
        public ushort frameSkip;
        public byte paletteType;
        public byte detectorType;           //0 Normal, 1 Average, 2 Pos Peak, 3 Sample, 4 Neg Peak
        public byte averageFlag;
        public ushort averageNum;
        public ushort averageCount;
        public int frameCount;
        /// <summary>
        /// An untyped ArrayList, so entries come back as object and must be cast by the reader.
        /// </summary>
        public ArrayList frame = new ArrayList();

        /// <summary>
        /// Copies the settings; the new frame list holds the same frame objects.
        /// </summary>
        public cSPEPara Clone()
        {
            // MemberwiseClone copies every value field and copies the frame reference, which
            // points to the same list.
            cSPEPara tPara = (cSPEPara)MemberwiseClone();
            // Replacing frame with a new list means adding or removing frames in the clone leaves
            // this instance's list untouched; changes made inside a shared frame object still show
            // in both.
            tPara.frame = new ArrayList(frame);
            return tPara;
        }
    }

    public class cSPEMarker
    {
        public byte stateFlag;              //1 = on
        public int frameNum;
        public double freq;
        public int xindex;
        public float value;
        public double time;
        /// <summary>
        /// Unlike pointFrame, absTime has no initializer, so it is null until assigned.
        /// </summary>
        public cTime absTime;
        public cSPEFramePara pointFrame = new cSPEFramePara();
    }

    public class cSPESaveFilePara
    {
        public bool autoSaveFlag;
        public eSaveType autoSaveType;
        public string filePath;
        public string fileName;
        public int frameNum;
        /// <summary>
        /// A cTimeSpan is created with the object, so timeSpan is never null on a new instance;
        /// timePoint starts as DateTime.MinValue.
        /// </summary>
        public cTimeSpan timeSpan = new cTimeSpan();
        public DateTime timePoint;
    }

    /// <summary>
    /// Application-wide values.
    /// </summary>
    public class cSystem
    {
        /// <summary>
        /// Static and null until some code assigns it.
        /// </summary>
        public static string _ApplicatinPath;   //application folder, no trailing separator
    }
    #endregion
    #endregion
}
