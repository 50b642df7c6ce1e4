namespace TalreBex.Response
{
    /// <summary>
    /// A server reply: its data, or an error code with a message. Code 0 means no error.
    /// </summary>
    public class Response<T> : IResponse<T> where T : class
    {
        public string ErrorMessage { get; set; }
        public int ErrorCode { get; set; }
        public T Data { get; set; }

        public bool IsOk()
        {
            return ErrorCode == 0;
        }
    }
}
