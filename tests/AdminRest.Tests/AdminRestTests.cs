using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Stubs.Servers;
using Neurotec.Cluster.Admin.Rest.Api;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using Xunit;
using acc = Neurotec.Accelerator.Admin.Rest;

namespace AdminRest.Tests
{
	/// <summary>
	/// One admin stand-in server per test class, on a free loopback port.
	/// </summary>
	public sealed class AdminServerFixture : IDisposable
	{
		readonly AdminServer server;

		public AdminServerFixture()
		{
			server = new AdminServer(0);
			server.Start();
		}

		public string BaseUrl { get { return server.BaseUrl; } }

		public void Dispose()
		{
			server.Stop();
		}
	}

	// R1: the accelerator client replaces and reads back the biographic attribute schema.
	public class AcceleratorAdminTests : IClassFixture<AdminServerFixture>
	{
		readonly string url;

		public AcceleratorAdminTests(AdminServerFixture fixture) { url = fixture.BaseUrl; }

		[Fact]
		public void ReplacedSchemaIsReadBack()
		{
			var api = new acc.Api.BiographicAttributesAdminApi(url);
			var schema = new List<acc.Model.BiographicAttribute>
			{
				new acc.Model.BiographicAttribute("Age", acc.Model.BiographicAttribute.TypeEnum.INT),
				new acc.Model.BiographicAttribute("City", acc.Model.BiographicAttribute.TypeEnum.STRING)
			};
			Assert.Equal(acc.Model.Task.StatusEnum.FINISHED, api.SetBiographicAttributes(schema).Status);
			Assert.Equal(schema, api.GetBiographicAttributes());

			// A schema holding one attribute built with no name or type is refused with 400. The
			// read-back after it checks that the failed call left the earlier schema in place.
			var e = Assert.Throws<acc.Client.ApiException>(() => api.SetBiographicAttributes(new List<acc.Model.BiographicAttribute> { new acc.Model.BiographicAttribute() }));
			Assert.Equal(400, e.ErrorCode);
			Assert.Equal(schema, api.GetBiographicAttributes());
		}
	}

	// R2: each of the 15 cluster admin APIs against the stand-in server.
	public class ClusterAdminTests : IClassFixture<AdminServerFixture>
	{
		readonly string url;

		public ClusterAdminTests(AdminServerFixture fixture) { url = fixture.BaseUrl; }

		[Fact]
		public async System.Threading.Tasks.Task ActionsAreListedAsTasks()
		{
			Task started = new ClusterAdminApi(url).StartCluster();
			var tasks = new AdminTasksApi(url);
			Assert.Equal("Start cluster", (await tasks.GetTaskAsync(started.Id)).Description);
			// The lower bound is one second before the task's own timestamp, so the task is not
			// cut off by a strict comparison or by rounding.
			List<Task> found = tasks.GetTasks(phrase: "^Start cluster$", createdAtLower: started.CreatedAt.Value.AddSeconds(-1));
			Assert.Contains(found, t => t.Id == started.Id);
			Assert.All(found, t => Assert.Equal("Start cluster", t.Description));
			// Sorting by id in reverse and taking one item gives the newest task. That must be the
			// StartCluster above: tests of one class share the fixture's server, but xUnit runs
			// them one at a time.
			Assert.Equal(started.Id, tasks.GetTasks(sort: "id", reverse: true, size: 1).Single().Id);
		}

		[Fact]
		public void SettingsSetByPostAreReadBack()
		{
			new AcceleratorAdminApi(url).SetAcceleratorType(new AcceleratorType(AcceleratorType.TypeEnum.CUDA));
			Assert.Equal(AcceleratorType.TypeEnum.CUDA, new AcceleratorAdminApi(url).GetAcceleratorType().Type);
			new AdminApi(url).SetSnmpConfiguration(new SnmpConfiguration(true, "public", 161));
			Assert.Equal("public", new AdminApi(url).GetSnmpConfiguration().Community);
			new NetworkAdminApi(url).SetNetworkConfiguration(new NetworkConfiguration(false, "10.0.0.5", "255.255.255.0"));
			Assert.Equal("10.0.0.5", new NetworkAdminApi(url).GetNetworkConfiguration().IpAddress);
			var biographic = new BiographicAttributesAdminApi(url);
			biographic.SetBiographicAttributes(new List<BiographicAttribute> { new BiographicAttribute("Id", BiographicAttribute.TypeEnum.INT) });
			Assert.Equal("Id", biographic.GetBiographicAttributes().Single().Name);
			new ReplicationAdminApi(url).SetReplicationConfiguration(new ReplicationConfiguration(true, new List<string> { "10.0.0.9" }));
			new ReplicationAdminApi(url).SetReplicationSourceConfiguration(new ReplicationSourceConfiguration("10.0.0.8", 7000));
			ReplicationStatus replication = new ReplicationAdminApi(url).GetReplicationStatus();
			Assert.True(replication.Running);
			Assert.Equal("10.0.0.8:7000", replication.SourceAddress);

			var licensing = new LicensingAdminApi(url);
			licensing.SetLicensingConfiguration(new LicensingConfiguration("127.0.0.1", 5000));
			Assert.Equal(5000, licensing.GetLicensingConfiguration().ServerPort);
			Assert.False(licensing.GetLicensingStatus().Activated);
		}

		[Fact]
		public void ConfigurationBackupRestoresSettings()
		{
			var server = new ServerAdminApi(url);
			server.SetServerConfiguration(new ServerConfiguration(25452, 24932, 8));
			var configuration = new ConfigurationAdminApi(url);
			FileWrapper backup = configuration.BackupConfiguration();
			// The order matters. The backup is taken while MaxTaskCount is 8, the reset empties it
			// to null, and only restoring that same backup brings 8 back.
			configuration.ResetConfiguration();
			Assert.Null(server.GetServerConfiguration().MaxTaskCount);
			configuration.RestoreConfiguration(new ConfigurationBackup(backup));
			Assert.Equal(8, server.GetServerConfiguration().MaxTaskCount);
			// The backup file is also accepted as a prepared configuration.
			configuration.SetPreparedConfiguration(new PreparedConfiguration(backup));
			Assert.Equal(PreparedConfigurationStatus.StatusEnum.PREPARED, configuration.GetPreparedConfigurationStatus().Status);
		}

		[Fact]
		public void ServerAndNodeStateFollowActions()
		{
			var server = new ServerAdminApi(url);
			var node = new NodeAdminApi(url);
			var nodes = new NodesAdminApi(url);
			new ClusterAdminApi(url).StartCluster();
			server.StopServer();
			Assert.Equal(ServerInfo.StatusEnum.STOPPED, server.GetServerInfo().Status);
			// With a count of one, the newest log entry must be the stop that was just issued.
			Assert.Equal("Stop server", server.GetServerLog(1).Single().Message);
			node.KillLocalNode();
			Assert.Equal(NodeInfo.StateEnum.STOPPED, node.GetLocalNodeInfo().State);
			nodes.StopNode(2);
			Assert.Equal(NodeInfo.StateEnum.STOPPED, nodes.GetNodeInfo(2).State);
			Assert.Contains("Stop node 2", new StreamReader(node.GetFullNodeLog()).ReadToEnd());
			// A reboot must bring every node and the server back to READY, undoing the stops
			// above.
			new OsAdminApi(url).Reboot();
			Assert.All(nodes.GetNodesInfo(), n => Assert.Equal(NodeInfo.StateEnum.READY, n.State));
			Assert.Equal(ServerInfo.StatusEnum.READY, server.GetServerInfo().Status);
		}

		[Fact]
		public async System.Threading.Tasks.Task DatabaseBackupRestoresTemplates()
		{
			var database = new DatabaseAdminApi(url);
			// Clearing first makes the counts below start from an empty database on the shared
			// server.
			database.ClearDatabase();
			Assert.Equal(DatabaseStatus.StatusEnum.EMPTY, database.GetDatabaseStatus().Status);
			// Each line holds an id and base64 content, and GetTemplate hands the same base64
			// back.
			database.RestoreDatabase(Encoding.UTF8.GetBytes("7,AQID\n"));
			Assert.Equal("AQID", database.GetTemplate("7").Content);
			var backup = new MemoryStream();
			Assert.Equal("database.backup", database.GetDatabaseBackup(backup));
			// A backup taken when only template 7 was loaded must restore to two templates, 7 and
			// 8. GetDbidsCsv lists one id per line.
			await database.RestoreDatabaseAsync(new MemoryStream(backup.ToArray()));
			Assert.Equal(2, database.GetTemplateCount().Count);
			Assert.Equal("7\n8\n", new StreamReader(database.GetDbidsCsv()).ReadToEnd());
			Assert.Equal(2, new ClusterAdminApi(url).GetTemplateCounts().SubjectCount);
		}

		[Fact]
		public void VpnBundleNeedsCertificateAuthority()
		{
			var vpn = new VpnAdminApi(url);
			vpn.SetVpnConfiguration(new VpnConfiguration(NetworkAddress: "10.8.0.0", UdpPort: 1194));
			// A server certificate is refused with 400 until a certificate authority exists, so
			// GenerateCertificateAuthority has to come before the bundle calls.
			Assert.Equal(400, Assert.Throws<ApiException>(() => vpn.GenerateServerCertificate()).ErrorCode);
			vpn.GenerateCertificateAuthority();
			Assert.True(vpn.GetCertificateAuthorityStatus().Generated);
			vpn.GenerateClientBundle(new VpnBundleRequest("laptop"));
			FileWrapper bundle = vpn.GetClientBundle("laptop");
			// Bundle content is base64. The decoded text must name the network address and UDP
			// port set at the start of this test.
			Assert.Contains("remote 10.8.0.0 1194", Encoding.UTF8.GetString(Convert.FromBase64String(bundle.Content)));
			vpn.InstallBundle(new VpnBundle(bundle));
			vpn.StartVpnService();
			Assert.True(vpn.GetVpnInfo().Running);
		}

		[Fact]
		public void ErrorsSurfaceAsApiExceptionWithStatus()
		{
			// No test creates a task with id int.MaxValue, so the lookup has to miss.
			Assert.Equal(404, Assert.Throws<ApiException>(() => new AdminTasksApi(url).GetTask(int.MaxValue)).ErrorCode);
			Assert.Equal(404, Assert.Throws<ApiException>(() => new NodesAdminApi(url).KillNode(99)).ErrorCode);
			// A wrong old password gives 400, not the 401 of failed authentication.
			Assert.Equal(400, Assert.Throws<ApiException>(() => new AdminApi(url).ChangePassword(new Password("wrong", "new"))).ErrorCode);
		}

		[Fact]
		public void BasicAuthenticationUsesChangedPassword()
		{
			var admin = new AdminApi(new Configuration { BasePath = url, Username = "admin", Password = "admin" });
			admin.ChangePassword(new Password("admin", "secret"));
			// The same client still sends the old password after the change, so it is refused.
			Assert.Equal(401, Assert.Throws<ApiException>(() => admin.GetSnmpConfiguration()).ErrorCode);
			// Updating the password on the client's own Configuration is enough for the next call
			// to pass.
			admin.Configuration.Password = "secret";
			Assert.NotNull(admin.GetSnmpConfiguration());
		}
	}
}
