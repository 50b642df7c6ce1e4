namespace TalreBex.Response
{
    /// <summary>
    /// Covariant response holding error message, error code, typed data and a success check.
    /// </summary>
    public interface IResponse<out T> where T : class
    {   
        string ErrorMessage { get; }
        int ErrorCode { get; }
        T Data { get; }
        bool IsOk();
    }
}
