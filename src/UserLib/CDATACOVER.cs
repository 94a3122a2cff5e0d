/*
 * Turns raw numbers into short display strings and converts power levels between dBm, dBmV, dBuV,
 * watts and volts. The three formatters choose a range by magnitude, then either scale the value
 * with an SI suffix or group its digits with spaces. Each converter works in two stages: it maps
 * the source value to dBm, then maps dBm to the target unit, so every pair of units shares the
 * same five formulas. The class holds no state beyond two constants fixed at load, so its static
 * methods can be called in any order.
 */
using System;

namespace Agilent.N9340B.UserLib
{
    public class CDATACOVER
    {
         //对数坐标的值 5=lg5 20=20lg(Sqrt(20))
        private static double LG5 = 10 * Math.Log10(5d);
        /// <summary>
        /// This is 10·log10(20) ≈ 13.01, and LG5 ≈ 6.99. The dB offsets below use them, for example
        /// dBmV = dBm + 40 + LG5 ≈ dBm + 46.99.
        /// </summary>
        private static double LGSQRT20 = 20 * Math.Log10(Math.Sqrt(20d));

        #region 数值大小转换字符

        /// <summary>
        /// Scales the value into [1, 1000) of a prefix band and prints two decimals; each band's
        /// lower bound is inclusive. For example, 2 500 000 gives "2.50M" and 0.0042 gives "4.20m".
        /// </summary>
        public static string DataLevel(double tValue)
        {
            // From 1e12 upward no prefix is used and the mantissa gets three decimals, so 3.5e12
            // gives "3.500e+12".
            if (tValue >= 1000000000000)
            {
                return tValue.ToString("0.000e+00");
            }
            else if (tValue >= 1000000000 && tValue < 1000000000000)
            {
                return (tValue / 1000000000).ToString("0.00") + "G";
            }
            else if (tValue >= 1000000 && tValue < 1000000000)
            {
                return (tValue / 1000000).ToString("0.00") + "M";
            }
            else if (tValue >= 1000 && tValue < 1000000)
            {
                return (tValue / 1000).ToString("0.00") + "k";
            }
            else if (tValue >= 1 && tValue < 1000)
            {
                return (tValue / 1).ToString("0.00");
            }
            else if (tValue >= 0.001 && tValue < 1)
            {
                return (tValue / 0.001).ToString("0.00") + "m";
            }
            else if (tValue >= 0.000001 && tValue < 0.001)
            {
                return (tValue / 0.000001).ToString("0.00") + "u";
            }
            else if (tValue >= 0.000000001 && tValue < 0.000001)
            {
                return (tValue / 0.000000001).ToString("0.00") + "n";
            }
            else if (tValue < 0.000000001)
            {
                // Zero and negative values also land here, because they are below 1e-9; 0 gives
                // "0.000e+00n".
                return (tValue / 0.000000001).ToString("0.000e+00") + "n";
            }
            else return (tValue / 1000).ToString("0.00");
        }


        /// <summary>
        /// Differs from DataLevel only at the two ends: a two-decimal mantissa at 1e12 and above,
        /// and one fixed "n" band for everything under 1e-6.
        /// </summary>
        public static string ShortDataLevel(double tValue)
        {
            if (tValue >= 1000000000000)
            {
                return tValue.ToString("0.00e+00");
            }
            else if (tValue >= 1000000000 && tValue < 1000000000000)
            {
                return (tValue / 1000000000).ToString("0.00") + "G";
            }
            else if (tValue >= 1000000 && tValue < 1000000000)
            {
                return (tValue / 1000000).ToString("0.00") + "M";
            }
            else if (tValue >= 1000 && tValue < 1000000)
            {
                return (tValue / 1000).ToString("0.00") + "k";
            }
            else if (tValue >= 1 && tValue < 1000)
            {
                return (tValue / 1).ToString("0.00");
            }
            else if (tValue >= 0.001 && tValue < 1)
            {
                return (tValue / 0.001).ToString("0.00") + "m";
            }
            else if (tValue >= 0.000001 && tValue < 0.001)
            {
                return (tValue / 0.000001).ToString("0.00") + "u";
            }
            else if (tValue < 0.000001)
            {
                // This branch includes zero and negative values: 5e-8 gives "50.00n" and 0 gives
                // "0.00n".
                return (tValue / 0.000000001).ToString("0.00") + "n";
            }
            else return (tValue / 1000).ToString("0.00");
        }

        /// <summary>
        /// Shows the full value without a prefix, splitting off the sign first so every range test
        /// works on the magnitude.
        /// </summary>
        public static string DataLevelEx(double tValue)
        {
            string sign = "";
            if (tValue < 0)
            {
                sign = "-";
                // After the negation, -0.5 formats as "-0.500". Negative zero is not below zero,
                // so it returns "0".
                tValue = -tValue;
            }
            if (tValue >= 1000000000000)
            {
                return sign + tValue.ToString("0.000e+00");
            }
            else if (tValue >= 1000000000 && tValue < 1000000000000)
            {
                // Spaces in the custom format are literal characters, so digits fill the
                // placeholders from the right and fractions are rounded away: 1234567890.4 gives
                // "1 234 567 890".
                return sign + tValue.ToString("0 000 000 000");
            }
            else if (tValue >= 1000000 && tValue < 1000000000)
            {
                return sign + tValue.ToString("0 000 000");
            }
            else if (tValue >= 1000 && tValue < 1000000)
            {
                return sign + tValue.ToString("0 000");
            }
            else if (tValue >= 1 && tValue < 1000)
            {
                return sign + tValue.ToString("0");
            }
            else if (tValue >= 0.001 && tValue < 1)
            {
                return sign + tValue.ToString("0.000");
            }
            else if (tValue >= 0.000001 && tValue < 0.001)
            {
                // Keeps six decimals in groups of three, so 0.000123456 gives "0.000 123".
                return sign + tValue.ToString("0.000 000");
            }
            else if (tValue > 0 && tValue < 0.000001)
            {
                // 2e-7 gives "2.000e-07". Zero never reaches this branch and falls through to the
                // "0" result.
                return sign + tValue.ToString("0.000e-00");
            }
            else return "0";
        }
        #endregion
        /// <summary>
        /// 打开功率单位的转换
        /// </summary>
        /// <param name="tSValue"></param>
        /// <param name="tSUnit"></param>
        /// <param name="tTUnit"></param>
        /// <returns></returns>
        public static double  ConverUnitValue(double tSValue, EDATAUNIT tSUnit, EDATAUNIT tTUnit)
        {
             //中间变量 修正到dBm的值
            double tMbValue = 0;

               // First stage: normalize the source value to dBm in tMbValue. A unit not listed
               // here leaves tMbValue at 0, which is treated as 0 dBm.
               switch (tSUnit)
               {

                   case EDATAUNIT.dBm:
                       tMbValue = tSValue;
                       break;
                   case EDATAUNIT.dBmV:
                       tMbValue = tSValue - LG5 - 40;
                       break;
                   case EDATAUNIT.dBuV:
                       tMbValue = tSValue - LG5 - 100;
                       break;
                   case EDATAUNIT.W:
                       // Non-positive watts are clamped to 1e-20 so Log10 stays finite; the
                       // clamped value gives -170 dBm.
                       if (0 >= tSValue)
                           tSValue = .00000000000000000001;
                       tMbValue =  10 * Math.Log10(tSValue) + 30;
                       break;
                   case EDATAUNIT.V:
                       if (0 >= tSValue)
                           tSValue = .00000000000000000001;
                       // Adds 20 - LG5 ≈ 13.01 dB, which is exactly undone by the LGSQRT20 step
                       // below. A clamped zero voltage gives about -386.99 dBm.
                       tMbValue = 20 * Math.Log10(tSValue) - LG5 + 20;
                       break;
               }


               // Second stage: convert dBm to the target unit. Starting from 0 dBm, the results
               // are 46.99 dBmV, 106.99 dBuV, 0.001 W and about 0.2236 V.
               switch (tTUnit)
               {
                   case EDATAUNIT.dBm:


                       return tMbValue + 0;
                   case EDATAUNIT.dBmV:

                       return tMbValue+ 40 + LG5;
                   case EDATAUNIT.dBuV:

                       return tMbValue + 100 + LG5;
                   case EDATAUNIT.W:


                       return Math.Pow(10, (tMbValue - 30) / 10);
                   case EDATAUNIT.V:


                       return Math.Pow(10, (tMbValue - LGSQRT20) / 20);
                   // A target unit not listed above returns 0.
                   default: return 0;
               }
            
        }

        /// <summary>
        /// 打开功率单位的转换,结果保留2位小数
        /// </summary>
        /// <param name="tSValue">待转换的数值</param>
        /// <param name="tSUnit">原单位</param>
        /// <param name="tTUnit">转换目标单位</param>
        /// <returns></returns>
        public static double ConverUnitValue(double tSValue, EDATAUNIT tSUnit, EDATAUNIT tTUnit, bool longFormatFlag)
        {
            //中间变量 修正到dBm的值
            double tMbValue = 0;

            // Uses the same two-stage conversion as the three-argument overload, but rounds the dB
            // results.
            switch (tSUnit)
            {

                case EDATAUNIT.dBm:
                    tMbValue = tSValue;
                    break;
                case EDATAUNIT.dBmV:
                    tMbValue = tSValue - LG5 - 40;
                    break;
                case EDATAUNIT.dBuV:
                    tMbValue = tSValue - LG5 - 100;
                    break;
                case EDATAUNIT.W:
                    if (0 >= tSValue)
                        tSValue = .00000000000000000001;
                    tMbValue = 10 * Math.Log10(tSValue) + 30;
                    break;
                case EDATAUNIT.V:
                    if (0 >= tSValue)
                        tSValue = .00000000000000000001;
                    tMbValue = 20 * Math.Log10(tSValue) - LG5 + 20;
                    break;
            }


            switch (tTUnit)
            {
                case EDATAUNIT.dBm:


                    // dB targets are rounded to two decimals, so -10 dBm converted to dBuV gives
                    // 96.99 rather than 96.9897.
                    return Math.Round(tMbValue + 0, 2);
                case EDATAUNIT.dBmV:

                    return Math.Round(tMbValue + 40 + LG5,2);
                case EDATAUNIT.dBuV:

                    return Math.Round(tMbValue + 100 + LG5,2);
                case EDATAUNIT.W:


                    // Linear units are left unrounded; rounding to two decimals would turn 0.001 W
                    // into 0.
                    return Math.Pow(10, (tMbValue - 30) / 10);
                case EDATAUNIT.V:


                    return Math.Pow(10, (tMbValue - LGSQRT20) / 20);
                default: return 0;
            }

        }


        /// <summary>
        /// 增加修正值后，计算屏幕显示值
        /// </summary>
        /// <param name="tSValue">传入单位为tSUnit的值</param>
        /// <param name="tSUnit"></param>
        /// <param name="tOffset"></param>
        /// <returns></returns>
        public static double ValueAddOffset(double tSValue, EDATAUNIT tSUnit, double tOffset)
        {

            //中间变量 修正到dBm的值
            double tMbValue = 0;
            // Converts to dBm, adds tOffset in dB there, then maps back to the same unit, so the
            // offset acts as a gain in every unit.
            switch (tSUnit)
            {

                case EDATAUNIT.dBm:
                    tMbValue = tSValue;
                    break;
                case EDATAUNIT.dBmV:
                    tMbValue = tSValue - LG5 - 40;
                    break;
                case EDATAUNIT.dBuV:
                    tMbValue = tSValue - LG5 - 100;
                    break;

                case EDATAUNIT.W:
                    if (0 >= tSValue)
                        tSValue = .00000000000000000001;
                    tMbValue = 10 * Math.Log10(tSValue) + 30;
                    break;
                case EDATAUNIT.V:
                    if (0 >= tSValue)
                        tSValue = .00000000000000000001;
                    tMbValue = 20 * Math.Log10(tSValue) - LG5 + 20;
                    break;
            }

            //增加修正值
            tMbValue = tMbValue + tOffset;

            // Returns the value in the source unit, with dB results rounded to two decimals.
            switch (tSUnit)
            {
                case EDATAUNIT.dBm:


                    return Math.Round((tMbValue + 0),2);
                case EDATAUNIT.dBmV:

                    return Math.Round((tMbValue + 40 + LG5),2);
                case EDATAUNIT.dBuV:

                    return Math.Round((tMbValue + 100 + LG5),2);
                case EDATAUNIT.W:


                    // In linear units the offset multiplies: 0.001 W with tOffset 3 becomes 4 dBm
                    // and is returned as about 0.00251 W.
                    return Math.Pow(10, (tMbValue - 30) / 10);
                case EDATAUNIT.V:


                    return Math.Pow(10, (tMbValue - LGSQRT20) / 20);
                default: return 0;
            }
        }
    }
}
