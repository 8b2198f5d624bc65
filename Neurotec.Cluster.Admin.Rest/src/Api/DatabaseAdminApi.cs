using System;
using System.Collections.Generic;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Calls the admin endpoints of the template database. Each operation comes in a blocking and an
    /// asynchronous form, each also WithHttpInfo (status code and headers); ApiCall takes the
    /// request steps they share.
    /// </summary>
    public class DatabaseAdminApi : IDatabaseAdminApi
    {
        /// <summary>
        /// The endpoints, named as /admin/biographic-attributes is: /admin, the resource the
        /// interface names, then what the operation reads, sets or does. Reads are GET; sets and
        /// actions are POST.
        /// </summary>
        private static class Paths
        {
            public const string Clear = "/admin/database/clear";
            public const string Backup = "/admin/database/backup";
            public const string Status = "/admin/database/status";
            public const string DbidsCsv = "/admin/database/dbids.csv";
            /// <summary>
            /// {dbid} is filled from the dbid argument through ApiCall.PathParam.
            /// </summary>
            public const string Template = "/admin/database/templates/{dbid}";
            public const string TemplateCount = "/admin/database/template-count";
            public const string Restore = "/admin/database/restore";
        }

        /// <summary>
        /// Until a constructor runs, the factory returns null for every response. Both constructors
        /// replace it with Configuration.DefaultExceptionFactory. If null is set, the getter
        /// returns null without the multicast check.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        public DatabaseAdminApi(string basePath)
        {
            // This instance gets its own Configuration, so later changes to Configuration.Default
            // do not reach it.
            this.Configuration = new Configuration { BasePath = basePath };
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public DatabaseAdminApi(Configuration configuration = null)
        {
            // Passing null, or nothing, shares Configuration.Default with every other API built
            // the same way.
            this.Configuration = configuration ?? Configuration.Default;
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public string GetBasePath()
        {
            // The URL is read from the RestClient of the current Configuration. Replacing
            // Configuration changes what this returns.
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
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Task here is not System.Threading.Tasks.Task, because that namespace is not imported. It
        /// is a type from the imported client or model namespaces. The async forms name
        /// System.Threading.Tasks.Task in full to tell the two apart.
        /// </summary>
        public Task ClearDatabase()
        {
            return ClearDatabaseWithHttpInfo().Data;
        }

        public ApiResponse<Task> ClearDatabaseWithHttpInfo()
        {
            return ApiCall.Send<Task>(this, "ClearDatabase", Method.POST, Paths.Clear);
        }

        public async System.Threading.Tasks.Task<Task> ClearDatabaseAsync()
        {
            return (await ClearDatabaseAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> ClearDatabaseAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<Task>(this, "ClearDatabase", Method.POST, Paths.Clear);
        }

        public DatabaseStatus GetDatabaseStatus()
        {
            return GetDatabaseStatusWithHttpInfo().Data;
        }

        public ApiResponse<DatabaseStatus> GetDatabaseStatusWithHttpInfo()
        {
            return ApiCall.Send<DatabaseStatus>(this, "GetDatabaseStatus", Method.GET, Paths.Status);
        }

        public async System.Threading.Tasks.Task<DatabaseStatus> GetDatabaseStatusAsync()
        {
            return (await GetDatabaseStatusAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<DatabaseStatus>> GetDatabaseStatusAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<DatabaseStatus>(this, "GetDatabaseStatus", Method.GET, Paths.Status);
        }

        public System.IO.Stream GetDbidsCsv()
        {
            return GetDbidsCsvWithHttpInfo().Data;
        }

        public ApiResponse<System.IO.Stream> GetDbidsCsvWithHttpInfo()
        {
            return ApiCall.Send<System.IO.Stream>(this, "GetDbidsCsv", Method.GET, Paths.DbidsCsv);
        }

        public async System.Threading.Tasks.Task<System.IO.Stream> GetDbidsCsvAsync()
        {
            return (await GetDbidsCsvAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<System.IO.Stream>> GetDbidsCsvAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<System.IO.Stream>(this, "GetDbidsCsv", Method.GET, Paths.DbidsCsv);
        }

        public FileWrapper GetTemplate(string dbid)
        {
            return GetTemplateWithHttpInfo(dbid).Data;
        }

        public ApiResponse<FileWrapper> GetTemplateWithHttpInfo(string dbid)
        {
            return ApiCall.Send<FileWrapper>(this, "GetTemplate", Method.GET, Paths.Template, pathParams: ApiCall.PathParam("dbid", dbid));
        }

        public async System.Threading.Tasks.Task<FileWrapper> GetTemplateAsync(string dbid)
        {
            return (await GetTemplateAsyncWithHttpInfo(dbid)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<FileWrapper>> GetTemplateAsyncWithHttpInfo(string dbid)
        {
            return ApiCall.SendAsync<FileWrapper>(this, "GetTemplate", Method.GET, Paths.Template, pathParams: ApiCall.PathParam("dbid", dbid));
        }

        public TemplateCount GetTemplateCount()
        {
            return GetTemplateCountWithHttpInfo().Data;
        }

        public ApiResponse<TemplateCount> GetTemplateCountWithHttpInfo()
        {
            return ApiCall.Send<TemplateCount>(this, "GetTemplateCount", Method.GET, Paths.TemplateCount);
        }

        public async System.Threading.Tasks.Task<TemplateCount> GetTemplateCountAsync()
        {
            return (await GetTemplateCountAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<TemplateCount>> GetTemplateCountAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<TemplateCount>(this, "GetTemplateCount", Method.GET, Paths.TemplateCount);
        }

        public Task RestoreDatabase(byte[] body)
        {
            return RestoreDatabaseWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> RestoreDatabaseWithHttpInfo(byte[] body)
        {
            return ApiCall.Send<Task>(this, "RestoreDatabase", Method.POST, Paths.Restore, body);
        }

        /// <summary>
        /// The async form takes a Stream, while the blocking form takes byte[]. Both end up sending
        /// a byte array.
        /// </summary>
        public async System.Threading.Tasks.Task<Task> RestoreDatabaseAsync(System.IO.Stream body)
        {
            return (await RestoreDatabaseAsyncWithHttpInfo(body)).Data;
        }

        public async System.Threading.Tasks.Task<ApiResponse<Task>> RestoreDatabaseAsyncWithHttpInfo(System.IO.Stream body)
        {
            // The stream is read whole and sent as the same octet-stream body as the blocking form.
            byte[] bytes = null;
            // A null stream becomes a null body, the same as passing null to the blocking form.
            if (body != null)
            {
                // The stream is copied from its current position to its end, and the whole of it
                // sits in memory before sending. The caller's stream is left open.
                var buffer = new System.IO.MemoryStream();
                await body.CopyToAsync(buffer);
                bytes = buffer.ToArray();
            }
            return await ApiCall.SendAsync<Task>(this, "RestoreDatabase", Method.POST, Paths.Restore, bytes);
        }

        /// <summary>
        /// Downloads the backup into destinationStream and returns the file name that the server
        /// gives it (Content-Disposition), or null when it gives none.
        /// </summary>
        public string GetDatabaseBackup(System.IO.Stream destinationStream)
        {
            return GetDatabaseBackupWithHttpInfo(destinationStream).Data;
        }

        public ApiResponse<string> GetDatabaseBackupWithHttpInfo(System.IO.Stream destinationStream)
        {
            // The backup is requested as byte[], so the whole body is held in memory before Backup
            // copies it into destinationStream.
            return Backup(ApiCall.Send<byte[]>(this, "GetDatabaseBackup", Method.GET, Paths.Backup), destinationStream);
        }

        public async System.Threading.Tasks.Task<string> GetDatabaseBackupAsync(System.IO.Stream destinationStream)
        {
            return (await GetDatabaseBackupAsyncWithHttpInfo(destinationStream)).Data;
        }

        public async System.Threading.Tasks.Task<ApiResponse<string>> GetDatabaseBackupAsyncWithHttpInfo(System.IO.Stream destinationStream)
        {
            return Backup(await ApiCall.SendAsync<byte[]>(this, "GetDatabaseBackup", Method.GET, Paths.Backup), destinationStream);
        }

        private static ApiResponse<string> Backup(ApiResponse<byte[]> response, System.IO.Stream destinationStream)
        {
            // With no data, nothing is written, but the name is still read from the headers.
            // destinationStream is written at its current position and is not flushed, rewound or
            // disposed here.
            if (response.Data != null)
                destinationStream.Write(response.Data, 0, response.Data.Length);
            string disposition, fileName = null;
            if (response.Headers.TryGetValue("Content-Disposition", out disposition))
            {
                // The match ignores case. For `attachment; filename="db.bak"`, start points at
                // "filename=". Adding 9 (the length of "filename=") gives `"db.bak"`, and the Trim
                // calls reduce that to db.bak.
                int start = disposition.IndexOf("filename=", StringComparison.OrdinalIgnoreCase);
                if (start >= 0)
                    fileName = disposition.Substring(start + 9).Trim().Trim('"');
            }
            // The status code and headers pass through unchanged. Only Data is replaced, by the
            // file name.
            return new ApiResponse<string>(response.StatusCode, response.Headers, fileName);
        }
    }
}
