// Stand-in for the Lacuna.RestClient package (not served by any registry): the members that
// Grant.Bio.Client calls, over HttpClient and Newtonsoft.Json.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Lacuna.RestClient
{
    /// <summary>
    /// Turns a non-success answer into the exception the rest client throws.
    /// </summary>
    public interface IRestExceptionBuilder
    {
        Task<Exception> BuildExceptionAsync(HttpMethod verb, Uri uri, HttpContent content);
    }

    public class RestException : Exception
    {
        public HttpMethod Verb { get; private set; }
        public Uri Uri { get; private set; }

        public RestException(string message, HttpMethod verb, Uri uri) : base(message)
        {
            Verb = verb;
            Uri = uri;
        }
    }

    /// <summary>
    /// JSON rest client: relative paths resolve against EndpointUri, the API key (when not null) goes
    /// in the X-Api-Key header, and any non-success answer is thrown as the exception builder's result.
    /// </summary>
    public class HttpRestClient
    {
        private readonly HttpClient _client = new HttpClient();
        private readonly IRestExceptionBuilder _exceptionBuilder;

        public Uri EndpointUri { get; private set; }
        public string ApiKey { get; private set; }

        public HttpRestClient(Uri endpointUri, IRestExceptionBuilder exceptionBuilder, string apiKey)
        {
            EndpointUri = endpointUri;
            _exceptionBuilder = exceptionBuilder;
            ApiKey = apiKey;
        }

        public Task<HttpResponseMessage> GetAsync(string url)
        {
            return sendAsync(HttpMethod.Get, url, null);
        }

        public Task<HttpResponseMessage> PostAsJsonAsync<T>(string url, T value)
        {
            return sendAsync(HttpMethod.Post, url, toJson(value));
        }

        public Task<HttpResponseMessage> PutAsJsonAsync<T>(string url, T value)
        {
            return sendAsync(HttpMethod.Put, url, toJson(value));
        }

        private static HttpContent toJson<T>(T value)
        {
            return new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");
        }

        private async Task<HttpResponseMessage> sendAsync(HttpMethod verb, string url, HttpContent content)
        {
            var uri = new Uri(EndpointUri, url);
            var request = new HttpRequestMessage(verb, uri) { Content = content };
            if (ApiKey != null) {
                request.Headers.Add("X-Api-Key", ApiKey);
            }
            HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode) {
                throw await _exceptionBuilder.BuildExceptionAsync(verb, uri, response.Content).ConfigureAwait(false);
            }
            return response;
        }
    }

    public static class HttpContentExtensions
    {
        /// <summary>
        /// Reads the content as JSON into T.
        /// </summary>
        public static async Task<T> ReadAsAsyncP<T>(this HttpContent content)
        {
            string json = await content.ReadAsStringAsync().ConfigureAwait(false);
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
