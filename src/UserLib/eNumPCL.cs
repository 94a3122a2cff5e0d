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
 

    /// <summary>
    /// Same signature as PrintDocument.PrintPage, so handlers for that event fit this delegate.
    /// </summary>
    public delegate void PrintPageDelegate(object sender, System.Drawing.Printing.PrintPageEventArgs e);

}
