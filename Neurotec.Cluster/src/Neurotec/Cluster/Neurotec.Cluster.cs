using System;
using System.Linq;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Cluster
{
	/// <summary>This class is obsolete and will be removed! The class provides low-level functionality for a cluster client
	/// and should not be used by users.</summary>
	[Obsolete]
	public class Communication 
	{
		[DllImport(NCluster.DllName)]
		private static extern IntPtr cluster_sock_connect(out int result, string server, string port);

		[DllImport(NCluster.DllName)]
		private static extern ClusterStatusCode cluster_sock_close(IntPtr socket);

		[DllImport(NCluster.DllName)]
		private static extern ClusterStatusCode cluster_packet_send(IntPtr hnd, IntPtr sock);

		[DllImport(NCluster.DllName)]
		private static extern ClusterStatusCode cluster_packet_recv(IntPtr hnd, IntPtr sock);

		private IntPtr _mySocket;

		/// <summary>Can be used as a default constructor. In this case you should explicitly connect to a server using
		/// Connect().</summary>
		/// <remarks>This method has been obsoleted since it moved to the new client-server API.</remarks>
		[Obsolete("Use NBiometricConnection instead")]
		public Communication()
		{
		}

		/// <summary>Connects to the server.</summary>
		/// <param name="server">Dns name or IP address of the server.</param>
		/// <param name="port">Port number.</param>
		/// <exception cref="Exception">Thrown if an error occurs during connection.</exception>
		/// <remarks>This method has been obsoleted since it moved to the new client-server API.</remarks>
		[Obsolete("Use NBiometricConnection instead")]
		public Communication(string server, int port)
		{
			// Connect reports failure only as a status code; this constructor turns any non-OK
			// status into an exception, so the object is never returned unconnected.
			if (Connect(server, port) != ClusterStatusCode.OK)
			{
				throw new Exception("Connection error");
			}
		}

		/// <summary>Connects to the server.</summary>
		/// <param name="server">Dns name or IP address of the server.</param>
		/// <param name="port">Port number.</param>
		/// <returns>Internal socket return status of the function.</returns>
		/// <remarks>This method has been obsoleted since it moved to the new client-server API.</remarks>
		[Obsolete("Use NBiometricConnection instead")]
		public ClusterStatusCode Connect(string server, int port)
		{
			int result;
			// The port is passed as text, so a port of 8080 is sent as "8080". Whatever handle is
			// returned overwrites any earlier socket without closing it.
			_mySocket = cluster_sock_connect(out result, server, port.ToString());
			// The native status is read from the out parameter, not from the returned handle, so
			// callers must check this value before sending.
			return (ClusterStatusCode)result;
		}

		/// <summary>Closes connection to the server.</summary>
		/// <returns>Internal socket return status of the function.</returns>
		/// <remarks>This method has been obsoleted since it moved to the new client-server API.</remarks>
		[Obsolete("Use NBiometricConnection instead")]
		public ClusterStatusCode Close()
		{
			try
			{
				// The finally block below clears the handle even if the native close throws, so a
				// second Close passes IntPtr.Zero to the native library.
				return cluster_sock_close(_mySocket);
			}
			finally
			{
				_mySocket = IntPtr.Zero;
			}
		}

		private ClusterStatusCode SendPacket(IntPtr packet)
		{
			return cluster_packet_send(packet, _mySocket);
		}

		/// <summary>Sends a packet to the server.</summary>
		/// <param name="packet">Packet to send.</param>
		/// <returns>Internal socket return status of the function.</returns>
		/// <remarks>This method has been obsoleted since it moved to the new client-server API.</remarks>
		[Obsolete("Use NBiometricConnection instead")]
		public ClusterStatusCode SendPacket(ClientPacket packet)
		{
			return SendPacket(packet.MyData);
		}

		/// <summary>Sends a packet to the server.</summary>
		/// <param name="packet">Packet to send.</param>
		/// <returns>Internal socket return status of the function.</returns>
		/// <remarks>This method is only for Administrative purposes.</remarks>
		[Obsolete]
		public ClusterStatusCode SendPacket(AdminPacket packet)
		{
			return SendPacket(packet.MyData);
		}

		/// <summary>Sends a packet to the server, and receives a packet from it. Only suitable for sending/receiving
		/// ClientPackets.</summary>
		/// <param name="packetIn">Packet to send.</param>
		/// <param name="receivedPacket">Read-only received packet.</param>
		/// <returns>Internal socket return status of the function.</returns>
		/// <remarks>This method has been obsoleted since it moved to the new client-server API.</remarks>
		[Obsolete]
		public ClusterStatusCode SendReceivePacket(ClientPacket packetIn, out ClientPacketReceived receivedPacket)
		{
			// Set first so that an early return on a send failure leaves the caller with null
			// rather than an unassigned out value.
			receivedPacket = null;

			// A reply is only read after a successful send; on failure the send status is returned
			// and nothing is received.
			ClusterStatusCode status = SendPacket(packetIn);
			if (status != ClusterStatusCode.OK)
			{
				return status;
			}

			// Whatever status the receive returns becomes the method's result, and receivedPacket
			// is non-null even when that status is not OK.
			status = ReceivePacket(out receivedPacket);

			return status;
		}

		/// <summary>Sends a packet to the server, and receives a packet from it. Only suitable for sending/receiving
		/// AdminPackets.</summary>
		/// <param name="packetIn">Packet to send.</param>
		/// <param name="receivedPacket">Read-only received packet.</param>
		/// <returns>Internal socket return status of the function.</returns>
		/// <remarks>This method is only for Administrative purposes.</remarks>
		[Obsolete]
		public ClusterStatusCode SendReceivePacket(AdminPacket packetIn, out AdminPacketReceived receivedPacket)
		{
			// As in the client overload, this yields null when the send fails.
			receivedPacket = null;

			ClusterStatusCode status = SendPacket(packetIn);
			if (status != ClusterStatusCode.OK)
			{
				return status;
			}

			status = ReceivePacket(out receivedPacket);

			return status;
		}

		private ClusterStatusCode ReceivePacket(out AdminPacketReceived receivedPacket) 
		{
			// A fresh received-packet object is created for every call, and the native library
			// fills its MyData handle.
			receivedPacket = new AdminPacketReceived();
			return cluster_packet_recv(receivedPacket.MyData, _mySocket);
		}

		private ClusterStatusCode ReceivePacket(out ClientPacketReceived receivedPacket) 
		{
			receivedPacket = new ClientPacketReceived();
			return cluster_packet_recv(receivedPacket.MyData, _mySocket);
		}
	}

	/// <summary>This class is obsolete and will be removed! Represents an exception that can be thrown from the cluster
	/// system.</summary>
	[Obsolete]
	public class ClusterException : Exception
	{
		private ClusterStatusCode status;

		/// <summary>Gets or sets the exceptions status.</summary>
		public ClusterStatusCode Status
		{
			get { return status; }
			set { status = value; }
		}

		/// <summary>Create a new instance with a specific status code.</summary>
		public ClusterException(ClusterStatusCode code)
		{
			status = code;
		}

		/// <summary>Creates a string representation of the exception.</summary>
		public override string ToString()
		{
			return status.ToString();
		}
	}

	/// <summary>This class is obsolete and will be removed! The class gives access to the native module of the
	/// NCluster library.</summary>
	[Obsolete]
	public static class NCluster
	{
		#region DllImport

		/// <summary>The name of the NCluster's dynamic link library.</summary>
		public const string DllName = "NCluster";

		[DllImport(DllName)]
		static extern int NClusterModuleOf(out HNObject hValue);

		[DllImport(DllName, CharSet = CharSet.Auto)]
		static extern int NClusterGetInfo(IntPtr pValue);
		#endregion

		/// <summary>Gets the native module of the library.</summary>
		[Obsolete]
		public static NModule NativeModule
		{
			get
			{
				// The module is obtained from the native library on each access.
				return NObject.GetObject<NModule>(NClusterModuleOf, true);
			}
		}
	}

	/// <summary>This class is obsolete and will be removed! A cluster packet that is to be sent to a matching cluster.
	/// </summary>
	[Obsolete]
	public class ClientPacket : IDisposable
	{
		private enum PacketPurpose
		{
			ProgressRequest,
			DeleteResults
		}
		
		#region Dll Imports
		[DllImport(NCluster.DllName)]
		static extern IntPtr initialize_client_handle();
		
		[DllImport(NCluster.DllName)]
		static extern ClusterStatusCode finalize_client_handle(IntPtr packet);

		[DllImport(NCluster.DllName)]
		static extern ClusterStatusCode cluster_packet_create_task(IntPtr hnd, ClusterTaskMode mode, int templateSize, IntPtr clusterLibTemplate, int querySize, string query, int paramsSize, IntPtr parameters, int resultsLimit);
			
		[DllImport(NCluster.DllName)]
		static extern ClusterStatusCode cluster_packet_create_standard_template_task(IntPtr hnd, ClusterTaskMode mode, int templateSize, IntPtr clusterLibTemplate, ClusterStandardTemplateType templateType, int querySize, string query, int paramsSize, IntPtr parameters, int resultsLimit);

		[DllImport(NCluster.DllName)]
		static extern ClusterStatusCode cluster_packet_create_progress_request(IntPtr hnd, int taskId); 
		
		[DllImport(NCluster.DllName)]
		static extern ClusterStatusCode cluster_packet_create_result_request(IntPtr hnd, int taskId, int lowRange, int highRange);
	
		[DllImport(NCluster.DllName)]
		static extern ClusterStatusCode cluster_packet_create_result_delete(IntPtr hnd, int taskId);
		#endregion

		/// <summary>Internal intptr that is used to build packets.</summary>
		internal IntPtr MyData;

		/// <summary>Default constructor. Creates an empty packet structure.</summary>
		internal ClientPacket()
		{
			MyData = initialize_client_handle();
		
			// A zero handle means the native side could not allocate the packet; throwing prevents
			// later native calls from receiving a null handle.
			if (MyData == IntPtr.Zero) 
			{
				throw new Exception("Failed to initialize handle");
			}
		}

		private ClientPacket(ClusterTaskMode mode, int templateSize, IntPtr clusterLibTemplate, int querySize, string query, int paramsSize, IntPtr parameters, int resultsLimit)
		{
			MyData = initialize_client_handle();
		
			if (MyData == IntPtr.Zero) 
			{
				throw new Exception("Failed to initialize handle");
			}

			// If this call fails, the exception leaves MyData allocated, and the caller never
			// receives a packet through which it could call DestroyPacket.
			ClusterStatusCode status = cluster_packet_create_task(MyData, mode, templateSize, clusterLibTemplate, querySize, query, paramsSize, parameters, resultsLimit);
			if (status != ClusterStatusCode.OK) 
			{
				throw new Exception(string.Format("Cluster error: {0}", status));
			}
		} 
		
		private ClientPacket(ClusterTaskMode mode, int templateSize, IntPtr clusterLibTemplate, ClusterStandardTemplateType templateType, int querySize, string query, int paramsSize, IntPtr parameters, int resultsLimit)
		{
			MyData = initialize_client_handle();
		
			if (MyData == IntPtr.Zero) 
			{
				throw new Exception("Failed to initialize handle");
			}

			ClusterStatusCode status = cluster_packet_create_standard_template_task(MyData, mode, templateSize, clusterLibTemplate, templateType, querySize, query, paramsSize, parameters, resultsLimit);
			if (status != ClusterStatusCode.OK) 
			{
				throw new Exception(string.Format("Cluster error: {0}", status));
			}
		}

		/// <summary>
		/// Progress and delete requests both take only a task id, so a single constructor serves
		/// both, selected by purpose.
		/// </summary>
		private ClientPacket(int taskId, PacketPurpose purpose)
		{
			MyData = initialize_client_handle();

			if (MyData == IntPtr.Zero) 
			{
				throw new Exception("Failed to initialize handle");
			}

			// InternalError is the fallback, so an unknown purpose value fails the status check
			// below instead of returning an empty packet.
			ClusterStatusCode status = ClusterStatusCode.InternalError;

			switch (purpose)
			{
				case PacketPurpose.ProgressRequest:
					status = cluster_packet_create_progress_request(MyData, taskId);
					break;

				case PacketPurpose.DeleteResults:
					status = cluster_packet_create_result_delete(MyData, taskId);
					break;
			}
			
			if (status != ClusterStatusCode.OK) 
			{
				throw new Exception(string.Format("Cluster error: {0}", status));
			}
		}

		private ClientPacket(int taskId, int lowRange, int highRange)
		{
			MyData = initialize_client_handle();

			if (MyData == IntPtr.Zero) 
			{
				throw new Exception("Failed to initialize handle");
			}
            // The range is passed unchecked; per the public method's documentation, both ends are
            // inclusive, so 0 to 9 requests ten results.
            ClusterStatusCode status = cluster_packet_create_result_request(MyData, taskId, lowRange, highRange);
            if (status != ClusterStatusCode.OK) 
			{
				throw new Exception(string.Format("Cluster error: {0}", status));
			}
		}

		/// <summary>Creates a new task with specific template, query and parameters.</summary>
		/// <param name="mode">Defines what should be done with the result.</param>
		/// <param name="template">Buffer containing template.</param>
		/// <param name="query">Buffer containing query.</param>
		/// <param name="parameters">Matching parameters to send.</param>
		/// <param name="resultsLimit">The limit for the result.</param>
		/// <returns>ClientPacket containing task.</returns>
		/// <exception cref="Exception">Thrown if the created task doesn't turn out to be OK.</exception>
		[Obsolete]
		public static ClientPacket CreateTask(ClusterTaskMode mode, byte[] template, string query, MatchingParameters parameters, int resultsLimit)
		{
			byte[] paramsBuffer = null;
			if (parameters != null)
			{
				paramsBuffer = parameters.GetBuffer();
			}

			// The template stays pinned only for the duration of the native create call; the
			// finally block unpins it afterwards. A null template throws here, before any packet
			// handle is allocated.
			GCHandle templatePtr = GCHandle.Alloc(template, GCHandleType.Pinned);
			// This is a default, unallocated handle; it is only freed when parameters is non-null,
			// which is the same condition under which it was allocated.
			GCHandle parametersPtr = new GCHandle();
			if (parameters != null)
			{
				parametersPtr = GCHandle.Alloc(paramsBuffer, GCHandleType.Pinned);
			}

			try
			{
				// query.Length counts UTF-16 chars, while the string itself is marshalled using
				// the default ANSI charset. A null query throws here, inside the try block, so the
				// pinned handles are still freed.
				return new ClientPacket(mode, template.Length, templatePtr.AddrOfPinnedObject(), query.Length, query, parameters != null ? paramsBuffer.Length : 0, parameters != null ? parametersPtr.AddrOfPinnedObject() : IntPtr.Zero, resultsLimit);
			}
			finally
			{
				templatePtr.Free();
				if (parameters != null)
				{
					parametersPtr.Free();
				}
			}
		}

		/// <summary>Creates a new task with specific standard template, query and parameters.</summary>
		/// <param name="mode">Defines what should be done with the result.</param>
		/// <param name="template">Buffer containing template.</param>
		/// <param name="templateType">Type of standard template to use.</param>
		/// <param name="query">Buffer containing query.</param>
		/// <param name="parameters">Matching parameters to send.</param>
		/// <param name="resultsLimit">The limit for the result.</param>
		/// <returns>ClientPacket containing task.</returns>
		/// <exception cref="Exception">Thrown if the created task doesn't turn out to be OK.</exception>
		[Obsolete]
		public static ClientPacket CreateTask(ClusterTaskMode mode, byte[] template, ClusterStandardTemplateType templateType, string query, MatchingParameters parameters, int resultsLimit)
		{
			byte[] paramsBuffer = null;
			if (parameters != null)
			{
				paramsBuffer = parameters.GetBuffer();
			}

			// As in the other overload, the template is pinned only for the duration of the native
			// call, and a null template or query throws before or inside the try block.
			GCHandle templatePtr = GCHandle.Alloc(template, GCHandleType.Pinned);
			GCHandle parametersPtr = new GCHandle();
			if (parameters != null)
			{
				parametersPtr = GCHandle.Alloc(paramsBuffer, GCHandleType.Pinned);
			}

			try
			{
				return new ClientPacket(mode, template.Length, templatePtr.AddrOfPinnedObject(), templateType, query.Length, query, parameters != null ? paramsBuffer.Length : 0, parameters != null ? parametersPtr.AddrOfPinnedObject() : IntPtr.Zero, resultsLimit);
			}
			finally
			{
				templatePtr.Free();
				if (parameters != null)
				{
					parametersPtr.Free();
				}
			}
		}


		/// <summary>Creates a task progress request.</summary>
		/// <param name="taskId">TaskId to request progress of.</param>
		/// <returns>ClientPacket containing a task progress request.</returns>
		/// <exception cref="Exception">Thrown if the created task doesn't turn out to be OK.</exception>
		[Obsolete]
		public static ClientPacket CreateProgressRequest(int taskId)
		{
			return new ClientPacket(taskId, PacketPurpose.ProgressRequest);
		}

		/// <summary>Creates a result request range.</summary>
		/// <param name="taskId">TaskId to request results from.</param>
		/// <param name="lowRange">Low end of the range (inclusive).</param>
		/// <param name="highRange">High end of the range (inclusive).</param>
		/// <returns>ClientPacket containing a result request.</returns>
		/// <exception cref="Exception">Thrown if the created task doesn't turn out to be OK.</exception>
		[Obsolete]
		public static ClientPacket CreateResultRequest(int taskId, int lowRange, int highRange)
		{
			return new ClientPacket(taskId, lowRange, highRange);
		}

		/// <summary>Creates a result delete request.</summary>
		/// <param name="taskId">TaskId to delete results of.</param>
		/// <returns>ClientPacket containing a result delete request.</returns>
		/// <exception cref="Exception">Thrown if the created task doesn't turn out to be OK.</exception>
		[Obsolete]
		public static ClientPacket CreateResultDelete(int taskId)
		{
			return new ClientPacket(taskId, PacketPurpose.DeleteResults);
		}

		/// <summary>Destroys and resets the packet.</summary>
		/// <returns>Internal status of the Function.</returns>
		[Obsolete]
		public ClusterStatusCode DestroyPacket()
		{
			try
			{
				// Already-destroyed packets are skipped, so repeated calls or a Dispose after
				// DestroyPacket return OK without calling into native code again.
				if (MyData != IntPtr.Zero)
				{
					return finalize_client_handle(MyData);
				}
				return ClusterStatusCode.OK;
			}
			finally
			{
				// Cleared in finally so that the handle is never finalized twice, even if the
				// native call throws.
				MyData = IntPtr.Zero;
			}
		}

		void IDisposable.Dispose()
		{
			// The status returned by DestroyPacket is discarded, because Dispose cannot report it.
			DestroyPacket();
		}
	}
}
