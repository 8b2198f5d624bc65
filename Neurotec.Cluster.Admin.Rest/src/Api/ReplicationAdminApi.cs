using System;
using System.Collections.Generic;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Calls the admin endpoints of replication between clusters. Each operation comes in a blocking and an
    /// asynchronous form, each also WithHttpInfo (status code and headers); ApiCall takes the
    /// request steps they share.
    /// </summary>
    public class ReplicationAdminApi : IReplicationAdminApi
    {
        /// <summary>
        /// The endpoints, named as /admin/biographic-attributes is: /admin, the resource the
        /// interface names, then what the operation reads, sets or does. Reads are GET; sets and
        /// actions are POST.
        /// </summary>
        private static class Paths
        {
            public const string Status = "/admin/replication/status";
            public const string Configuration = "/admin/replication/configuration";
            public const string SourceConfiguration = "/admin/replication/source-configuration";
        }

        /// <summary>
        /// Both constructors overwrite this with Configuration.DefaultExceptionFactory, so this
        /// lambda, which returns null for every response, never serves a call made after
        /// construction.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        public ReplicationAdminApi(string basePath)
        {
            // Each instance gets a fresh Configuration with only BasePath set, and every other
            // setting keeps its default.
            this.Configuration = new Configuration { BasePath = basePath };
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public ReplicationAdminApi(Configuration configuration = null)
        {
            // When null is passed, Configuration.Default is used. The object is held by reference,
            // not copied, so later changes to it reach this client.
            this.Configuration = configuration ?? Configuration.Default;
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public string GetBasePath()
        {
            // The URL is read from the RestClient, not from Configuration.BasePath, so it reports
            // the address requests actually go to.
            return this.Configuration.ApiClient.RestClient.BaseUrl.ToString();
        }

        public Configuration Configuration { get; set; }

        public ExceptionFactory ExceptionFactory
        {
            get
            {
                // Only one exception can come back per response, so a multicast delegate is refused.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                return _exceptionFactory;
            }
            // The setter takes any delegate, multicast included. The check runs on read, so a bad
            // value fails at first use, not here.
            set { _exceptionFactory = value; }
        }

        public ReplicationStatus GetReplicationStatus()
        {
            return GetReplicationStatusWithHttpInfo().Data;
        }

        public ApiResponse<ReplicationStatus> GetReplicationStatusWithHttpInfo()
        {
            // The sync and async forms pass the same operation name and path, so a change to one
            // must be made to both.
            return ApiCall.Send<ReplicationStatus>(this, "GetReplicationStatus", Method.GET, Paths.Status);
        }

        public async System.Threading.Tasks.Task<ReplicationStatus> GetReplicationStatusAsync()
        {
            return (await GetReplicationStatusAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<ReplicationStatus>> GetReplicationStatusAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<ReplicationStatus>(this, "GetReplicationStatus", Method.GET, Paths.Status);
        }

        /// <summary>
        /// Task is the response type handed to ApiCall. It is not System.Threading.Tasks.Task,
        /// which this file always writes out in full.
        /// </summary>
        public Task SetReplicationConfiguration(ReplicationConfiguration body = null)
        {
            // Only Data is returned, so the status code and headers are dropped. Use the
            // WithHttpInfo form when they matter.
            return SetReplicationConfigurationWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> SetReplicationConfigurationWithHttpInfo(ReplicationConfiguration body = null)
        {
            return ApiCall.Send<Task>(this, "SetReplicationConfiguration", Method.POST, Paths.Configuration, body);
        }

        /// <summary>
        /// body defaults to null and reaches ApiCall unchanged, since nothing here checks it.
        /// </summary>
        public async System.Threading.Tasks.Task<Task> SetReplicationConfigurationAsync(ReplicationConfiguration body = null)
        {
            return (await SetReplicationConfigurationAsyncWithHttpInfo(body)).Data;
        }

        /// <summary>
        /// This method is not async: the task from ApiCall.SendAsync is returned as it stands, and
        /// the caller awaits it.
        /// </summary>
        public System.Threading.Tasks.Task<ApiResponse<Task>> SetReplicationConfigurationAsyncWithHttpInfo(ReplicationConfiguration body = null)
        {
            return ApiCall.SendAsync<Task>(this, "SetReplicationConfiguration", Method.POST, Paths.Configuration, body);
        }

        public Task SetReplicationSourceConfiguration(ReplicationSourceConfiguration body = null)
        {
            return SetReplicationSourceConfigurationWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> SetReplicationSourceConfigurationWithHttpInfo(ReplicationSourceConfiguration body = null)
        {
            return ApiCall.Send<Task>(this, "SetReplicationSourceConfiguration", Method.POST, Paths.SourceConfiguration, body);
        }

        public async System.Threading.Tasks.Task<Task> SetReplicationSourceConfigurationAsync(ReplicationSourceConfiguration body = null)
        {
            return (await SetReplicationSourceConfigurationAsyncWithHttpInfo(body)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> SetReplicationSourceConfigurationAsyncWithHttpInfo(ReplicationSourceConfiguration body = null)
        {
            return ApiCall.SendAsync<Task>(this, "SetReplicationSourceConfiguration", Method.POST, Paths.SourceConfiguration, body);
        }
    }
}
