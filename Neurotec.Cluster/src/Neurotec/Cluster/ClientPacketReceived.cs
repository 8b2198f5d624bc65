using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Neurotec;

namespace Neurotec.Cluster
{
    /// <summary>
    /// Represents a packet for returning results from cluster
    /// </summary>
    [Obsolete]
    public class ClientPacketReceived : IDisposable
    {
        #region class members

        /// <summary>
        /// Native client handle; non-zero from construction until DestroyPacket, which resets it to
        /// zero.
        /// </summary>
        internal IntPtr MyData;

        #endregion

        #region Native methods

        [DllImport("NCluster")]
        private static extern IntPtr initialize_client_handle();

        [DllImport("NCluster")]
        private static extern ClusterStatusCode finalize_client_handle(IntPtr packet);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_get_results_status(IntPtr hnd, out int status);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_get_results_progress(IntPtr hnd, out int progress);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_get_results_error_len(IntPtr hnd, out int eLen);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_get_results_error_string(IntPtr hnd, int eLen, StringBuilder eStr);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_get_results_count(IntPtr hnd, out int rcount);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_get_results_info(IntPtr hnd, int offset, out int idLength, out int mdLength);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_get_results_data(IntPtr hnd, int offset, int idLength, StringBuilder id, int mdLength, IntPtr md);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_get_results_similarity(IntPtr hnd, int offset, int idLength, IntPtr id, out int similarity);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_get_task_progress(IntPtr hnd, out int progress, out int rcount);

        [DllImport("NCluster")]
        private static extern ClusterStatusCode cluster_get_task_id(IntPtr hnd, out int taskId);

        #endregion

        #region Class members

        /// <summary>
        /// Internal: instances are created inside the library and filled by native code before the
        /// getters are used.
        /// </summary>
        internal ClientPacketReceived()
        {
            MyData = initialize_client_handle();
            if (MyData == IntPtr.Zero)
                throw new Exception("Failed to initialize handle");
        }

        /// <summary>
        /// Gets status of the results in this packet.
        /// </summary>
        /// <param name="status">Returns the status of the results in this packet.</param>
        /// <returns>StatusCode of Neurotec.Cluster.StatusCode.</returns>
        [Obsolete]
        public ClusterStatusCode GetResultsStatus(out int status)
        {
            return cluster_get_results_status(MyData, out status);
        }

        /// <summary>
        /// Gets progress of the results in this packet.
        /// </summary>
        /// <param name="progress">Returns the progress of the results in this packet.</param>
        /// <returns>StatusCode of Neurotec.Cluster.StatusCode.</returns>
        [Obsolete]
        public ClusterStatusCode GetResultsProgress(out int progress)
        {
            return cluster_get_results_progress(MyData, out progress);
        }

        /// <summary>
        /// Gets error from the results in this packet.
        /// </summary>
        /// <param name="error">Returns the error of the results in this packet.</param>
        /// <returns>StatusCode of Neurotec.Cluster.StatusCode.</returns>
        [Obsolete]
        public ClusterStatusCode GetResultsErrorString(out string error)
        {
            error = String.Empty;
            int eLen;
            ClusterStatusCode status = cluster_get_results_error_len(MyData, out eLen);
            if (status != ClusterStatusCode.OK)
                return status;
            // The length from native excludes the terminator, so one slot is added; for example,
            // an error of 10 chars needs a capacity of 11.
            eLen += 1; //Zero terminator
            StringBuilder eStr = new StringBuilder(eLen);
            // The builder is pre-filled to its full length, so ToString also returns any padding
            // nulls the native side did not overwrite.
            eStr.Append('\0', eLen);
            status = cluster_get_results_error_string(MyData, eLen, eStr);
            error = eStr.ToString();
            return status;
        }

        /// <summary>
        /// Gets the results in this packet.
        /// </summary>
        /// <param name="results">Returns the results in this packet.</param>
        /// <returns>StatusCode of Neurotec.Cluster.StatusCode.</returns>
        [Obsolete]
        public ClusterStatusCode GetResults(out ClusterResults[] results)
        {
            // On any failure results stays null or is partly filled; entries after the failing
            // index stay default.
            results = null;
            int resultCount;
            ClusterStatusCode status = cluster_get_results_count(MyData, out resultCount);
            if (status != ClusterStatusCode.OK)
                return status;
            results = new ClusterResults[resultCount];
            for (int i = 0; i < resultCount; i++)
            {
                int idLength;
                int metaLength;
                status = cluster_get_results_info(MyData, i, out idLength, out metaLength);
                if (status != ClusterStatusCode.OK)
                    return status;
                // The buffer holds idLength chars plus a terminator, and the native call is given
                // that capacity.
                StringBuilder id = new StringBuilder(idLength + 1);//zero terminator
                results[i].md = new byte[metaLength];
                // Metadata is pinned only during the data call, and the handle is freed before the
                // status is checked.
                GCHandle ptr_md = GCHandle.Alloc(results[i].md, GCHandleType.Pinned);

                try
                {
                    status = cluster_get_results_data(MyData, i, idLength + 1, id, metaLength, ptr_md.AddrOfPinnedObject());
                }
                finally
                {
                    ptr_md.Free();
                }
                if (status != ClusterStatusCode.OK)
                    return status;
                // Only idLength chars are taken so the terminator is dropped; for example,
                // idLength 4 yields a 4-char id.
                results[i].id = id.ToString(0, idLength);
                // A zero length and null id are passed, so only offset i selects the result whose
                // similarity is read.
                status = cluster_get_results_similarity(MyData, i, 0, IntPtr.Zero, out results[i].similarity);
                if (status != ClusterStatusCode.OK)
                    return status;
            }
            return status;
        }

        /// <summary>
        /// Gets the progress of task in cluster.
        /// </summary>
        /// <param name="progress">Returns the progress of task in cluster.</param>
        /// <param name="resultCount">Returns the result count in database.</param>
        /// <returns>StatusCode of Neurotec.Cluster.StatusCode.</returns>
        [Obsolete]
        public ClusterStatusCode GetTaskProgress(out int progress, out int resultCount)
        {
            return cluster_get_task_progress(MyData, out progress, out resultCount);
        }

        /// <summary>
        /// Gets task id of in this packet.
        /// </summary>
        /// <param name="taskId">Returns the task id of this packet.</param>
        /// <returns>StatusCode of Neurotec.Cluster.StatusCode.</returns>
        [Obsolete]
        public ClusterStatusCode GetTaskID(out int taskId)
        {
            return cluster_get_task_id(MyData, out taskId);
        }

        /// <summary>
        /// Releases memory allocated for this ClientPacketReceived.
        /// </summary>
        [Obsolete]
        public ClusterStatusCode DestroyPacket()
        {
            try
            {
                // The handle is zeroed in finally even if finalize throws, so repeated calls are
                // harmless and return OK.
                return MyData != IntPtr.Zero ? finalize_client_handle(MyData) : ClusterStatusCode.OK;
            }
            finally
            {
                MyData = IntPtr.Zero;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Explicit implementation; the status from DestroyPacket is dropped.
        /// </summary>
        void IDisposable.Dispose()
        {
            DestroyPacket();
        }

        #endregion
    }
}
