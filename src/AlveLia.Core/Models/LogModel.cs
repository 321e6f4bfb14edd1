/*
 * Writes log lines through Trace, each tagged with the calling member's name.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace AlveLia.Core.Models
{
    /// <summary>
    /// ログ出力
    /// </summary>
    public static class LogModel
    {
        /// <summary>
        /// 呼び出し元のメソッド名を付けてログを書く
        /// </summary>
        public static void WriteLog(string message, [CallerMemberName] string caller = "")
        {
            // The compiler fills in caller, so WriteLog("x") called from Run writes "[Run] x".
            Trace.WriteLine($"[{caller}] {message}");
        }
    }
}
