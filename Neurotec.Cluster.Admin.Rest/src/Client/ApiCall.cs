using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Client
{
    /// <summary>
    /// The request steps that each operation of the Api classes takes, in the order that the
    /// accelerator client's BiographicAttributesAdminApi spells them out: the default headers,
    /// Accept, Basic authentication when a user name or password is set, the JSON body, the call,
    /// the exception factory and then the typed response.
    /// </summary>
    internal static class ApiCall
    {
        internal static ApiResponse<T> Send<T>(IApiAccessor api, string operation, Method method, string path, object body = null,
            Dictionary<string, string> pathParams = null, List<KeyValuePair<string, string>> queryParams = null)
        {
            string contentType;
            Dictionary<string, string> headers = Headers<T>(api, body, out contentType);
            var response = (IRestResponse)api.Configuration.ApiClient.CallApi(path, method, queryParams ?? new List<KeyValuePair<string, string>>(),
                Body(api, body), headers, new Dictionary<string, string>(), new Dictionary<string, FileParameter>(),
                pathParams ?? new Dictionary<string, string>(), contentType);
            return Result<T>(api, operation, response);
        }

        internal static async System.Threading.Tasks.Task<ApiResponse<T>> SendAsync<T>(IApiAccessor api, string operation, Method method, string path, object body = null,
            Dictionary<string, string> pathParams = null, List<KeyValuePair<string, string>> queryParams = null)
        {
            string contentType;
            Dictionary<string, string> headers = Headers<T>(api, body, out contentType);
            var response = (IRestResponse)await api.Configuration.ApiClient.CallApiAsync(path, method, queryParams ?? new List<KeyValuePair<string, string>>(),
                Body(api, body), headers, new Dictionary<string, string>(), new Dictionary<string, FileParameter>(),
                pathParams ?? new Dictionary<string, string>(), contentType);
            return Result<T>(api, operation, response);
        }

        private static Dictionary<string, string> Headers<T>(IApiAccessor api, object body, out string contentType)
        {
            ApiClient client = api.Configuration.ApiClient;
            // Copied per call, so that Accept and Authorization never reach the shared configuration.
            var headers = new Dictionary<string, string>(api.Configuration.DefaultHeader);
            contentType = client.SelectHeaderContentType(new string[] { body is byte[] ? "application/octet-stream" : "application/json" });
            bool binary = typeof(T) == typeof(Stream) || typeof(T) == typeof(byte[]);
            string accept = client.SelectHeaderAccept(new string[] { binary ? "application/octet-stream" : "application/json" });
            if (accept != null)
                headers.Add("Accept", accept);
            if (!string.IsNullOrEmpty(api.Configuration.Username) || !string.IsNullOrEmpty(api.Configuration.Password))
                headers["Authorization"] = "Basic " + ApiClient.Base64Encode(api.Configuration.Username + ":" + api.Configuration.Password);
            return headers;
        }

        private static object Body(IApiAccessor api, object body)
        {
            // Models go out as JSON; raw bytes go out as they are; a null body sends no content.
            if (body != null && body.GetType() != typeof(byte[]))
                return api.Configuration.ApiClient.Serialize(body);
            return body;
        }

        internal static ApiResponse<T> Result<T>(IApiAccessor api, string operation, IRestResponse response)
        {
            if (api.ExceptionFactory != null)
            {
                Exception exception = api.ExceptionFactory(operation, response);
                if (exception != null)
                    throw exception;
            }
            return new ApiResponse<T>((int)response.StatusCode,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
                (T)api.Configuration.ApiClient.Deserialize(response, typeof(T)));
        }

        /// <summary>
        /// Query parameters from name, value pairs; null values are left out, dates use the
        /// configuration's DateTimeFormat and booleans are written in lower case.
        /// </summary>
        internal static List<KeyValuePair<string, string>> Query(IApiAccessor api, params object[] namesAndValues)
        {
            var query = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                object value = namesAndValues[i + 1];
                if (value == null)
                    continue;
                string text;
                if (value is DateTime)
                    text = ((DateTime)value).ToString(api.Configuration.DateTimeFormat, CultureInfo.InvariantCulture);
                else if (value is bool)
                    text = (bool)value ? "true" : "false";
                else
                    text = Convert.ToString(value, CultureInfo.InvariantCulture);
                query.Add(new KeyValuePair<string, string>((string)namesAndValues[i], text));
            }
            return query;
        }

        internal static Dictionary<string, string> PathParam(string name, object value)
        {
            return new Dictionary<string, string> { { name, Convert.ToString(value, CultureInfo.InvariantCulture) } };
        }
    }
}
