/*
 * Status, template, task-mode, packet, insert/delete, node-state and server-status codes for the
 * cluster client, all marked obsolete.
 */
using System;

namespace Neurotec.Cluster
{
	[Obsolete]
	public enum ClusterStatusCode
	{
		OK = 0,
		InternalError = 1,
		ArgumentError = 2,
		ExtractionError = 3,
		PacketError = 4,
		AlgorithmError = 5,
		HandleError = 6,
		/// <summary>
		/// The only negative status code, set well apart from the small positive error values 1 to
		/// 6.
		/// </summary>
		NotActivatedError = -200
	}

	[Obsolete]
	public enum ClusterStandardTemplateType
	{
		Iso = 0,
		Ansi = 1
	}

	[Obsolete]
	public enum ClusterTaskMode
	{
		Normal = 0,
		First = 1,
		Details = 2
	}

	[Obsolete]
	public enum ClusterPacketType
	{
		TaskID = 2,
		Result = 5,
		/// <summary>
		/// Hex and decimal values are mixed here: 0x17, 24, 0x19 and 0x1a are 23 to 26, and
		/// TaskProgress (0x1c) is 28.
		/// </summary>
		AdminCompleteInfo = 0x17,
		AdminShortInfo = 24,
		AdminNodesInfo = 0x19,
		AdminResultsInfo = 0x1a,
		TaskProgress = 0x1c
	}

	[Obsolete]
	public enum ClusterInsertDeleteStatus
	{
		None = 0,
		OK = 1,
		InternalError = 2,
		InvalidFormat = 3,
		DatabaseError = 4
	}

	[Obsolete]
	public enum ClusterInsertDeleteResult
	{
		ServerNotReady = -2,
		Failed = -1,
		Waiting = 0,
		Succeeded = 1,
		PartiallySucceeded = 2
	}

	[Obsolete]
	public enum ClusterNodeState
	{
		Starting = 1,
		Ready = 2,
		Removing = 3,
		Spare = 4
	}

	[Obsolete]
	public enum ClusterServerStatus
	{
		/// <summary>
		/// These members have no explicit values, so Preparing is 0, Ready 1 and Error 2, which are
		/// the raw integers GetServerInfo casts.
		/// </summary>
		Preparing,
		Ready,
		Error
	}
}
