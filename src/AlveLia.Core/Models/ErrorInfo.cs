namespace AlveLia.Core.Models
{
    /// <summary>
    /// プリンターのエラー情報 (ErrorCode: ink, master, discard, jam)
    /// </summary>
    public class ErrorInfo
    {
        public string ErrorCode { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
