/*
 * Wraps a native admin handle from the NCluster library and reads cluster administration data from
 * it through P/Invoke. The constructor obtains the handle, and every reading method passes MyData
 * to a native function and returns that function's status code instead of throwing. The list
 * readers first ask for a count, allocate an array of that size and then fetch each entry by
 * index, stopping at the first non-OK status. DestroyPacket releases the handle and zeroes MyData,
 * and Dispose simply calls DestroyPacket.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.IO;

namespace Neurotec.Cluster
{
	[Obsolete]
	public class AdminPacketReceived : IDisposable
	{
		/// <summary>
		/// Native handle used by every method; it is nonzero from a successful construction until
		/// DestroyPacket sets it back to IntPtr.Zero.
		/// </summary>
		internal IntPtr MyData;

		/// <summary>
		/// Internal, so only code in this assembly can create instances; a zero handle from the
		/// native initializer makes construction throw a plain Exception instead of producing an
		/// object with no handle.
		/// </summary>
		internal AdminPacketReceived()
		{
			MyData = initialize_admin_handle();
			if (MyData == IntPtr.Zero)
			{
				throw new Exception("Failed to initialize handle");
			}
		}

		[Obsolete]
		public ClusterStatusCode GetResults(out int[] results)
		{
			// Assigned first because an out parameter must be set on every path; if the count call
			// fails, the caller gets null.
			results = null;
			int ResultsCount;
			ClusterStatusCode result = cluster_get_admin_results_count(MyData, out ResultsCount);
			if (result != ClusterStatusCode.OK)
			{
				return result;
			}

			// Sized from the native count, so a count of zero yields an empty array and OK without
			// any per-entry calls.
			results = new int[ResultsCount];
			for (int i = 0; i < ResultsCount; i++)
			{
				int ResultsId;
				// If an entry call fails, the array already handed out keeps the ids fetched so
				// far and zeros for the rest, and the failing status is returned.
				result = cluster_get_admin_results_id(MyData, i, out ResultsId);
				if (result != ClusterStatusCode.OK)
				{
					return result;
				}

				results[i] = ResultsId;
			}

			return result;
		}

		[Obsolete("Use REST API instead")]
		public ClusterStatusCode GetNodesInfo(out NodeInfo[] info)
		{
			info = null;
			int NodesCount;
			ClusterStatusCode result = cluster_get_admin_nodes_info_count(MyData, out NodesCount);

			if (result != ClusterStatusCode.OK)
			{
				return result;
			}

			// NodeInfo is a struct, so the elements exist as soon as the array is allocated and
			// their fields can be assigned in place.
			info = new NodeInfo[NodesCount];
			for (int i = 0; i < NodesCount; i++)
			{
				int NodeId;
				ClusterNodeState NodeState;

				// Entries are fetched by position, from 0 to count-1, in the order the native side
				// reports them.
				result = cluster_get_admin_nodes_info(MyData, i, out NodeId, out NodeState);
				if (result != ClusterStatusCode.OK)
				{
					return result;
				}

				// Writing through info[i] changes the array element itself; copying the element
				// into a local first would change only the copy.
				info[i].id = NodeId;
				info[i].state = NodeState;
			}
		
			return result;
		}

		[Obsolete("Use REST API instead")]
		public ClusterStatusCode GetTasksInfo(out TaskInfo[] info)
		{
			info = null;
			int TasksCount;
			ClusterStatusCode result = cluster_get_admin_tasks_complete_info_count(MyData, out TasksCount);
			if (result != ClusterStatusCode.OK)
			{
				return result;
			}

			info = new TaskInfo[TasksCount];
			for (int i = 0; i < TasksCount; i++)
			{
				int TaskId, NodesCompleted, WorkingNodesCount, TaskProgress;
				
				// TaskProgress is the task's overall progress, while per-node progress is read
				// separately in the inner loop.
				result = cluster_get_admin_tasks_complete_info(MyData, i, out TaskId, out NodesCompleted, out WorkingNodesCount, out TaskProgress);
				if (result != ClusterStatusCode.OK)
				{
					return result;
				}

				info[i].taskId = TaskId;
				info[i].taskProgress = TaskProgress;
				info[i].nodesCompleted = NodesCompleted;
				info[i].workingNodes = WorkingNodesCount;
				// The inner array length comes from this task's working-node count. For example, a
				// task that reports 3 working nodes gets entries j = 0, 1 and 2, and each is
				// filled by a call that takes both the task index i and the node index j.
				info[i].workingNodeInfo = new WorkingNodeInfo[WorkingNodesCount];
				for (int j = 0; j < WorkingNodesCount; j++)
				{
					int NodeId, Progress;
					result = cluster_get_admin_tasks_complete_info_node_info(MyData, i, j, out NodeId, out Progress);

					if (result != ClusterStatusCode.OK)
					{
						// A failure in the inner loop ends the whole method, so later nodes and
						// tasks keep their default values.
						return result;
					}

					info[i].workingNodeInfo[j].nodeId = NodeId;
					info[i].workingNodeInfo[j].progress = Progress;
				}
			}

			return result;
		}

		[Obsolete("Use REST API instead")]
		public ClusterStatusCode GetTasksShortInfo(out TaskShortInfo[] info)
		{
			info = null;
			int TasksCount;
			ClusterStatusCode result = cluster_get_admin_task_short_info_count(MyData, out TasksCount);
			if (result != ClusterStatusCode.OK)
			{
				return result;
			}

			// The size comes from the short-info count call, which is separate from the
			// complete-info count used by GetTasksInfo.
			info = new TaskShortInfo[TasksCount];
			for (int i = 0; i < TasksCount; i++)
			{
				int TaskId, NodesCompleted, WorkingNodesCount;

				// Unlike GetTasksInfo, no per-node calls are made here; each task gets only its id
				// and node counts.
				result = cluster_get_admin_tasks_short_info(MyData, i, out TaskId, out NodesCompleted, out WorkingNodesCount);
				if (result != ClusterStatusCode.OK)
				{
					return result;
				}

				info[i].nodesCompleted = NodesCompleted;
				info[i].taskId = TaskId;
				info[i].workingNodes = WorkingNodesCount;
			}

			return result;
		}

		[Obsolete("Use REST API instead")]
		public ClusterStatusCode GetServerInfo(out ClusterServerStatus serverStatus)
		{
			// Ready is only a placeholder so that the out parameter is assigned; check the
			// returned status before using the value.
			serverStatus = ClusterServerStatus.Ready;
			int ServerStatus;
			ClusterStatusCode result = cluster_admin_get_server_info(MyData, out ServerStatus);

			if (result != ClusterStatusCode.OK)
			{
				return result;
			}

			// The raw integer is cast directly, so 0, 1 and 2 become Preparing, Ready and Error in
			// the enum's declaration order.
			serverStatus = (ClusterServerStatus)ServerStatus;

			return result;
		}

		[Obsolete("Use NBiometricClient.Insert instead")]
		public ClusterStatusCode GetInsertTaskId(out int taskId)
		{
			// This and the insert and delete accessors below pass the handle and their arguments
			// straight to the native functions, and the out values are whatever the native call
			// wrote.
			return cluster_admin_get_insert_task_id(MyData, out taskId);
		}

		[Obsolete("Use NBiometricClient.Insert instead")]
		public ClusterStatusCode GetInsertTaskResult(out ClusterInsertDeleteResult result)
		{
			return cluster_admin_get_insert_task_result(MyData, out result);
		}

		[Obsolete("Use NBiometricClient.Insert instead")]
		public ClusterStatusCode GetInsertTaskBatchSize(out int batchSize)
		{
			return cluster_admin_get_insert_task_batch_size(MyData, out batchSize);
		}

		[Obsolete("Use NBiometricClient.Insert instead")]
		public ClusterStatusCode GetInsertTaskStatus(int templateIndex, out ClusterInsertDeleteStatus status)
		{
			// templateIndex is passed through as given, with no range check in this method.
			return cluster_admin_get_insert_task_status(MyData, templateIndex, out status);
		}

		[Obsolete("Use NBiometricClient.Insert instead")]
		public ClusterStatusCode GetInsertTaskError(int templateIndex, out string errorStr)
		{
			int errorLen;
			IntPtr errPtr;
			// The native side reports the message as a pointer plus a byte count, so the string is
			// built by hand below instead of being marshalled automatically.
			ClusterStatusCode result = cluster_admin_get_insert_task_error(MyData, templateIndex, out errorLen, out errPtr);
			// The copy happens only when the call succeeded; a failing call yields a null string
			// together with its status.
			errorStr = result == ClusterStatusCode.OK ? Marshal.PtrToStringAnsi(errPtr, errorLen) : null;

			return result;
		}

		[Obsolete("Use NBiometricClient.Delete instead")]
		public ClusterStatusCode GetDeleteTaskId(out int taskId)
		{
			return cluster_admin_get_delete_task_id(MyData, out taskId);
		}

		[Obsolete("Use NBiometricClient.Delete instead")]
		public ClusterStatusCode GetDeleteTaskResult(out ClusterInsertDeleteResult result)
		{
			return cluster_admin_get_delete_task_result(MyData, out result);
		}

		[Obsolete("Use NBiometricClient.Delete instead")]
		public ClusterStatusCode GetDeleteTaskBatchSize(out int batchSize)
		{
			return cluster_admin_get_delete_task_batch_size(MyData, out batchSize);
		}

		[Obsolete("Use NBiometricClient.Delete instead")]
		public ClusterStatusCode GetDeleteTaskStatus(int templateIndex, out ClusterInsertDeleteStatus status)
		{
			return cluster_admin_get_delete_task_status(MyData, templateIndex, out status);
		}

		[Obsolete("Use NBiometricClient.Delete instead")]
		public ClusterStatusCode GetDeleteTaskError(int templateIndex, out string errorStr)
		{
			int errorLen;
			IntPtr errPtr;
			ClusterStatusCode result = cluster_admin_get_delete_task_error(MyData, templateIndex, out errorLen, out errPtr);
			// Same handling as the insert variant: the length-bounded ANSI copy runs only after
			// the status is checked.
			errorStr = result == ClusterStatusCode.OK ? Marshal.PtrToStringAnsi(errPtr, errorLen) : null;

			return result;
		}

		[Obsolete]
		public ClusterStatusCode DestroyPacket()
		{
			try
			{
				// A zero handle skips the native call and reports OK, so a second call returns OK
				// without touching the native library.
				return MyData != IntPtr.Zero ? finalize_admin_handle(MyData) : ClusterStatusCode.OK;
			}
			finally
			{
				// Runs even if the native release throws, so MyData no longer holds the released
				// handle afterwards.
				MyData = IntPtr.Zero;
			}
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
			// Explicit implementation, so it is reached through a using block or an IDisposable
			// cast, and the status returned by DestroyPacket is discarded.
			DestroyPacket();
		}

		#endregion

		#region Imports

		// Get the handle and initiate it
		[DllImport("NCluster")]
		private static extern IntPtr initialize_admin_handle();

		// Destroy the handle information
		[DllImport("NCluster")]
		private static extern ClusterStatusCode finalize_admin_handle(IntPtr hnd);

		// Get results count
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_get_admin_results_count(IntPtr hnd, out Int32 rcount);

		// Get results ids
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_get_admin_results_id(IntPtr hnd, Int32 offset, out Int32 resultsId);

		// Get nodes info count
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_get_admin_nodes_info_count(IntPtr hnd, out Int32 nodesCount);

		// Get nodes info
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_get_admin_nodes_info(IntPtr hnd, int offset, out Int32 nodesId, out ClusterNodeState nodeState);

		// Get tasks complete info count
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_get_admin_tasks_complete_info_count(IntPtr hnd, out Int32 count);

		// Get tasks complete info
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_get_admin_tasks_complete_info(IntPtr hnd, Int32 offset, out Int32 taskId,
			out Int32 nodesCompleted, out Int32 workingNodes, out Int32 taskProgress);

		// Get tasks complete info: node info
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_get_admin_tasks_complete_info_node_info(IntPtr hnd, Int32 offset,
			Int32 workingNodesOffset, out Int32 nodeId, out Int32 nodeProgress);

		// Get tasks short info count
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_get_admin_task_short_info_count(IntPtr hnd, out Int32 count);

		// Get tasks short info
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_get_admin_tasks_short_info(IntPtr hnd, Int32 offset, out Int32 taskId,
			out Int32 nodesCompleted, out Int32 workingNodesCount);

		// Get server status
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_admin_get_server_info(IntPtr hnd, out Int32 serverStatus);

		// Get insert task id
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_admin_get_insert_task_id(IntPtr hnd, out Int32 taskId);

		// Get insert task result
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_admin_get_insert_task_result(IntPtr hnd, out ClusterInsertDeleteResult result);

		// Get insert task batch size
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_admin_get_insert_task_batch_size(IntPtr hnd, out Int32 batchSize);

		// Get insert task status - template index
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_admin_get_insert_task_status(IntPtr hnd, int templateIndex,
			out ClusterInsertDeleteStatus status);

		// Get insert task error - template index
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_admin_get_insert_task_error(IntPtr hnd, int templateIndex,
			out Int32 errorLen, out IntPtr errorStr);

		// Get delete task id
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_admin_get_delete_task_id(IntPtr hnd, out Int32 taskId);

		// Get delete task result
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_admin_get_delete_task_result(IntPtr hnd, out ClusterInsertDeleteResult result);

		// Get delete task batch size
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_admin_get_delete_task_batch_size(IntPtr hnd, out Int32 batchSize);

		// Get delete task status - template index
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_admin_get_delete_task_status(IntPtr hnd, int templateIndex,
			out ClusterInsertDeleteStatus status);

		// Get delete task error - template index
		[DllImport("NCluster")]
		private static extern ClusterStatusCode cluster_admin_get_delete_task_error(IntPtr hnd, int templateIndex,
			out Int32 errorLen, out IntPtr errorStr);


		#endregion
	}
}
