using System;
using System.Collections.Generic;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Calls the admin endpoints of the VPN service, its certificates and client bundles. Each operation comes in a blocking and an
    /// asynchronous form, each also WithHttpInfo (status code and headers); ApiCall takes the
    /// request steps they share.
    /// </summary>
    public class VpnAdminApi : IVpnAdminApi
    {
        /// <summary>
        /// The endpoints, named as /admin/biographic-attributes is: /admin, the resource the
        /// interface names, then what the operation reads, sets or does. Reads are GET; sets and
        /// actions are POST.
        /// </summary>
        private static class Paths
        {
            /// <summary>
            /// A POST to this path generates the authority. Its state is read by GET from the
            /// /status sub-path, which is a separate constant.
            /// </summary>
            public const string CertificateAuthority = "/admin/vpn/ca";
            public const string CertificateAuthorityStatus = "/admin/vpn/ca/status";
            public const string ServerCertificate = "/admin/vpn/server-certificate";
            /// <summary>
            /// A POST here creates a bundle from a VpnBundleRequest, and ClientBundle reads one
            /// back by name.
            /// </summary>
            public const string ClientBundles = "/admin/vpn/bundles";
            /// <summary>
            /// {name} is a placeholder filled by ApiCall.PathParam("name", …), so that key must
            /// match the text in the braces.
            /// </summary>
            public const string ClientBundle = "/admin/vpn/bundles/{name}";
            /// <summary>
            /// The route is written with the singular "bundle" and is distinct from the
            /// /admin/vpn/bundles paths above.
            /// </summary>
            public const string InstallBundle = "/admin/vpn/bundle/install";
            /// <summary>
            /// Configuration, Mode and AutoStart each take a GET to read and a POST to set at one
            /// path.
            /// </summary>
            public const string Configuration = "/admin/vpn/configuration";
            public const string Info = "/admin/vpn/info";
            public const string Mode = "/admin/vpn/mode";
            public const string AutoStart = "/admin/vpn/autostart";
            public const string Start = "/admin/vpn/start";
            public const string Stop = "/admin/vpn/stop";
        }

        /// <summary>
        /// This placeholder is always replaced by Configuration.DefaultExceptionFactory in the
        /// constructors.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        public VpnAdminApi(string basePath)
        {
            // Only BasePath is set, and every other setting keeps the defaults of a new
            // Configuration.
            this.Configuration = new Configuration { BasePath = basePath };
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public VpnAdminApi(Configuration configuration = null)
        {
            // With no argument, Configuration.Default is held by reference, so changes to it made
            // elsewhere reach this client.
            this.Configuration = configuration ?? Configuration.Default;
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public string GetBasePath()
        {
            // This reports the RestClient's BaseUrl, which is the address requests go to.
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
            // No check is made on set. The multicast check in the getter fires on the next read.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// The POST carries no body. The request alone triggers generation.
        /// </summary>
        public Task GenerateCertificateAuthority()
        {
            return GenerateCertificateAuthorityWithHttpInfo().Data;
        }

        /// <summary>
        /// The sync and async forms pass the same operation name and path, so they must change
        /// together.
        /// </summary>
        public ApiResponse<Task> GenerateCertificateAuthorityWithHttpInfo()
        {
            return ApiCall.Send<Task>(this, "GenerateCertificateAuthority", Method.POST, Paths.CertificateAuthority);
        }

        public async System.Threading.Tasks.Task<Task> GenerateCertificateAuthorityAsync()
        {
            return (await GenerateCertificateAuthorityAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> GenerateCertificateAuthorityAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<Task>(this, "GenerateCertificateAuthority", Method.POST, Paths.CertificateAuthority);
        }

        /// <summary>
        /// body defaults to null and reaches ApiCall unchanged, since nothing here checks it.
        /// </summary>
        public Task GenerateClientBundle(VpnBundleRequest body = null)
        {
            return GenerateClientBundleWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> GenerateClientBundleWithHttpInfo(VpnBundleRequest body = null)
        {
            return ApiCall.Send<Task>(this, "GenerateClientBundle", Method.POST, Paths.ClientBundles, body);
        }

        public async System.Threading.Tasks.Task<Task> GenerateClientBundleAsync(VpnBundleRequest body = null)
        {
            return (await GenerateClientBundleAsyncWithHttpInfo(body)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> GenerateClientBundleAsyncWithHttpInfo(VpnBundleRequest body = null)
        {
            return ApiCall.SendAsync<Task>(this, "GenerateClientBundle", Method.POST, Paths.ClientBundles, body);
        }

        /// <summary>
        /// Like the authority, the server certificate is generated by a POST with no body. Nothing
        /// here checks that an authority exists first.
        /// </summary>
        public Task GenerateServerCertificate()
        {
            return GenerateServerCertificateWithHttpInfo().Data;
        }

        public ApiResponse<Task> GenerateServerCertificateWithHttpInfo()
        {
            return ApiCall.Send<Task>(this, "GenerateServerCertificate", Method.POST, Paths.ServerCertificate);
        }

        public async System.Threading.Tasks.Task<Task> GenerateServerCertificateAsync()
        {
            return (await GenerateServerCertificateAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> GenerateServerCertificateAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<Task>(this, "GenerateServerCertificate", Method.POST, Paths.ServerCertificate);
        }

        /// <summary>
        /// The status comes back as CertificateStatus from the /ca/status sub-path, not from the
        /// /ca path that generates.
        /// </summary>
        public CertificateStatus GetCertificateAuthorityStatus()
        {
            return GetCertificateAuthorityStatusWithHttpInfo().Data;
        }

        public ApiResponse<CertificateStatus> GetCertificateAuthorityStatusWithHttpInfo()
        {
            return ApiCall.Send<CertificateStatus>(this, "GetCertificateAuthorityStatus", Method.GET, Paths.CertificateAuthorityStatus);
        }

        public async System.Threading.Tasks.Task<CertificateStatus> GetCertificateAuthorityStatusAsync()
        {
            return (await GetCertificateAuthorityStatusAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<CertificateStatus>> GetCertificateAuthorityStatusAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<CertificateStatus>(this, "GetCertificateAuthorityStatus", Method.GET, Paths.CertificateAuthorityStatus);
        }

        /// <summary>
        /// name goes into the URL path, not the query string. How a null name is handled is left to
        /// ApiCall.PathParam.
        /// </summary>
        public FileWrapper GetClientBundle(string name)
        {
            return GetClientBundleWithHttpInfo(name).Data;
        }

        public ApiResponse<FileWrapper> GetClientBundleWithHttpInfo(string name)
        {
            // The key "name" must stay equal to the placeholder in Paths.ClientBundle, or the
            // template is left unfilled.
            return ApiCall.Send<FileWrapper>(this, "GetClientBundle", Method.GET, Paths.ClientBundle, pathParams: ApiCall.PathParam("name", name));
        }

        public async System.Threading.Tasks.Task<FileWrapper> GetClientBundleAsync(string name)
        {
            return (await GetClientBundleAsyncWithHttpInfo(name)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<FileWrapper>> GetClientBundleAsyncWithHttpInfo(string name)
        {
            return ApiCall.SendAsync<FileWrapper>(this, "GetClientBundle", Method.GET, Paths.ClientBundle, pathParams: ApiCall.PathParam("name", name));
        }

        /// <summary>
        /// VpnConfiguration is both the read result and the SetVpnConfiguration body, so a value
        /// read can be posted back as it is.
        /// </summary>
        public VpnConfiguration GetVpnConfiguration()
        {
            return GetVpnConfigurationWithHttpInfo().Data;
        }

        public ApiResponse<VpnConfiguration> GetVpnConfigurationWithHttpInfo()
        {
            return ApiCall.Send<VpnConfiguration>(this, "GetVpnConfiguration", Method.GET, Paths.Configuration);
        }

        public async System.Threading.Tasks.Task<VpnConfiguration> GetVpnConfigurationAsync()
        {
            return (await GetVpnConfigurationAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<VpnConfiguration>> GetVpnConfigurationAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<VpnConfiguration>(this, "GetVpnConfiguration", Method.GET, Paths.Configuration);
        }

        public VpnInfo GetVpnInfo()
        {
            return GetVpnInfoWithHttpInfo().Data;
        }

        public ApiResponse<VpnInfo> GetVpnInfoWithHttpInfo()
        {
            return ApiCall.Send<VpnInfo>(this, "GetVpnInfo", Method.GET, Paths.Info);
        }

        public async System.Threading.Tasks.Task<VpnInfo> GetVpnInfoAsync()
        {
            return (await GetVpnInfoAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<VpnInfo>> GetVpnInfoAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<VpnInfo>(this, "GetVpnInfo", Method.GET, Paths.Info);
        }

        /// <summary>
        /// VpnMode serves as both the GET result and the POST body at Paths.Mode.
        /// </summary>
        public VpnMode GetVpnMode()
        {
            return GetVpnModeWithHttpInfo().Data;
        }

        public ApiResponse<VpnMode> GetVpnModeWithHttpInfo()
        {
            return ApiCall.Send<VpnMode>(this, "GetVpnMode", Method.GET, Paths.Mode);
        }

        public async System.Threading.Tasks.Task<VpnMode> GetVpnModeAsync()
        {
            return (await GetVpnModeAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<VpnMode>> GetVpnModeAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<VpnMode>(this, "GetVpnMode", Method.GET, Paths.Mode);
        }

        /// <summary>
        /// AutoStart is both the read result and the set body at Paths.AutoStart.
        /// </summary>
        public AutoStart GetVpnServiceAutoStart()
        {
            return GetVpnServiceAutoStartWithHttpInfo().Data;
        }

        public ApiResponse<AutoStart> GetVpnServiceAutoStartWithHttpInfo()
        {
            return ApiCall.Send<AutoStart>(this, "GetVpnServiceAutoStart", Method.GET, Paths.AutoStart);
        }

        public async System.Threading.Tasks.Task<AutoStart> GetVpnServiceAutoStartAsync()
        {
            return (await GetVpnServiceAutoStartAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<AutoStart>> GetVpnServiceAutoStartAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<AutoStart>(this, "GetVpnServiceAutoStart", Method.GET, Paths.AutoStart);
        }

        /// <summary>
        /// This takes a VpnBundle, not the VpnBundleRequest used to generate one, and
        /// GetClientBundle returns a FileWrapper, not either of these.
        /// </summary>
        public Task InstallBundle(VpnBundle body = null)
        {
            // Only Data is returned, so the status code and headers are dropped. Use the
            // WithHttpInfo form to see them.
            return InstallBundleWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> InstallBundleWithHttpInfo(VpnBundle body = null)
        {
            return ApiCall.Send<Task>(this, "InstallBundle", Method.POST, Paths.InstallBundle, body);
        }

        public async System.Threading.Tasks.Task<Task> InstallBundleAsync(VpnBundle body = null)
        {
            return (await InstallBundleAsyncWithHttpInfo(body)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> InstallBundleAsyncWithHttpInfo(VpnBundle body = null)
        {
            return ApiCall.SendAsync<Task>(this, "InstallBundle", Method.POST, Paths.InstallBundle, body);
        }

        public Task SetVpnConfiguration(VpnConfiguration body = null)
        {
            return SetVpnConfigurationWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> SetVpnConfigurationWithHttpInfo(VpnConfiguration body = null)
        {
            return ApiCall.Send<Task>(this, "SetVpnConfiguration", Method.POST, Paths.Configuration, body);
        }

        public async System.Threading.Tasks.Task<Task> SetVpnConfigurationAsync(VpnConfiguration body = null)
        {
            return (await SetVpnConfigurationAsyncWithHttpInfo(body)).Data;
        }

        /// <summary>
        /// No await is used here: the task from ApiCall.SendAsync goes straight to the caller.
        /// </summary>
        public System.Threading.Tasks.Task<ApiResponse<Task>> SetVpnConfigurationAsyncWithHttpInfo(VpnConfiguration body = null)
        {
            return ApiCall.SendAsync<Task>(this, "SetVpnConfiguration", Method.POST, Paths.Configuration, body);
        }

        public Task SetVpnMode(VpnMode body = null)
        {
            return SetVpnModeWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> SetVpnModeWithHttpInfo(VpnMode body = null)
        {
            return ApiCall.Send<Task>(this, "SetVpnMode", Method.POST, Paths.Mode, body);
        }

        public async System.Threading.Tasks.Task<Task> SetVpnModeAsync(VpnMode body = null)
        {
            return (await SetVpnModeAsyncWithHttpInfo(body)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> SetVpnModeAsyncWithHttpInfo(VpnMode body = null)
        {
            return ApiCall.SendAsync<Task>(this, "SetVpnMode", Method.POST, Paths.Mode, body);
        }

        public Task SetVpnServiceAutoStart(AutoStart body = null)
        {
            return SetVpnServiceAutoStartWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> SetVpnServiceAutoStartWithHttpInfo(AutoStart body = null)
        {
            return ApiCall.Send<Task>(this, "SetVpnServiceAutoStart", Method.POST, Paths.AutoStart, body);
        }

        public async System.Threading.Tasks.Task<Task> SetVpnServiceAutoStartAsync(AutoStart body = null)
        {
            return (await SetVpnServiceAutoStartAsyncWithHttpInfo(body)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> SetVpnServiceAutoStartAsyncWithHttpInfo(AutoStart body = null)
        {
            return ApiCall.SendAsync<Task>(this, "SetVpnServiceAutoStart", Method.POST, Paths.AutoStart, body);
        }

        /// <summary>
        /// Start and Stop send no body. Each POST carries only the path.
        /// </summary>
        public Task StartVpnService()
        {
            return StartVpnServiceWithHttpInfo().Data;
        }

        public ApiResponse<Task> StartVpnServiceWithHttpInfo()
        {
            return ApiCall.Send<Task>(this, "StartVpnService", Method.POST, Paths.Start);
        }

        public async System.Threading.Tasks.Task<Task> StartVpnServiceAsync()
        {
            return (await StartVpnServiceAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> StartVpnServiceAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<Task>(this, "StartVpnService", Method.POST, Paths.Start);
        }

        public Task StopVpnService()
        {
            return StopVpnServiceWithHttpInfo().Data;
        }

        public ApiResponse<Task> StopVpnServiceWithHttpInfo()
        {
            return ApiCall.Send<Task>(this, "StopVpnService", Method.POST, Paths.Stop);
        }

        public async System.Threading.Tasks.Task<Task> StopVpnServiceAsync()
        {
            return (await StopVpnServiceAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> StopVpnServiceAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<Task>(this, "StopVpnService", Method.POST, Paths.Stop);
        }
    }
}
