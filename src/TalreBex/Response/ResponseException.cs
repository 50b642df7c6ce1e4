using System;

namespace TalreBex.Response
{
    /// <summary>
    /// Carries an error reply (server or client side, see TalreBex.Errors.Error) through a faulted
    /// task; relativeException, when given, is the underlying cause.
    /// </summary>
    public class ResponseException : Exception
    {
        public ResponseException(Response<object> responseError, Exception relativeException)
            : base(responseError == null ? "Response error" : string.Format("Response error {0}: {1}", responseError.ErrorCode, responseError.ErrorMessage), relativeException)
        {
            ResponseError = responseError;
        }

        public Response<object> ResponseError { get; private set; }

        /// <summary>
        /// 0 when there is no reply.
        /// </summary>
        public int ErrorCode
        {
            get { return ResponseError == null ? 0 : ResponseError.ErrorCode; }
        }
    }
}
