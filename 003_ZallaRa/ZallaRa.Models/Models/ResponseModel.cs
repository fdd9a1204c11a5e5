using System.Net;

namespace ZallaRa.Models
{
    /// <summary>
    /// The outcome of one call to the building API: IsSuccessful is false for an error status and
    /// for a call that never got an answer (StatusCode 0), with the server's or the exception's
    /// message.
    /// </summary>
    public class ResponseModel
    {
        public bool IsSuccessful { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string Message { get; set; }
    }

    public class ResponseModel<T> : ResponseModel
    {
        public T Model { get; set; }
    }
}
