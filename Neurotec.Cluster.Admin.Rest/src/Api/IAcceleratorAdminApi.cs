using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IAcceleratorAdminApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Returns accelerator autostart settings.
        /// </summary>
        /// <remarks>
        /// Possible values for <code>autoStartType</code> are <code>UNINITIALIZED</code>,&lt;code&gt;MANUAL</code>, <code>WINDOWS</code> and <code>CUSTOM</code>.      For <code>CUSTOM</code> setting only custom file path is stored.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>AutoStart</returns>
        AutoStart GetAcceleratorAutoStart();

        /// <summary>
        /// Returns accelerator autostart settings.
        /// </summary>
        /// <remarks>
        /// Possible values for <code>autoStartType</code> are <code>UNINITIALIZED</code>,&lt;code&gt;MANUAL</code>, <code>WINDOWS</code> and <code>CUSTOM</code>.      For <code>CUSTOM</code> setting only custom file path is stored.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of AutoStart</returns>
        ApiResponse<AutoStart> GetAcceleratorAutoStartWithHttpInfo();
        /// <summary>
        /// Returns type of matching accelerator.
        /// </summary>
        /// <remarks>
        /// Possible values of value&#39;<code>acceleratorType</code> are <code>CPU</code>, <code>CUDA</code> and <code>OPENCL</code>.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>AcceleratorType</returns>
        AcceleratorType GetAcceleratorType();

        /// <summary>
        /// Returns type of matching accelerator.
        /// </summary>
        /// <remarks>
        /// Possible values of value&#39;<code>acceleratorType</code> are <code>CPU</code>, <code>CUDA</code> and <code>OPENCL</code>.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of AcceleratorType</returns>
        ApiResponse<AcceleratorType> GetAcceleratorTypeWithHttpInfo();
        /// <summary>
        /// Sets accelerator autostart settings.
        /// </summary>
        /// <remarks>
        /// Possible values for <code>autoStartType</code> are <code>UNINITIALIZED</code>,&lt;code&gt;MANUAL</code>, <code>WINDOWS</code> and <code>CUSTOM</code>.      For <code>CUSTOM</code> setting only custom file path is stored.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Autostar (optional)</param>
        /// <returns>Task</returns>
        Task SetAcceleratorAutoStart(AutoStart body = null);

        /// <summary>
        /// Sets accelerator autostart settings.
        /// </summary>
        /// <remarks>
        /// Possible values for <code>autoStartType</code> are <code>UNINITIALIZED</code>,&lt;code&gt;MANUAL</code>, <code>WINDOWS</code> and <code>CUSTOM</code>.      For <code>CUSTOM</code> setting only custom file path is stored.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Autostar (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> SetAcceleratorAutoStartWithHttpInfo(AutoStart body = null);
        /// <summary>
        /// Sets type of accelerator to use.
        /// </summary>
        /// <remarks>
        /// Possible values of value&#39;<code>acceleratorType</code> are <code>CPU</code>, <code>CUDA</code> and <code>OPENCL</code>.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task</returns>
        Task SetAcceleratorType(AcceleratorType body = null);

        /// <summary>
        /// Sets type of accelerator to use.
        /// </summary>
        /// <remarks>
        /// Possible values of value&#39;<code>acceleratorType</code> are <code>CPU</code>, <code>CUDA</code> and <code>OPENCL</code>.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> SetAcceleratorTypeWithHttpInfo(AcceleratorType body = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Returns accelerator autostart settings.
        /// </summary>
        /// <remarks>
        /// Possible values for <code>autoStartType</code> are <code>UNINITIALIZED</code>,&lt;code&gt;MANUAL</code>, <code>WINDOWS</code> and <code>CUSTOM</code>.      For <code>CUSTOM</code> setting only custom file path is stored.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of AutoStart</returns>
        System.Threading.Tasks.Task<AutoStart> GetAcceleratorAutoStartAsync();

        /// <summary>
        /// Returns accelerator autostart settings.
        /// </summary>
        /// <remarks>
        /// Possible values for <code>autoStartType</code> are <code>UNINITIALIZED</code>,&lt;code&gt;MANUAL</code>, <code>WINDOWS</code> and <code>CUSTOM</code>.      For <code>CUSTOM</code> setting only custom file path is stored.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (AutoStart)</returns>
        System.Threading.Tasks.Task<ApiResponse<AutoStart>> GetAcceleratorAutoStartAsyncWithHttpInfo();
        /// <summary>
        /// Returns type of matching accelerator.
        /// </summary>
        /// <remarks>
        /// Possible values of value&#39;<code>acceleratorType</code> are <code>CPU</code>, <code>CUDA</code> and <code>OPENCL</code>.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of AcceleratorType</returns>
        System.Threading.Tasks.Task<AcceleratorType> GetAcceleratorTypeAsync();

        /// <summary>
        /// Returns type of matching accelerator.
        /// </summary>
        /// <remarks>
        /// Possible values of value&#39;<code>acceleratorType</code> are <code>CPU</code>, <code>CUDA</code> and <code>OPENCL</code>.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (AcceleratorType)</returns>
        System.Threading.Tasks.Task<ApiResponse<AcceleratorType>> GetAcceleratorTypeAsyncWithHttpInfo();
        /// <summary>
        /// Sets accelerator autostart settings.
        /// </summary>
        /// <remarks>
        /// Possible values for <code>autoStartType</code> are <code>UNINITIALIZED</code>,&lt;code&gt;MANUAL</code>, <code>WINDOWS</code> and <code>CUSTOM</code>.      For <code>CUSTOM</code> setting only custom file path is stored.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Autostar (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> SetAcceleratorAutoStartAsync(AutoStart body = null);

        /// <summary>
        /// Sets accelerator autostart settings.
        /// </summary>
        /// <remarks>
        /// Possible values for <code>autoStartType</code> are <code>UNINITIALIZED</code>,&lt;code&gt;MANUAL</code>, <code>WINDOWS</code> and <code>CUSTOM</code>.      For <code>CUSTOM</code> setting only custom file path is stored.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Autostar (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> SetAcceleratorAutoStartAsyncWithHttpInfo(AutoStart body = null);
        /// <summary>
        /// Sets type of accelerator to use.
        /// </summary>
        /// <remarks>
        /// Possible values of value&#39;<code>acceleratorType</code> are <code>CPU</code>, <code>CUDA</code> and <code>OPENCL</code>.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> SetAcceleratorTypeAsync(AcceleratorType body = null);

        /// <summary>
        /// Sets type of accelerator to use.
        /// </summary>
        /// <remarks>
        /// Possible values of value&#39;<code>acceleratorType</code> are <code>CPU</code>, <code>CUDA</code> and <code>OPENCL</code>.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> SetAcceleratorTypeAsyncWithHttpInfo(AcceleratorType body = null);
        #endregion Asynchronous Operations
    }
}
