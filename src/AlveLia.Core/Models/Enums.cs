/*
 * Enumerations for screen identifiers, connection error kinds, digitize edit modes and button
 * backgrounds.
 */
namespace AlveLia.Core.Models
{
    /// <summary>
    /// 画面の識別子
    /// </summary>
    public enum ViewId { None, Nup, ProgramPrint, ProgramPrintSetting, USER_CONFIRM_REQUEST_002, USER_CONFIRM_READ_003, USER_CONFIRM_ENTRY_004 }

    /// <summary>
    /// 接続エラーの種類
    /// </summary>
    public enum ConnectErrorType { None, TcpDisconnect }

    /// <summary>
    /// デジタイズの編集モード
    /// </summary>
    public enum DigitizerMode { None, TwoPoint, MultiPoint, Delete }

    /// <summary>
    /// ボタン背景(CustomBackground)。小文字は同じ背景の別名
    /// </summary>
    public enum ButtonColor
    {
        Grey, Pink, Pink_Pressed, Blue, Navy, LightBlue, Yellow, Orange, Orange_Pressed, Green,
        /// <summary>
        /// Each lowercase member shares its value with another member: gray equals Grey and white
        /// equals LightBlue, so ToString on such a value may return either name.
        /// </summary>
        gray = Grey, blue = Blue, white = LightBlue
    }
}
