/*
 * Plain data holders that the admin readers fill field by field after allocating arrays of them.
 */
using System;

namespace Neurotec.Cluster
{
	[Obsolete]
	public struct ClusterResults
	{
		public string id;
		public byte[] md;
		public int similarity;
	}

	[Obsolete]
	public struct NodeInfo
	{
		public int id;
		public ClusterNodeState state;
	}

	[Obsolete]
	public struct TaskInfo
	{
		public int taskId;
		public int nodesCompleted;
		public int workingNodes;
		public int taskProgress;
		/// <summary>
		/// GetTasksInfo fills this with one entry per working node, so its length equals
		/// workingNodes.
		/// </summary>
		public WorkingNodeInfo[] workingNodeInfo;
	}

	[Obsolete]
	public struct WorkingNodeInfo
	{
		public int nodeId;
		public int progress;
	}

	[Obsolete]
	public struct TaskShortInfo
	{
		public int taskId;
		public int nodesCompleted;
		public int workingNodes;
		public int taskProgress;
	}
}
