using System.IO;
using RestSharp;
using ncs = Neurotec.Cluster.Admin.Rest;
using ncc = Neurotec.Cluster.Admin.Rest.Client;
using ncm = Neurotec.Cluster.Admin.Rest.Model;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IOsAdminApi : ncc.IApiAccessor
    {
        #region Synchronous Operations
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Stream</returns>
        Stream GetSystemLog ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Stream</returns>
        ncc.ApiResponse<Stream> GetSystemLogWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        ncm.Task Reboot ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Task</returns>
        ncc.ApiResponse<ncm.Task> RebootWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        ncm.Task Shutdown ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Task</returns>
        ncc.ApiResponse<ncm.Task> ShutdownWithHttpInfo ();
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Stream</returns>
        System.Threading.Tasks.Task<Stream> GetSystemLogAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Stream)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<Stream>> GetSystemLogAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<ncm.Task> RebootAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.Task>> RebootAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<ncm.Task> ShutdownAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.Task>> ShutdownAsyncWithHttpInfo ();
        #endregion Asynchronous Operations
    }
}
