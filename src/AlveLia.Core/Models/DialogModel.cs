namespace AlveLia.Core.Models
{
    /// <summary>
    /// ダイアログの表示状態
    /// </summary>
    public static class DialogModel
    {
        /// <summary>
        /// ダイアログ表示中
        /// </summary>
        public static bool IsShowingDialog { get; set; }

        /// <summary>
        /// ボタンダイアログの種類
        /// </summary>
        public enum DialogType { ConnectError, ErrorNotConnected, AppStoreAppUpdate }
    }

    /// <summary>
    /// 単一選択ダイアログの結果
    /// </summary>
    public class DialogInfo
    {
        public DialogId Id { get; set; }
        public bool IsOk { get; set; }
        public int Index { get; set; }
    }

    /// <summary>
    /// 単一選択ダイアログの種類
    /// </summary>
    public enum DialogId { Nup }

    /// <summary>
    /// 印刷準備ダイアログの引数(IDialogService.ShowFragmentDialog)
    /// </summary>
    public class ReadyPrintParam
    {
    }
}
