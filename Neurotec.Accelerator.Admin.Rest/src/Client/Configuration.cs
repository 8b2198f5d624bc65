using System;
using System.Collections.Generic;
using System.IO;

namespace Neurotec.Accelerator.Admin.Rest.Client
{
    /// <summary>
    /// Where and as whom the Api classes call: base path, credentials, default headers, and the
    /// ApiClient built for the base path.
    /// </summary>
    public class Configuration : IReadableConfiguration
    {
        /// <summary>
        /// Turns a response with status 400 or more, or with no status at all, into an ApiException.
        /// </summary>
        public static readonly ExceptionFactory DefaultExceptionFactory = (methodName, response) =>
        {
            int status = (int)response.StatusCode;
            if (status >= 400)
                return new ApiException(status, string.Format("Error calling {0}: {1}", methodName, response.Content), response.Content);
            if (status == 0)
                return new ApiException(status, string.Format("Error calling {0}: {1}", methodName, response.ErrorMessage), response.ErrorMessage);
            return null;
        };

        private static Configuration _default = new Configuration();

        /// <summary>
        /// The configuration shared by Api classes built without one.
        /// </summary>
        public static Configuration Default
        {
            get { return _default; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                _default = value;
            }
        }

        private string _basePath;
        private int _timeout = 100000;
        private string _userAgent;

        public Configuration()
        {
            DefaultHeader = new Dictionary<string, string>();
            ApiKey = new Dictionary<string, string>();
            ApiKeyPrefix = new Dictionary<string, string>();
            DateTimeFormat = "o";
            TempFolderPath = Path.GetTempPath();
            BasePath = "http://localhost";
        }

        /// <summary>
        /// Gets or sets the client that sends the requests; setting BasePath builds a new one.
        /// </summary>
        public virtual ApiClient ApiClient { get; set; }

        public virtual string BasePath
        {
            get { return _basePath; }
            set
            {
                _basePath = value;
                ApiClient = new ApiClient(value);
                ApiClient.RestClient.Timeout = _timeout;
                if (_userAgent != null)
                    ApiClient.RestClient.UserAgent = _userAgent;
            }
        }

        /// <summary>
        /// Gets or sets the HTTP timeout of the ApiClient (milliseconds).
        /// </summary>
        public virtual int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; ApiClient.RestClient.Timeout = value; }
        }

        public virtual string UserAgent
        {
            get { return _userAgent; }
            set { _userAgent = value; ApiClient.RestClient.UserAgent = value; }
        }

        public virtual IDictionary<string, string> DefaultHeader { get; set; }

        public void AddDefaultHeader(string key, string value)
        {
            DefaultHeader[key] = value;
        }

        /// <summary>
        /// Gets or sets the user name and password; either one non-empty makes the Api classes send Basic authentication.
        /// </summary>
        public virtual string Username { get; set; }

        public virtual string Password { get; set; }

        public virtual string AccessToken { get; set; }

        public virtual IDictionary<string, string> ApiKey { get; set; }

        public virtual IDictionary<string, string> ApiKeyPrefix { get; set; }

        public virtual string DateTimeFormat { get; set; }

        public virtual string TempFolderPath { get; set; }

        public string GetApiKeyWithPrefix(string apiKeyIdentifier)
        {
            string apiKeyValue, apiKeyPrefix;
            ApiKey.TryGetValue(apiKeyIdentifier, out apiKeyValue);
            if (ApiKeyPrefix.TryGetValue(apiKeyIdentifier, out apiKeyPrefix))
                return apiKeyPrefix + " " + apiKeyValue;
            return apiKeyValue;
        }
    }
}
