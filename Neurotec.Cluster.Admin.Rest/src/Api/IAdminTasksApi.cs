using System;
using System.Collections.Generic;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IAdminTasksApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Gets information about task.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id">Task identifier</param>
        /// <returns>Task</returns>
        Task GetTask(int? id);

        /// <summary>
        /// Gets information about task.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id">Task identifier</param>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> GetTaskWithHttpInfo(int? id);
        /// <summary>
        /// Gets tasks list.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="page">page number (optional, default to 1)</param>
        /// <param name="size">page size (optional)</param>
        /// <param name="sort">Sort by parameter. One of id, userId, username, description, createdAt, endedAt, status. (optional)</param>
        /// <param name="reverse">Sort descending. (optional)</param>
        /// <param name="status">Matches tasks with provided status (optional)</param>
        /// <param name="createdAtUpper">Represents the undertail boundary of &lt;em&gt;createdAt&lt;/em&gt; value. Results will contain jobs with &lt;em&gt;createdAt&lt;/em&gt; value is less than specified. (optional)</param>
        /// <param name="createdAtLower">Represents the overhead boundary of &lt;em&gt;createdAt&lt;/em&gt; value. Results will contain jobs with &lt;em&gt;createdAt&lt;/em&gt; value is greater than specified. (optional)</param>
        /// <param name="endedAtUpper">Represents the undertail boundary of &lt;em&gt;endedAt&lt;/em&gt; value. Results will contain jobs with &lt;em&gt;endedAt&lt;/em&gt; value is less than specified. (optional)</param>
        /// <param name="endedAtLower">Represents the overhead boundary of &lt;em&gt;endedAt&lt;/em&gt; value. Results will contain jobs with &lt;em&gt;endedAt&lt;/em&gt; value is greater than specified. (optional)</param>
        /// <param name="phrase">Matches tasks which description contain the specified phrase (optional, default to ^)</param>
        /// <returns>List&lt;Task&gt;</returns>
        List<Task> GetTasks(int? page = null, int? size = null, string sort = null, bool? reverse = null, string status = null, DateTime? createdAtUpper = null, DateTime? createdAtLower = null, DateTime? endedAtUpper = null, DateTime? endedAtLower = null, string phrase = null);

        /// <summary>
        /// Gets tasks list.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="page">page number (optional, default to 1)</param>
        /// <param name="size">page size (optional)</param>
        /// <param name="sort">Sort by parameter. One of id, userId, username, description, createdAt, endedAt, status. (optional)</param>
        /// <param name="reverse">Sort descending. (optional)</param>
        /// <param name="status">Matches tasks with provided status (optional)</param>
        /// <param name="createdAtUpper">Represents the undertail boundary of &lt;em&gt;createdAt&lt;/em&gt; value. Results will contain jobs with &lt;em&gt;createdAt&lt;/em&gt; value is less than specified. (optional)</param>
        /// <param name="createdAtLower">Represents the overhead boundary of &lt;em&gt;createdAt&lt;/em&gt; value. Results will contain jobs with &lt;em&gt;createdAt&lt;/em&gt; value is greater than specified. (optional)</param>
        /// <param name="endedAtUpper">Represents the undertail boundary of &lt;em&gt;endedAt&lt;/em&gt; value. Results will contain jobs with &lt;em&gt;endedAt&lt;/em&gt; value is less than specified. (optional)</param>
        /// <param name="endedAtLower">Represents the overhead boundary of &lt;em&gt;endedAt&lt;/em&gt; value. Results will contain jobs with &lt;em&gt;endedAt&lt;/em&gt; value is greater than specified. (optional)</param>
        /// <param name="phrase">Matches tasks which description contain the specified phrase (optional, default to ^)</param>
        /// <returns>ApiResponse of List&lt;Task&gt;</returns>
        ApiResponse<List<Task>> GetTasksWithHttpInfo(int? page = null, int? size = null, string sort = null, bool? reverse = null, string status = null, DateTime? createdAtUpper = null, DateTime? createdAtLower = null, DateTime? endedAtUpper = null, DateTime? endedAtLower = null, string phrase = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Gets information about task.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id">Task identifier</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> GetTaskAsync(int? id);

        /// <summary>
        /// Gets information about task.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id">Task identifier</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> GetTaskAsyncWithHttpInfo(int? id);
        /// <summary>
        /// Gets tasks list.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="page">page number (optional, default to 1)</param>
        /// <param name="size">page size (optional)</param>
        /// <param name="sort">Sort by parameter. One of id, userId, username, description, createdAt, endedAt, status. (optional)</param>
        /// <param name="reverse">Sort descending. (optional)</param>
        /// <param name="status">Matches tasks with provided status (optional)</param>
        /// <param name="createdAtUpper">Represents the undertail boundary of &lt;em&gt;createdAt&lt;/em&gt; value. Results will contain jobs with &lt;em&gt;createdAt&lt;/em&gt; value is less than specified. (optional)</param>
        /// <param name="createdAtLower">Represents the overhead boundary of &lt;em&gt;createdAt&lt;/em&gt; value. Results will contain jobs with &lt;em&gt;createdAt&lt;/em&gt; value is greater than specified. (optional)</param>
        /// <param name="endedAtUpper">Represents the undertail boundary of &lt;em&gt;endedAt&lt;/em&gt; value. Results will contain jobs with &lt;em&gt;endedAt&lt;/em&gt; value is less than specified. (optional)</param>
        /// <param name="endedAtLower">Represents the overhead boundary of &lt;em&gt;endedAt&lt;/em&gt; value. Results will contain jobs with &lt;em&gt;endedAt&lt;/em&gt; value is greater than specified. (optional)</param>
        /// <param name="phrase">Matches tasks which description contain the specified phrase (optional, default to ^)</param>
        /// <returns>Task of List&lt;Task&gt;</returns>
        System.Threading.Tasks.Task<List<Task>> GetTasksAsync(int? page = null, int? size = null, string sort = null, bool? reverse = null, string status = null, DateTime? createdAtUpper = null, DateTime? createdAtLower = null, DateTime? endedAtUpper = null, DateTime? endedAtLower = null, string phrase = null);

        /// <summary>
        /// Gets tasks list.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="page">page number (optional, default to 1)</param>
        /// <param name="size">page size (optional)</param>
        /// <param name="sort">Sort by parameter. One of id, userId, username, description, createdAt, endedAt, status. (optional)</param>
        /// <param name="reverse">Sort descending. (optional)</param>
        /// <param name="status">Matches tasks with provided status (optional)</param>
        /// <param name="createdAtUpper">Represents the undertail boundary of &lt;em&gt;createdAt&lt;/em&gt; value. Results will contain jobs with &lt;em&gt;createdAt&lt;/em&gt; value is less than specified. (optional)</param>
        /// <param name="createdAtLower">Represents the overhead boundary of &lt;em&gt;createdAt&lt;/em&gt; value. Results will contain jobs with &lt;em&gt;createdAt&lt;/em&gt; value is greater than specified. (optional)</param>
        /// <param name="endedAtUpper">Represents the undertail boundary of &lt;em&gt;endedAt&lt;/em&gt; value. Results will contain jobs with &lt;em&gt;endedAt&lt;/em&gt; value is less than specified. (optional)</param>
        /// <param name="endedAtLower">Represents the overhead boundary of &lt;em&gt;endedAt&lt;/em&gt; value. Results will contain jobs with &lt;em&gt;endedAt&lt;/em&gt; value is greater than specified. (optional)</param>
        /// <param name="phrase">Matches tasks which description contain the specified phrase (optional, default to ^)</param>
        /// <returns>Task of ApiResponse (List&lt;Task&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<Task>>> GetTasksAsyncWithHttpInfo(int? page = null, int? size = null, string sort = null, bool? reverse = null, string status = null, DateTime? createdAtUpper = null, DateTime? createdAtLower = null, DateTime? endedAtUpper = null, DateTime? endedAtLower = null, string phrase = null);
        #endregion Asynchronous Operations
    }
}
