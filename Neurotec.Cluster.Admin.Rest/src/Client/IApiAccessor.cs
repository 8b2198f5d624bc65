using System;

namespace Neurotec.Cluster.Admin.Rest.Client
{
    /// <summary>
    /// Represents configuration aspects required to interact with the API endpoints.
    /// </summary>
    public interface IApiAccessor
    {
        /// <summary>
        /// Gets or sets the configuration object
        /// </summary>
        /// <value>An instance of the Configuration</value>
        Configuration Configuration {get; set;}

        /// <summary>
        /// Gets the base path of the API client.
        /// </summary>
        /// <value>The base path</value>
        String GetBasePath();

        /// <summary>
        /// Gets or sets the exception factory method.
        /// </summary>
        /// <value>The exception factory method.</value>
        ExceptionFactory ExceptionFactory { get; set; }
    }
}
