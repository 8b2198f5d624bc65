using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using RestSharp;

namespace Neurotec.Accelerator.Admin.Rest.Client
{
    /// <summary>
    /// Sends the requests that the Api classes build through RestSharp, and turns the models into
    /// JSON and back.
    /// </summary>
    public class ApiClient
    {
        private readonly JsonSerializerSettings serializerSettings = new JsonSerializerSettings
        {
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiClient" /> class for the server at basePath.
        /// </summary>
        /// <param name="basePath">The base path, such as http://127.0.0.1:8080.</param>
        public ApiClient(string basePath)
        {
            if (string.IsNullOrEmpty(basePath))
                throw new ArgumentException("basePath cannot be empty");
            RestClient = new RestClient(basePath);
        }

        /// <summary>
        /// Gets or sets the RestClient that sends the requests.
        /// </summary>
        public RestClient RestClient { get; set; }

        private RestRequest PrepareRequest(string path, Method method, List<KeyValuePair<string, string>> queryParams, object postBody,
            Dictionary<string, string> headerParams, Dictionary<string, string> formParams, Dictionary<string, FileParameter> fileParams,
            Dictionary<string, string> pathParams, string contentType)
        {
            var request = new RestRequest(path, method);
            foreach (var param in pathParams)
                request.AddParameter(param.Key, param.Value, ParameterType.UrlSegment);
            foreach (var param in headerParams)
                request.AddHeader(param.Key, param.Value);
            foreach (var param in queryParams)
                request.AddQueryParameter(param.Key, param.Value);
            foreach (var param in formParams)
                request.AddParameter(param.Key, param.Value);
            foreach (var param in fileParams)
                request.Files.Add(param.Value);
            // A string goes out as the text of the body, a byte[] as its bytes; the content type
            // names the body parameter.
            if (postBody != null)
                request.AddParameter(contentType, postBody, ParameterType.RequestBody);
            return request;
        }

        /// <summary>
        /// Makes the HTTP request and returns the IRestResponse (typed as object, as the Api classes cast it).
        /// </summary>
        public object CallApi(string path, Method method, List<KeyValuePair<string, string>> queryParams, object postBody,
            Dictionary<string, string> headerParams, Dictionary<string, string> formParams, Dictionary<string, FileParameter> fileParams,
            Dictionary<string, string> pathParams, string contentType)
        {
            return RestClient.Execute(PrepareRequest(path, method, queryParams, postBody, headerParams, formParams, fileParams, pathParams, contentType));
        }

        /// <summary>
        /// Makes the HTTP request asynchronously; the task's result is the IRestResponse.
        /// </summary>
        public async System.Threading.Tasks.Task<object> CallApiAsync(string path, Method method, List<KeyValuePair<string, string>> queryParams, object postBody,
            Dictionary<string, string> headerParams, Dictionary<string, string> formParams, Dictionary<string, FileParameter> fileParams,
            Dictionary<string, string> pathParams, string contentType)
        {
            return await RestClient.ExecuteAsync(PrepareRequest(path, method, queryParams, postBody, headerParams, formParams, fileParams, pathParams, contentType));
        }

        /// <summary>
        /// Turns the response body into the given type: raw bytes for byte[], a memory stream for
        /// Stream, the text for string and JSON for everything else.
        /// </summary>
        public object Deserialize(IRestResponse response, Type type)
        {
            if (type == typeof(byte[]))
                return response.RawBytes;
            if (type == typeof(Stream))
                return response.RawBytes == null ? null : new MemoryStream(response.RawBytes);
            if (type == typeof(string))
                return response.Content;
            try
            {
                return JsonConvert.DeserializeObject(response.Content, type, serializerSettings);
            }
            catch (Exception e)
            {
                throw new ApiException(500, e.Message);
            }
        }

        /// <summary>
        /// Serializes a model into JSON.
        /// </summary>
        public string Serialize(object obj)
        {
            try
            {
                return obj != null ? JsonConvert.SerializeObject(obj) : null;
            }
            catch (Exception e)
            {
                throw new ApiException(500, e.Message);
            }
        }

        /// <summary>
        /// Selects the JSON content type if offered, else the first one (null if none).
        /// </summary>
        public string SelectHeaderContentType(string[] contentTypes)
        {
            if (contentTypes.Length == 0)
                return null;
            if (Array.IndexOf(contentTypes, "application/json") >= 0)
                return "application/json";
            return contentTypes[0];
        }

        /// <summary>
        /// Selects JSON for the Accept header if offered, else all of them joined (null if none).
        /// </summary>
        public string SelectHeaderAccept(string[] accepts)
        {
            if (accepts.Length == 0)
                return null;
            if (Array.IndexOf(accepts, "application/json") >= 0)
                return "application/json";
            return string.Join(",", accepts);
        }

        /// <summary>
        /// Encodes a string in Base64 through its UTF-8 bytes.
        /// </summary>
        public static string Base64Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
