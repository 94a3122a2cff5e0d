/*
 * Holds one limit-line point: a screen position, a point number, frequency, amplitude and an
 * output graph string. The properties are plain wrappers over private fields, and the six-argument
 * constructor converts the amplitude before storing it.
 */
using System;
using System.Drawing;
using Agilent.N9340B.UserLib;

namespace Agilent.N9340B.STK
{
    public class MSKPoint
    {
        public Point _Point;

        private int number;       //Point number
        private double frequency; //Point frequency
        private double amplitude;  //Point amplitude
        private string outGr;     //Point output graph

        /// <summary>
        /// Leaves every field at its default, with the string null; cN9340LimPara fills its display
        /// array with these.
        /// </summary>
        public MSKPoint() { }

        public MSKPoint(int Num, double Frequency, double Amplitude, string OutGr)
        {
            this.Number = Num;
            this._Frequency = Frequency;
            this._Amplitude = Amplitude;
            this._OutGr = OutGr;
        }

        public MSKPoint(int Num, double Frequency, double Amplitude, string OutGr, EDATAUNIT tUnit, double tOffset)
        {
            this.Number = Num;
            this._Frequency = Frequency;
            // Adds the offset to the given amplitude and passes the sum to
            // CDATACOVER.ConverUnitValue with EDATAUNIT.dBm and tUnit as the units. The result is
            // then rounded to three decimals with Math.Round's default to-even rounding, so 1.2345
            // stays 1.234.
            this._Amplitude = CDATACOVER.ConverUnitValue(Amplitude + tOffset, EDATAUNIT.dBm, tUnit);
            this._Amplitude = Math.Round(_Amplitude, 3);
            this._OutGr = OutGr;
        }

        public int Number
        {
            set { number = value; }
            get { return number; }
        }
        public double _Frequency
        {
            set { frequency = value; }
            get { return frequency; }
        }
        public double _Amplitude
        {
            set { amplitude = value; }
            get { return amplitude; }
        }
        public string _OutGr
        {
            set { outGr = value; }
            get { return outGr; }
        }
    }
}
