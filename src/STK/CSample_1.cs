namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Selects amplitude or frequency modulation; the values 0 and 1 are fixed.
    /// </summary>
    public enum eAFMType
    {
        AM = 0,
        FM = 1
    }

    /// <summary>
    /// Selects ASK or FSK keying; the values 0 and 1 are fixed.
    /// </summary>
    public enum eAFSKType
    {
        ASK = 0,
        FSK = 1
    }
}
