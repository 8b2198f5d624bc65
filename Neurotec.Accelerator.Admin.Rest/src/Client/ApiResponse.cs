using System.Collections.Generic;

namespace Neurotec.Accelerator.Admin.Rest.Client
{
    /// <summary>
    /// The status code, headers and deserialized data of an API response.
    /// </summary>
    /// <typeparam name="T">Type of the data.</typeparam>
    public class ApiResponse<T>
    {
        public int StatusCode { get; private set; }

        public IDictionary<string, string> Headers { get; private set; }

        public T Data { get; private set; }

        public ApiResponse(int statusCode, IDictionary<string, string> headers, T data)
        {
            this.StatusCode = statusCode;
            this.Headers = headers;
            this.Data = data;
        }
    }
}
