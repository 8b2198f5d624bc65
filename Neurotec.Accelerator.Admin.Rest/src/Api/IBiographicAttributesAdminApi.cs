using System.Collections.Generic;
using Neurotec.Accelerator.Admin.Rest.Client;
using Neurotec.Accelerator.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Accelerator.Admin.Rest.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IBiographicAttributesAdminApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Gets a list of biographic attribute definitions.
        /// </summary>
        /// <exception cref="Neurotec.Accelerator.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;BiographicAttribute&gt;</returns>
        List<BiographicAttribute> GetBiographicAttributes();

        /// <summary>
        /// Gets a list of biographic attribute definitions.
        /// </summary>
        /// <exception cref="Neurotec.Accelerator.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;BiographicAttribute&gt;</returns>
        ApiResponse<List<BiographicAttribute>> GetBiographicAttributesWithHttpInfo();
        /// <summary>
        /// Sets a list of biographic attribute definitions.
        /// </summary>
        /// <exception cref="Neurotec.Accelerator.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task</returns>
        Task SetBiographicAttributes(List<BiographicAttribute> body = null);

        /// <summary>
        /// Sets a list of biographic attribute definitions.
        /// </summary>
        /// <exception cref="Neurotec.Accelerator.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> SetBiographicAttributesWithHttpInfo(List<BiographicAttribute> body = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Gets a list of biographic attribute definitions.
        /// </summary>
        /// <exception cref="Neurotec.Accelerator.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;BiographicAttribute&gt;</returns>
        System.Threading.Tasks.Task<List<BiographicAttribute>> GetBiographicAttributesAsync();

        /// <summary>
        /// Gets a list of biographic attribute definitions.
        /// </summary>
        /// <exception cref="Neurotec.Accelerator.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;BiographicAttribute&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<BiographicAttribute>>> GetBiographicAttributesAsyncWithHttpInfo();
        /// <summary>
        /// Sets a list of biographic attribute definitions.
        /// </summary>
        /// <exception cref="Neurotec.Accelerator.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> SetBiographicAttributesAsync(List<BiographicAttribute> body = null);

        /// <summary>
        /// Sets a list of biographic attribute definitions.
        /// </summary>
        /// <exception cref="Neurotec.Accelerator.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> SetBiographicAttributesAsyncWithHttpInfo(List<BiographicAttribute> body = null);
        #endregion Asynchronous Operations
    }
}
