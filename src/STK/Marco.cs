namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Car.专用语言模式的宏定义 @Car.Playback_Open
    /// </summary>
    public class Marco
    {
        /// <summary>
        ///  表示Playback有数据
        /// </summary>
        public static bool PlaybackOpen=false;


        /// <summary>
        /// Combine必开，Spectrogram必关
        /// </summary>
        public static bool COMBINESPE = true;
    
    }

   
}
