using System;
using System.Linq;
using Neurotec.Cluster;
using Xunit;

namespace Cluster.Tests
{
	// X1 through Communication, ClientPacket, AdminPacket and the *PacketReceived readers, over the NCluster stand-in.
	public class ClusterTests
	{
		private static ClientPacketReceived Ask(Communication c, ClientPacket p)
		{
			ClientPacketReceived r;
			Assert.Equal(ClusterStatusCode.OK, c.SendReceivePacket(p, out r));
			// The packet is destroyed only after its reply has been received. Callers read the
			// reply after that.
			p.DestroyPacket();
			return r;
		}

		private static AdminPacketReceived Ask(Communication c, AdminPacket p)
		{
			AdminPacketReceived r;
			Assert.Equal(ClusterStatusCode.OK, c.SendReceivePacket(p, out r));
			p.DestroyPacket();
			return r;
		}

		// Tasks start with the template of b: b shares all bytes, a half, c a quarter.
		private static ClusterResults[] Identify(Communication c, byte[] template, out int taskId, out int progress, out int count)
		{
			Assert.Equal(ClusterStatusCode.OK, Ask(c, ClientPacket.CreateTask(ClusterTaskMode.Normal, template, "", null, 10)).GetTaskID(out taskId));
			Assert.Equal(ClusterStatusCode.OK, Ask(c, ClientPacket.CreateProgressRequest(taskId)).GetTaskProgress(out progress, out count));
			ClientPacketReceived r = Ask(c, ClientPacket.CreateResultRequest(taskId, 0, 9));
			int status;
			Assert.Equal(ClusterStatusCode.OK, r.GetResultsStatus(out status));
			// A results status of 0 marks success. An unknown task gives a nonzero status, as the
			// next test checks.
			Assert.Equal(0, status);
			ClusterResults[] results;
			Assert.Equal(ClusterStatusCode.OK, r.GetResults(out results));
			return results;
		}

		[Fact]
		public void EnrollIdentifyDeleteAndMonitor()
		{
			byte[] a = Enumerable.Range(0, 64).Select(i => (byte)i).ToArray();
			// b keeps the first 32 of a's 64 bytes and c keeps the first 16. That gives
			// similarities against b of 50 for a and 25 for c.
			byte[] b = a.Select((v, i) => i < 32 ? v : (byte)0xFF).ToArray();
			byte[] c = a.Select((v, i) => i < 16 ? v : (byte)0xEE).ToArray();
			var comm = new Communication("127.0.0.1", 25001);

			AdminPacketReceived inserted = Ask(comm, AdminPacket.CreatePacket_InsertTemplates(new[] { "a", "b", "c" }, new[] { a, b, c }));
			int insertTask, batchSize;
			ClusterInsertDeleteResult outcome;
			ClusterInsertDeleteStatus second;
			Assert.Equal(ClusterStatusCode.OK, inserted.GetInsertTaskId(out insertTask));
			AdminPacketReceived insertResult = Ask(comm, AdminPacket.CreatePacket_InsertRequest(insertTask));
			insertResult.GetInsertTaskResult(out outcome);
			insertResult.GetInsertTaskBatchSize(out batchSize);
			insertResult.GetInsertTaskStatus(1, out second);
			// The batch size is 3 because three templates went in with one packet.
			Assert.Equal(new object[] { ClusterInsertDeleteResult.Succeeded, 3, ClusterInsertDeleteStatus.OK }, new object[] { outcome, batchSize, second });

			int taskId, progress, count;
			ClusterResults[] results = Identify(comm, b, out taskId, out progress, out count);
			Assert.Equal(new[] { "b", "a", "c" }, results.Select(r => r.id));
			Assert.Equal(new[] { 100, 50, 25 }, results.Select(r => r.similarity));
			// Progress 100 means the search has finished. The count of 3 equals the templates
			// inserted above.
			Assert.Equal(new[] { 100, 3 }, new[] { progress, count });

			AdminPacketReceived deleted = Ask(comm, AdminPacket.CreatePacket_DeleteTemplates(new[] { "a" }));
			Assert.Equal(ClusterStatusCode.OK, deleted.GetDeleteTaskResult(out outcome));
			Assert.Equal(ClusterInsertDeleteResult.Succeeded, outcome);
			Assert.Equal(new[] { "b", "c" }, Identify(comm, b, out taskId, out progress, out count).Select(r => r.id));

			NodeInfo[] nodes;
			ClusterServerStatus server;
			Assert.Equal(ClusterStatusCode.OK, Ask(comm, AdminPacket.CreatePacket_NodesInfoRequest()).GetNodesInfo(out nodes));
			Assert.NotEmpty(nodes);
			Assert.All(nodes, n => Assert.Equal(ClusterNodeState.Ready, n.state));
			Assert.Equal(ClusterStatusCode.OK, Ask(comm, AdminPacket.CreatePacket_ServerInfoRequest()).GetServerInfo(out server));
			Assert.Equal(ClusterServerStatus.Ready, server);
			Assert.Equal(ClusterStatusCode.OK, comm.Close());
		}

		[Fact]
		public void UnknownTaskAndBadAddressFail()
		{
			// An empty host is refused when the connection is created.
			Assert.Throws<Exception>(() => new Communication("", 25002));
			// 70000 lies above the highest TCP port, 65535.
			Assert.Throws<Exception>(() => new Communication("127.0.0.1", 70000));

			var comm = new Communication("127.0.0.1", 25002);
			ClientPacketReceived r = Ask(comm, ClientPacket.CreateResultRequest(12345, 0, 9));
			int status;
			string error;
			ClusterResults[] results;
			Assert.Equal(ClusterStatusCode.OK, r.GetResultsStatus(out status));
			Assert.NotEqual(0, status);
			r.GetResultsErrorString(out error);
			Assert.Contains("12345", error);
			// An unknown task still answers OK at the packet level. The failure shows only in the
			// results status and error string, and the results are empty.
			Assert.Equal(ClusterStatusCode.OK, r.GetResults(out results));
			Assert.Empty(results);
			comm.Close();
		}
	}
}
