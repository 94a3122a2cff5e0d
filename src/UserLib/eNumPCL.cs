/*
 * Enumerates data units: three decibel scales, then watts and volts, numbered 0 to 4.
 */
namespace Agilent.N9340B.UserLib
{
    public enum EDATAUNIT
    {
        dBm,
        dBmV,
        dBuV,
        W,
        V
    }
}
