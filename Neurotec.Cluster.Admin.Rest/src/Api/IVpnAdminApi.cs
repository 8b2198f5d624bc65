using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IVpnAdminApi : IApiAccessor
    {
        /// <summary>
        /// Generates a certificate authority for the VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        Task GenerateCertificateAuthority();

        /// <summary>
        /// Generates a certificate authority for the VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> GenerateCertificateAuthorityWithHttpInfo();
        /// <summary>
        /// Generates a client bundle for the VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The request parameters for generating a VPN bundle. (optional)</param>
        /// <returns>Task</returns>
        Task GenerateClientBundle(VpnBundleRequest body = null);

        /// <summary>
        /// Generates a client bundle for the VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The request parameters for generating a VPN bundle. (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> GenerateClientBundleWithHttpInfo(VpnBundleRequest body = null);

        /// <summary>
        /// Generates a server certificate for the VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        Task GenerateServerCertificate();

        /// <summary>
        /// Generates a server certificate for the VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> GenerateServerCertificateWithHttpInfo();
        /// <summary>
        /// Gets the certificate authority ('CA') status
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>CertificateStatus</returns>
        CertificateStatus GetCertificateAuthorityStatus();

        /// <summary>
        /// Gets the certificate authority ('CA') status
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of CertificateStatus</returns>
        ApiResponse<CertificateStatus> GetCertificateAuthorityStatusWithHttpInfo();
        /// <summary>
        /// Downloads a file from the client bundle.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="name">Name of the bundle.</param>
        /// <returns>FileWrapper</returns>
        FileWrapper GetClientBundle(string name);

        /// <summary>
        /// Downloads a file from the client bundle.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="name">Name of the bundle.</param>
        /// <returns>ApiResponse of FileWrapper</returns>
        ApiResponse<FileWrapper> GetClientBundleWithHttpInfo(string name);
        /// <summary>
        /// Gets the VPN service configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>VpnConfiguration</returns>
        VpnConfiguration GetVpnConfiguration();

        /// <summary>
        /// Gets the VPN service configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of VpnConfiguration</returns>
        ApiResponse<VpnConfiguration> GetVpnConfigurationWithHttpInfo();
        /// <summary>
        /// Gets information about the VPN server.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>VpnInfo</returns>
        VpnInfo GetVpnInfo();

        /// <summary>
        /// Gets information about the VPN server.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of VpnInfo</returns>
        ApiResponse<VpnInfo> GetVpnInfoWithHttpInfo();
        /// <summary>
        /// Gets the VPN mode.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>VpnMode</returns>
        VpnMode GetVpnMode();

        /// <summary>
        /// Gets the VPN mode.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of VpnMode</returns>
        ApiResponse<VpnMode> GetVpnModeWithHttpInfo();
        /// <summary>
        /// Gets whether the VPN service should start automatically.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>AutoStart</returns>
        AutoStart GetVpnServiceAutoStart();

        /// <summary>
        /// Gets whether the VPN service should start automatically.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of AutoStart</returns>
        ApiResponse<AutoStart> GetVpnServiceAutoStartWithHttpInfo();
        /// <summary>
        /// Installs a VPN bundle.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The VPN bundle to install. (optional)</param>
        /// <returns>Task</returns>
        Task InstallBundle(VpnBundle body = null);

        /// <summary>
        /// Installs a VPN bundle.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The VPN bundle to install. (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> InstallBundleWithHttpInfo(VpnBundle body = null);

        /// <summary>
        /// Sets the VPN service configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The VPN service configuration. (optional)</param>
        /// <returns>Task</returns>
        Task SetVpnConfiguration(VpnConfiguration body = null);

        /// <summary>
        /// Sets the VPN service configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The VPN service configuration. (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> SetVpnConfigurationWithHttpInfo(VpnConfiguration body = null);
        /// <summary>
        /// Sets the VPN service mode.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The VPN mode to set. (optional)</param>
        /// <returns>Task</returns>
        Task SetVpnMode(VpnMode body = null);

        /// <summary>
        /// Sets the VPN service mode.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The VPN mode to set. (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> SetVpnModeWithHttpInfo(VpnMode body = null);
        /// <summary>
        /// Sets whether the VPN service should start automatically.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The VPN auto start. (optional)</param>
        /// <returns>Task</returns>
        Task SetVpnServiceAutoStart(AutoStart body = null);

        /// <summary>
        /// Sets whether the VPN service should start automatically.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The VPN auto start. (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> SetVpnServiceAutoStartWithHttpInfo(AutoStart body = null);
        /// <summary>
        /// Starts VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        Task StartVpnService();

        /// <summary>
        /// Starts VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> StartVpnServiceWithHttpInfo();
        /// <summary>
        /// Stops VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        Task StopVpnService();

        /// <summary>
        /// Stops VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> StopVpnServiceWithHttpInfo();
        /// <summary>
        /// Generates a certificate authority for the VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        System.Threading.Tasks.Task<Task> GenerateCertificateAuthorityAsync();

        /// <summary>
        /// Generates a certificate authority for the VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> GenerateCertificateAuthorityAsyncWithHttpInfo();
        /// <summary>
        /// Generates a client bundle for the VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The request parameters for generating a VPN bundle. (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> GenerateClientBundleAsync(VpnBundleRequest body = null);

        /// <summary>
        /// Generates a client bundle for the VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The request parameters for generating a VPN bundle. (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> GenerateClientBundleAsyncWithHttpInfo(VpnBundleRequest body = null);
        /// <summary>
        /// Generates a server certificate for the VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        System.Threading.Tasks.Task<Task> GenerateServerCertificateAsync();

        /// <summary>
        /// Generates a server certificate for the VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> GenerateServerCertificateAsyncWithHttpInfo();
        /// <summary>
        /// Gets the certificate authority (&#x27;CA&#x27;) status
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of CertificateStatus</returns>
        System.Threading.Tasks.Task<CertificateStatus> GetCertificateAuthorityStatusAsync();

        /// <summary>
        /// Gets the certificate authority (&#x27;CA&#x27;) status
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (CertificateStatus)</returns>
        System.Threading.Tasks.Task<ApiResponse<CertificateStatus>> GetCertificateAuthorityStatusAsyncWithHttpInfo();
        /// <summary>
        /// Downloads a file from the client bundle.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="name">Name of the bundle.</param>
        /// <returns>Task of FileWrapper</returns>
        System.Threading.Tasks.Task<FileWrapper> GetClientBundleAsync(string name);

        /// <summary>
        /// Downloads a file from the client bundle.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="name">Name of the bundle.</param>
        /// <returns>Task of ApiResponse (FileWrapper)</returns>
        System.Threading.Tasks.Task<ApiResponse<FileWrapper>> GetClientBundleAsyncWithHttpInfo(string name);
        /// <summary>
        /// Gets the VPN service configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of VpnConfiguration</returns>
        System.Threading.Tasks.Task<VpnConfiguration> GetVpnConfigurationAsync();

        /// <summary>
        /// Gets the VPN service configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (VpnConfiguration)</returns>
        System.Threading.Tasks.Task<ApiResponse<VpnConfiguration>> GetVpnConfigurationAsyncWithHttpInfo();
        /// <summary>
        /// Gets information about the VPN server.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of VpnInfo</returns>
        System.Threading.Tasks.Task<VpnInfo> GetVpnInfoAsync();

        /// <summary>
        /// Gets information about the VPN server.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (VpnInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<VpnInfo>> GetVpnInfoAsyncWithHttpInfo();
        /// <summary>
        /// Gets the VPN mode.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of VpnMode</returns>
        System.Threading.Tasks.Task<VpnMode> GetVpnModeAsync();

        /// <summary>
        /// Gets the VPN mode.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (VpnMode)</returns>
        System.Threading.Tasks.Task<ApiResponse<VpnMode>> GetVpnModeAsyncWithHttpInfo();
        /// <summary>
        /// Gets whether the VPN service should start automatically.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of AutoStart</returns>
        System.Threading.Tasks.Task<AutoStart> GetVpnServiceAutoStartAsync();

        /// <summary>
        /// Gets whether the VPN service should start automatically.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (AutoStart)</returns>
        System.Threading.Tasks.Task<ApiResponse<AutoStart>> GetVpnServiceAutoStartAsyncWithHttpInfo();
        /// <summary>
        /// Installs a VPN bundle.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The VPN bundle to install. (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> InstallBundleAsync(VpnBundle body = null);

        /// <summary>
        /// Installs a VPN bundle.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The VPN bundle to install. (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> InstallBundleAsyncWithHttpInfo(VpnBundle body = null);
        /// <summary>
        /// Sets the VPN service configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The VPN service configuration. (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> SetVpnConfigurationAsync(VpnConfiguration body = null);

        /// <summary>
        /// Sets the VPN service configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The VPN service configuration. (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> SetVpnConfigurationAsyncWithHttpInfo(VpnConfiguration body = null);
        /// <summary>
        /// Sets the VPN service mode.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The VPN mode to set. (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> SetVpnModeAsync(VpnMode body = null);

        /// <summary>
        /// Sets the VPN service mode.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The VPN mode to set. (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> SetVpnModeAsyncWithHttpInfo(VpnMode body = null);
        /// <summary>
        /// Sets whether the VPN service should start automatically.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The VPN auto start. (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> SetVpnServiceAutoStartAsync(AutoStart body = null);

        /// <summary>
        /// Sets whether the VPN service should start automatically.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">The VPN auto start. (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> SetVpnServiceAutoStartAsyncWithHttpInfo(AutoStart body = null);
        /// <summary>
        /// Starts VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> StartVpnServiceAsync();

        /// <summary>
        /// Starts VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> StartVpnServiceAsyncWithHttpInfo();
        /// <summary>
        /// Stops VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> StopVpnServiceAsync();

        /// <summary>
        /// Stops VPN service.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> StopVpnServiceAsyncWithHttpInfo();
    }
}
