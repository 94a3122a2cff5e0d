/*
 * Opens tool windows for an instrument chosen by device address, and keeps a static list of opened
 * instruments. ConectInstrument shows cDlgInstrumentList, then, by handle type, creates the
 * monitor, spectrogram monitor, file manager, SCPI debug or upgrade form, passing the form given
 * to the constructor and the address. The Monitor and SpecMonitor paths first open a short VISA
 * session to put the instrument in the needed mode, and close it before the window opens. The
 * parent form and the opened list are static, so every instance shares them.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Threading;

using Agilent.N9340B.VISA;
using Agilent.N9340B.UserLib;

namespace Agilent.N9340B.STK
{
	/// <summary>
	/// Opens the instrument windows and keeps the list of opened instruments.
	/// </summary>
	public class cInstrument
	{
        /// <summary>
        /// Static, so each new cInstrument replaces the parent form passed to every later window.
        /// </summary>
        private static Form _MDIParentForm = null;
        /// <summary>
        /// Lookups use Equals, so string entries such as device addresses match by value.
        /// </summary>
        private static ArrayList _OpenedISTList = new ArrayList( );

        #region ISTControl
        public void ConectInstrument( eInstrumentHandleType tISTHandleType )
        {
            #region Upgrade
            // Upgrade returns here without the address dialog and opens the upgrade window with no
            // address.
            if ( tISTHandleType == eInstrumentHandleType.Upgrade )
            {
                cFrmUpgrade tFrmIST = new cFrmUpgrade( _MDIParentForm );
                tFrmIST.Show( );
                return;
            }            
            #endregion

            int tSpa;
            
            cDlgInstrumentList tAdrList = new cDlgInstrumentList();
            tAdrList.ShowDialog();
            // An empty address means no device was chosen, so the dialog is disposed and nothing
            // opens.
            if( "" == tAdrList.VIDeviceAddress ) { tAdrList.Dispose(); return; }

            switch( tISTHandleType )
            {
                case eInstrumentHandleType.Monitor: //Monitor
            
                    #region Connect Instrument
                    // tRM holds the resource manager session and tSpa the instrument session
                    // opened from it.
                    int tRM = 0;

                    VI.OpenResMag( out tRM );
                    VI.OpenInstrument( tRM, tAdrList.VIDeviceAddress, out tSpa );
                    // Puts the instrument in SA mode with measurement off. The false argument
                    // marks writes whose reply is unused, while queries below pass true and use
                    // the returned string.
                    SCPI.StdSCPI( "INST SA", tSpa, false );
                    SCPI.StdSCPI( "INST:MEAS OFF", tSpa, false );
                    // The instrument session is closed before the resource manager, and the
                    // monitor window receives only the address.
                    VI.CloseResMag( tSpa );
                    VI.CloseResMag( tRM );
                    #endregion

                    #region Upload variables
                    cFrmMonitor tFrmMonitor = new cFrmMonitor( _MDIParentForm, tAdrList.VIDeviceAddress );                    
                    tFrmMonitor.Show();
                    #endregion
                    break;

                case eInstrumentHandleType.SpecMonitor:
                    #region Connect Instrument
                    tRM = 0;
                    string tWhichReg = "";

                    VI.OpenResMag( out tRM );
                    VI.OpenInstrument( tRM, tAdrList.VIDeviceAddress, out tSpa );

                    //Check whether the instrument is in XDSL mode or not
                    string tInst = SCPI.StdSCPI( "INST?", tSpa, true );
                    // An instrument in XDSL mode is left as it is and queried under the :XDSL:
                    // prefix. Any other mode is switched to SA and then to the spectrogram
                    // measurement.
                    if ( tInst != "XDSL" )
                    {
                        if ( tInst != "SA" )
                        {
                            SCPI.StdSCPI( "INST SA", tSpa, false );
                            // Waits 1.2 seconds after each mode change before sending the next
                            // command.
                            Thread.Sleep( 1200 );
                        }

                        string tMeas = SCPI.StdSCPI( "INST:MEAS?", tSpa, true );
                        if( tMeas != "SPEC" )
                        {
                            SCPI.StdSCPI( "INST:MEAS SPEC", tSpa, false );
                            Thread.Sleep(1200);
                        }
                        tWhichReg = ":MEAS:SPEC:";
                    }
                    else
                    {
                        tWhichReg = ":XDSL:";
                    }

                    // Sends ":MEAS:SPEC:ALL?" or ":XDSL:ALL?"; the reply only decides whether the
                    // window opens, by comparison with "ERROR".
                    string tAllReply = SCPI.StdSCPI( tWhichReg + "ALL?", tSpa, true );
                    VI.CloseResMag( tSpa );
                    VI.CloseResMag( tRM );
                    #endregion

                    #region Upload variables
                    if( tAllReply != "ERROR" )
                    {
                        cFrmSpecMonitor tFrmIST = new cFrmSpecMonitor( _MDIParentForm, tAdrList.VIDeviceAddress, tWhichReg );                        
                        tFrmIST.Show();
                    }
                    else
                    {
                        MessageBox.Show( "The instrument has no spectrogram measurement \nor the firmware version of the instrument is too low!", "Warning" );
                        // Removes the address from the opened list, so a later SearchIST for it
                        // returns false.
                        RemoveIST( tAdrList.VIDeviceAddress );
                    }
                    #endregion
                    break;

                case eInstrumentHandleType.FileManager:
                    #region Upload variables
                    cFrmFileManager tFrmFM = new cFrmFileManager( _MDIParentForm, tAdrList.VIDeviceAddress );
                    tFrmFM.Show();
                    #endregion
                    break;

                case eInstrumentHandleType.SCPIDebug:
                    #region Upload variables
                    cFrmSCPIDebug tFrmSCPID = new cFrmSCPIDebug( _MDIParentForm, tAdrList.VIDeviceAddress );
                    tFrmSCPID.Show();
                    #endregion
                    break;

                case eInstrumentHandleType.Upgrade:
                    if ( 0 > tAdrList.VIDeviceAddress.IndexOf( "TCPIP" ) )
                    {
                        MessageBox.Show( "The instrument can only be upgraded through lan interface!", "Warning" );
                    }
                    else
                    {
                        cFrmUpgrade tFrmIST = new cFrmUpgrade( _MDIParentForm, tAdrList.VIDeviceAddress );
                        tFrmIST.Show( );
                    }
                    break;
            }
            // Reached by every case after the address dialog, so the dialog is disposed once here.
            tAdrList.Dispose();
        }


        /// <summary>
        /// 添加已经被打开的仪器到列表中
        /// </summary>
        public static void AddIST( object tObj )
        {
            _OpenedISTList.Add( tObj );
        }

        /// <summary>
        /// 查找仪器是否已经在列表中
        /// </summary>
        public static bool SearchIST( object tObj )
        {
            // ArrayList.IndexOf returns -1 when no entry equals tObj.
            if ( -1 == _OpenedISTList.IndexOf( tObj ) )
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 从列表中移除已经被打开的仪器
        /// </summary>
        public static void RemoveIST( object tObj )
        {
            // Removes only the first matching entry, and does nothing if none matches.
            _OpenedISTList.Remove( tObj );
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public cInstrument( Form tForm )
        {
            _MDIParentForm = tForm;
        }
        #endregion

    }
}
