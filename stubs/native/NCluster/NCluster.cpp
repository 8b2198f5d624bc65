// Stand-in for the product's NCluster library (libNCluster.so), written from its managed callers in
// Neurotec.Cluster/src (Communication, ClientPacket, AdminPacket, ClientPacketReceived, AdminPacketReceived).
// The cluster server and its nodes are not rebuilt: a plain in-process server per host:port keeps the
// enrolled templates and their ids, the tasks with their progress and results, and the node and server
// state. A packet handle holds the request its builder wrote; send applies it to the server of the
// socket and keeps the reply, which recv copies into the receiving handle for the reader functions.
// Tasks run to completion when they are sent. The score of a match is the share of equal bytes at
// equal positions (0..100), so a template finds itself on top with 100. NClusterModuleOf and
// NClusterGetInfo are left to the generated defaults (stubs/native/Generator).
#include "NCoreStub.h"

#include <algorithm>
#include <cstdlib>
#include <cstring>
#include <map>
#include <memory>
#include <mutex>
#include <set>
#include <string>
#include <vector>

#define NC_API extern "C" NSTUB_EXPORT

namespace
{
	// ClusterStatusCode
	enum { CS_OK = 0, CS_INTERNAL = 1, CS_ARGUMENT = 2, CS_PACKET = 4, CS_HANDLE = 6 };
	// ClusterInsertDeleteStatus, ClusterInsertDeleteResult, ClusterNodeState, ClusterServerStatus, ClusterTaskMode
	enum { IDS_NONE = 0, IDS_OK = 1, IDS_INVALID_FORMAT = 3, IDS_DATABASE_ERROR = 4 };
	enum { IDR_SERVER_NOT_READY = -2, IDR_FAILED = -1, IDR_SUCCEEDED = 1, IDR_PARTIALLY_SUCCEEDED = 2 };
	enum { NODE_READY = 2, NODE_SPARE = 4 };
	enum { SERVER_PREPARING = 0, SERVER_READY = 1 };
	enum { MODE_FIRST = 1, MODE_DETAILS = 2 };
	const int NodeCount = 2;

	enum RequestKind
	{
		RQ_NONE, RQ_TASK, RQ_PROGRESS, RQ_RESULTS, RQ_RESULTS_DELETE,
		RQ_START, RQ_KILL, RQ_NODE_STOP, RQ_NODE_KILL, RQ_UPDATE, RQ_FLUSH, RQ_CHANGE_IDS,
		RQ_NODES_INFO, RQ_SERVER_INFO, RQ_RESULTS_INFO, RQ_TASKS_INFO, RQ_TASKS_SHORT_INFO,
		RQ_INSERT, RQ_DELETE, RQ_INSERT_RESULT, RQ_DELETE_RESULT
	};

	struct Result
	{
		std::string id;
		std::vector<uint8_t> md;
		int similarity;
	};

	struct Node
	{
		int id;
		int state;
	};

	// An identify task: done when sent, so its progress is 100 on every working node.
	struct Task
	{
		int id;
		std::vector<int> nodes;
		std::vector<Result> results;
	};

	// The outcome of an insert or delete batch.
	struct Batch
	{
		int id;
		bool insert;
		int result;
		std::vector<int> statuses;
		std::vector<std::string> errors;
	};

	struct Record
	{
		std::string id;
		std::vector<uint8_t> tmpl;
		bool valid;
	};

	struct Server
	{
		int status = SERVER_READY;
		std::vector<Node> nodes;
		std::vector<std::pair<std::string, std::vector<uint8_t>>> templates;
		std::map<int, Task> tasks;
		std::map<int, Batch> batches;
		int nextTaskId = 1;

		Server() { Reset(); }
		void Reset()
		{
			status = SERVER_READY;
			nodes.clear();
			for (int i = 1; i <= NodeCount; i++) nodes.push_back(Node{ i, NODE_READY });
		}
		std::vector<int> WorkingNodes() const
		{
			std::vector<int> ids;
			for (const Node &n : nodes) if (n.state == NODE_READY) ids.push_back(n.id);
			return ids;
		}
	};

	// What a server answered; the reader functions read it from the receiving handle.
	struct Reply
	{
		int status = CS_OK;
		bool ack = true;                  // a command with nothing to read: recv returns its status
		int taskId = 0;
		int progress = 0;
		int resultsStatus = CS_OK;
		std::string error;
		std::vector<Result> results;
		std::vector<int> ids;             // results info: the tasks holding results
		std::vector<Node> nodes;
		std::vector<Task> tasks;
		int serverStatus = SERVER_READY;
		Batch batch{};
	};

	struct Packet
	{
		bool admin;
		RequestKind kind = RQ_NONE;
		int mode = 0, taskId = 0, low = 0, high = 0, limit = 0, count = 0;
		std::vector<uint8_t> tmpl;
		std::vector<Record> records;
		bool hasReply = false;
		Reply reply;
	};

	struct Socket
	{
		Server *server;
		bool hasReply = false;
		Reply reply;
	};

	std::recursive_mutex &Lock()
	{
		static std::recursive_mutex m;
		return m;
	}
	typedef std::lock_guard<std::recursive_mutex> Guard;

	std::map<std::string, std::unique_ptr<Server>> servers;
	std::set<Packet *> packets;
	std::set<Socket *> sockets;

	Packet *ToPacket(void *hnd, bool admin)
	{
		Packet *p = static_cast<Packet *>(hnd);
		return packets.count(p) && p->admin == admin ? p : nullptr;
	}

	// A builder on a live handle of its kind with no request yet.
	int Build(void *hnd, bool admin, RequestKind kind, Packet **pp = nullptr)
	{
		Packet *p = ToPacket(hnd, admin);
		if (!p) return CS_HANDLE;
		if (p->kind != RQ_NONE) return CS_PACKET;
		p->kind = kind;
		if (pp) *pp = p;
		return CS_OK;
	}

	// A reader on a handle filled by recv.
	const Reply *Read(void *hnd, bool admin, int *status)
	{
		Packet *p = ToPacket(hnd, admin);
		*status = !p ? CS_HANDLE : !p->hasReply ? CS_PACKET : p->reply.status;
		return *status == CS_OK ? &p->reply : nullptr;
	}

	int Score(const std::vector<uint8_t> &a, const std::vector<uint8_t> &b, int *equal)
	{
		size_t n = std::min(a.size(), b.size()), m = std::max(a.size(), b.size());
		*equal = 0;
		for (size_t i = 0; i < n; i++) if (a[i] == b[i]) ++*equal;
		return m == 0 ? 0 : (int)(100 * (size_t)*equal / m);
	}

	void Identify(Server &s, const Packet &p, Reply &r)
	{
		std::vector<int> nodes = s.WorkingNodes();
		if (s.status != SERVER_READY || nodes.empty())
		{
			r.status = CS_INTERNAL;
			return;
		}
		Task t{ s.nextTaskId++, nodes, {} };
		for (const auto &e : s.templates)
		{
			int equal, score = Score(p.tmpl, e.second, &equal);
			if (score == 0) continue;
			Result res{ e.first, {}, score };
			if (p.mode == MODE_DETAILS) res.md.assign((uint8_t *)&equal, (uint8_t *)&equal + sizeof(equal));
			t.results.push_back(res);
		}
		std::stable_sort(t.results.begin(), t.results.end(), [](const Result &a, const Result &b) { return a.similarity > b.similarity; });
		size_t limit = p.mode == MODE_FIRST ? 1 : p.limit > 0 ? (size_t)p.limit : t.results.size();
		if (t.results.size() > limit) t.results.resize(limit);
		r.taskId = t.id;
		s.tasks[t.id] = t;
	}

	void InsertOrDelete(Server &s, const Packet &p, Reply &r)
	{
		Batch b{ s.nextTaskId++, p.kind == RQ_INSERT, IDR_SERVER_NOT_READY, {}, {} };
		int done = 0;
		for (const Record &rec : p.records)
		{
			int status = IDS_NONE;
			std::string error;
			auto it = std::find_if(s.templates.begin(), s.templates.end(), [&](const std::pair<std::string, std::vector<uint8_t>> &e) { return e.first == rec.id; });
			if (s.status != SERVER_READY) error = "server not ready";
			else if (b.insert && (!rec.valid || rec.tmpl.empty())) { status = IDS_INVALID_FORMAT; error = "no template for " + rec.id; }
			else if (b.insert && it != s.templates.end()) { status = IDS_DATABASE_ERROR; error = "id " + rec.id + " already exists"; }
			else if (!b.insert && it == s.templates.end()) { status = IDS_DATABASE_ERROR; error = "id " + rec.id + " not found"; }
			else
			{
				status = IDS_OK;
				if (b.insert) s.templates.push_back({ rec.id, rec.tmpl });
				else s.templates.erase(it);
				done++;
			}
			b.statuses.push_back(status);
			b.errors.push_back(error);
		}
		if (s.status == SERVER_READY) b.result = done == (int)p.records.size() ? IDR_SUCCEEDED : done > 0 ? IDR_PARTIALLY_SUCCEEDED : IDR_FAILED;
		s.batches[b.id] = b;
		r.batch = b;
	}

	// Applies a request to the server and writes its reply.
	void Apply(Server &s, const Packet &p, Reply &r)
	{
		r.ack = false;
		switch (p.kind)
		{
		case RQ_TASK: Identify(s, p, r); break;
		case RQ_PROGRESS:
		case RQ_RESULTS:
		{
			auto it = s.tasks.find(p.taskId);
			r.taskId = p.taskId;
			if (it == s.tasks.end())
			{
				r.resultsStatus = CS_ARGUMENT;
				r.error = "unknown task " + std::to_string(p.taskId);
				if (p.kind == RQ_PROGRESS) r.status = CS_ARGUMENT;
				break;
			}
			r.progress = 100;
			if (p.kind == RQ_PROGRESS) r.results = it->second.results;
			else for (int i = std::max(p.low, 0); i <= p.high && i < (int)it->second.results.size(); i++) r.results.push_back(it->second.results[i]);
			break;
		}
		case RQ_RESULTS_DELETE:
			r.ack = true;
			r.status = s.tasks.erase(p.taskId) ? CS_OK : CS_ARGUMENT;
			break;
		case RQ_START:
			r.ack = true;
			s.Reset();
			break;
		case RQ_KILL:
			r.ack = true;
			s.status = SERVER_PREPARING;
			s.nodes.clear();
			break;
		case RQ_NODE_STOP:
		case RQ_NODE_KILL:
		{
			r.ack = true;
			auto it = std::find_if(s.nodes.begin(), s.nodes.end(), [&](const Node &n) { return n.id == p.taskId; });
			if (it == s.nodes.end()) r.status = CS_ARGUMENT;
			else if (p.kind == RQ_NODE_STOP) it->state = NODE_SPARE;
			else s.nodes.erase(it);
			break;
		}
		case RQ_FLUSH:
		case RQ_UPDATE:
		case RQ_CHANGE_IDS:
			r.ack = true;
			r.status = s.status == SERVER_READY ? CS_OK : CS_INTERNAL;
			if (p.kind == RQ_FLUSH && r.status == CS_OK) s.templates.clear();
			break;
		case RQ_NODES_INFO: r.nodes = s.nodes; break;
		case RQ_SERVER_INFO: r.serverStatus = s.status; break;
		case RQ_RESULTS_INFO: for (const auto &t : s.tasks) r.ids.push_back(t.first); break;
		case RQ_TASKS_INFO:
		case RQ_TASKS_SHORT_INFO: for (const auto &t : s.tasks) r.tasks.push_back(t.second); break;
		case RQ_INSERT:
		case RQ_DELETE: InsertOrDelete(s, p, r); break;
		case RQ_INSERT_RESULT:
		case RQ_DELETE_RESULT:
		{
			auto it = s.batches.find(p.taskId);
			if (it != s.batches.end() && it->second.insert == (p.kind == RQ_INSERT_RESULT)) r.batch = it->second;
			else r.batch = Batch{ p.taskId, p.kind == RQ_INSERT_RESULT, IDR_FAILED, {}, {} };
			break;
		}
		default: break;
		}
	}

	int Records(Packet *p, int count, const char *const *ids, const int *sizes, const void *const *templates)
	{
		if (count < 0 || (count > 0 && !ids) || (templates && !sizes)) return CS_ARGUMENT;
		for (int i = 0; i < count; i++)
		{
			if (!ids[i]) return CS_ARGUMENT;
			Record r{ ids[i], {}, templates != nullptr };
			if (templates && sizes[i] > 0 && templates[i]) r.tmpl.assign((const uint8_t *)templates[i], (const uint8_t *)templates[i] + sizes[i]);
			p->records.push_back(r);
		}
		return CS_OK;
	}

	// Reader of one element of a reply list.
	template<typename T> int At(const std::vector<T> &v, int offset) { return offset >= 0 && offset < (int)v.size() ? CS_OK : CS_ARGUMENT; }
}

// ---- sockets ----

NC_API void *cluster_sock_connect(int *result, const char *server, const char *port)
{
	Guard g(Lock());
	char *end = nullptr;
	long n = port && *port ? strtol(port, &end, 10) : 0;
	if (!server || !*server || !end || *end || n <= 0 || n > 65535)
	{
		if (result) *result = CS_ARGUMENT;
		return nullptr;
	}
	std::unique_ptr<Server> &s = servers[std::string(server) + ":" + std::to_string(n)];
	if (!s) s.reset(new Server());
	Socket *sock = new Socket{ s.get() };
	sockets.insert(sock);
	if (result) *result = CS_OK;
	return sock;
}

NC_API int cluster_sock_close(void *socket)
{
	Guard g(Lock());
	Socket *s = static_cast<Socket *>(socket);
	if (!sockets.erase(s)) return CS_HANDLE;
	delete s;
	return CS_OK;
}

NC_API int cluster_packet_send(void *hnd, void *sock)
{
	Guard g(Lock());
	Packet *p = static_cast<Packet *>(hnd);
	Socket *s = static_cast<Socket *>(sock);
	if (!packets.count(p) || !sockets.count(s)) return CS_HANDLE;
	if (p->kind == RQ_NONE) return CS_PACKET;
	s->reply = Reply();
	Apply(*s->server, *p, s->reply);
	s->hasReply = true;
	return CS_OK;
}

NC_API int cluster_packet_recv(void *hnd, void *sock)
{
	Guard g(Lock());
	Packet *p = static_cast<Packet *>(hnd);
	Socket *s = static_cast<Socket *>(sock);
	if (!packets.count(p) || !sockets.count(s)) return CS_HANDLE;
	if (!s->hasReply) return CS_PACKET;
	p->reply = s->reply;
	p->hasReply = true;
	s->hasReply = false;
	return p->reply.ack ? p->reply.status : CS_OK;
}

// ---- handles ----

static void *NewPacket(bool admin)
{
	Guard g(Lock());
	Packet *p = new Packet();
	p->admin = admin;
	packets.insert(p);
	return p;
}

static int FreePacket(void *hnd, bool admin)
{
	Guard g(Lock());
	Packet *p = ToPacket(hnd, admin);
	if (!p) return CS_HANDLE;
	packets.erase(p);
	delete p;
	return CS_OK;
}

NC_API void *initialize_client_handle() { return NewPacket(false); }
NC_API int finalize_client_handle(void *hnd) { return FreePacket(hnd, false); }
NC_API void *initialize_admin_handle() { return NewPacket(true); }
NC_API int finalize_admin_handle(void *hnd) { return FreePacket(hnd, true); }

// ---- client requests ----

static int CreateTask(void *hnd, int mode, int templateSize, const void *tmpl, int resultsLimit)
{
	Guard g(Lock());
	if (templateSize <= 0 || !tmpl || mode < 0 || mode > MODE_DETAILS) return CS_ARGUMENT;
	Packet *p;
	int status = Build(hnd, false, RQ_TASK, &p);
	if (status != CS_OK) return status;
	p->mode = mode;
	p->limit = resultsLimit;
	p->tmpl.assign((const uint8_t *)tmpl, (const uint8_t *)tmpl + templateSize);
	return CS_OK;
}

NC_API int cluster_packet_create_task(void *hnd, int mode, int templateSize, const void *clusterLibTemplate, int querySize, const char *query, int paramsSize, const void *parameters, int resultsLimit)
{
	return CreateTask(hnd, mode, templateSize, clusterLibTemplate, resultsLimit);
}

NC_API int cluster_packet_create_standard_template_task(void *hnd, int mode, int templateSize, const void *clusterLibTemplate, int templateType, int querySize, const char *query, int paramsSize, const void *parameters, int resultsLimit)
{
	return templateType == 0 || templateType == 1 ? CreateTask(hnd, mode, templateSize, clusterLibTemplate, resultsLimit) : CS_ARGUMENT;
}

static int TaskRequest(void *hnd, RequestKind kind, int taskId, int low = 0, int high = 0)
{
	Guard g(Lock());
	Packet *p;
	int status = Build(hnd, false, kind, &p);
	if (status != CS_OK) return status;
	p->taskId = taskId;
	p->low = low;
	p->high = high;
	return CS_OK;
}

NC_API int cluster_packet_create_progress_request(void *hnd, int taskId) { return TaskRequest(hnd, RQ_PROGRESS, taskId); }
NC_API int cluster_packet_create_result_request(void *hnd, int taskId, int lowRange, int highRange) { return TaskRequest(hnd, RQ_RESULTS, taskId, lowRange, highRange); }
NC_API int cluster_packet_create_result_delete(void *hnd, int taskId) { return TaskRequest(hnd, RQ_RESULTS_DELETE, taskId); }

// ---- client replies ----

NC_API int cluster_get_task_id(void *hnd, int *taskId)
{
	Guard g(Lock());
	int status;
	if (const Reply *r = Read(hnd, false, &status)) *taskId = r->taskId;
	return status;
}

NC_API int cluster_get_task_progress(void *hnd, int *progress, int *rcount)
{
	Guard g(Lock());
	int status;
	if (const Reply *r = Read(hnd, false, &status))
	{
		*progress = r->progress;
		*rcount = (int)r->results.size();
	}
	return status;
}

NC_API int cluster_get_results_status(void *hnd, int *value)
{
	Guard g(Lock());
	int status;
	if (const Reply *r = Read(hnd, false, &status)) *value = r->resultsStatus;
	return status;
}

NC_API int cluster_get_results_progress(void *hnd, int *progress)
{
	Guard g(Lock());
	int status;
	if (const Reply *r = Read(hnd, false, &status)) *progress = r->progress;
	return status;
}

NC_API int cluster_get_results_error_len(void *hnd, int *eLen)
{
	Guard g(Lock());
	int status;
	if (const Reply *r = Read(hnd, false, &status)) *eLen = (int)r->error.size();
	return status;
}

NC_API int cluster_get_results_error_string(void *hnd, int eLen, char *eStr)
{
	Guard g(Lock());
	int status;
	const Reply *r = Read(hnd, false, &status);
	if (!r) return status;
	if (eLen <= 0 || !eStr) return CS_ARGUMENT;
	size_t n = std::min(r->error.size(), (size_t)eLen - 1);
	memcpy(eStr, r->error.data(), n);
	eStr[n] = '\0';
	return CS_OK;
}

NC_API int cluster_get_results_count(void *hnd, int *rcount)
{
	Guard g(Lock());
	int status;
	if (const Reply *r = Read(hnd, false, &status)) *rcount = (int)r->results.size();
	return status;
}

NC_API int cluster_get_results_info(void *hnd, int offset, int *idLength, int *mdLength)
{
	Guard g(Lock());
	int status;
	const Reply *r = Read(hnd, false, &status);
	if (!r || (status = At(r->results, offset)) != CS_OK) return status;
	*idLength = (int)r->results[offset].id.size();
	*mdLength = (int)r->results[offset].md.size();
	return CS_OK;
}

NC_API int cluster_get_results_data(void *hnd, int offset, int idLength, char *id, int mdLength, void *md)
{
	Guard g(Lock());
	int status;
	const Reply *r = Read(hnd, false, &status);
	if (!r || (status = At(r->results, offset)) != CS_OK) return status;
	const Result &res = r->results[offset];
	if (idLength <= (int)res.id.size() || !id || mdLength < (int)res.md.size() || (!md && !res.md.empty())) return CS_ARGUMENT;
	memcpy(id, res.id.c_str(), res.id.size() + 1);
	if (!res.md.empty()) memcpy(md, res.md.data(), res.md.size());
	return CS_OK;
}

NC_API int cluster_get_results_similarity(void *hnd, int offset, int idLength, const char *id, int *similarity)
{
	Guard g(Lock());
	int status;
	const Reply *r = Read(hnd, false, &status);
	if (!r || (status = At(r->results, offset)) != CS_OK) return status;
	*similarity = r->results[offset].similarity;
	return CS_OK;
}

// ---- admin requests ----

NC_API int cluster_admin_cluster_start(void *hnd) { Guard g(Lock()); return Build(hnd, true, RQ_START); }
NC_API int cluster_admin_server_kill(void *hnd) { Guard g(Lock()); return Build(hnd, true, RQ_KILL); }
NC_API int cluster_admin_database_update(void *hnd) { Guard g(Lock()); return Build(hnd, true, RQ_UPDATE); }
NC_API int cluster_admin_database_flush(void *hnd) { Guard g(Lock()); return Build(hnd, true, RQ_FLUSH); }
NC_API int cluster_admin_nodes_info_req(void *hnd) { Guard g(Lock()); return Build(hnd, true, RQ_NODES_INFO); }
NC_API int cluster_admin_server_info_req(void *hnd) { Guard g(Lock()); return Build(hnd, true, RQ_SERVER_INFO); }
NC_API int cluster_admin_results_info_req(void *hnd) { Guard g(Lock()); return Build(hnd, true, RQ_RESULTS_INFO); }
NC_API int cluster_admin_tasks_complete_info_req(void *hnd) { Guard g(Lock()); return Build(hnd, true, RQ_TASKS_INFO); }
NC_API int cluster_admin_tasks_short_info_req(void *hnd) { Guard g(Lock()); return Build(hnd, true, RQ_TASKS_SHORT_INFO); }

static int AdminIdRequest(void *hnd, RequestKind kind, int id)
{
	Guard g(Lock());
	Packet *p;
	int status = Build(hnd, true, kind, &p);
	if (status == CS_OK) p->taskId = id;
	return status;
}

NC_API int cluster_admin_node_stop(void *hnd, int nodeId) { return AdminIdRequest(hnd, RQ_NODE_STOP, nodeId); }
NC_API int cluster_admin_node_kill(void *hnd, int nodeId) { return AdminIdRequest(hnd, RQ_NODE_KILL, nodeId); }
NC_API int cluster_admin_db_insert_result_request(void *hnd, int taskId) { return AdminIdRequest(hnd, RQ_INSERT_RESULT, taskId); }
NC_API int cluster_admin_db_delete_result_request(void *hnd, int taskId) { return AdminIdRequest(hnd, RQ_DELETE_RESULT, taskId); }

// The ids come as UTF-8 bytes without terminator or length, so only their count is taken; the
// in-process database holds no copy apart from the templates that could need refreshing.
NC_API int cluster_admin_change_db_records(void *hnd, int count, const void *idStrings)
{
	Guard g(Lock());
	if (count < 0 || (count > 0 && !idStrings)) return CS_ARGUMENT;
	Packet *p;
	int status = Build(hnd, true, RQ_CHANGE_IDS, &p);
	if (status == CS_OK) p->count = count;
	return status;
}

NC_API int cluster_admin_insert_db_records(void *hnd, int count, const int *idsLength, const char *const *ids, const int *templateSizes, const void *const *templates)
{
	Guard g(Lock());
	Packet *p = nullptr;
	int status = Build(hnd, true, RQ_INSERT, &p);
	if (status == CS_OK && !templates) status = CS_ARGUMENT;
	if (status == CS_OK) status = Records(p, count, ids, templateSizes, templates);
	if (status != CS_OK && p) { p->kind = RQ_NONE; p->records.clear(); }
	return status;
}

NC_API int cluster_admin_insert_standard_template_db_records(void *hnd, int count, const int *idsLength, const char *const *ids, const int *templateSizes, const void *const *templates, const int *templateTypes)
{
	Guard g(Lock());
	if (!templateTypes && count > 0) return CS_ARGUMENT;
	for (int i = 0; i < count; i++) if (templateTypes[i] != 0 && templateTypes[i] != 1) return CS_ARGUMENT;
	return cluster_admin_insert_db_records(hnd, count, idsLength, ids, templateSizes, templates);
}

NC_API int cluster_admin_delete_db_records(void *hnd, int count, const int *idsLength, const char *const *ids)
{
	Guard g(Lock());
	Packet *p = nullptr;
	int status = Build(hnd, true, RQ_DELETE, &p);
	if (status == CS_OK) status = Records(p, count, ids, nullptr, nullptr);
	if (status != CS_OK && p) { p->kind = RQ_NONE; p->records.clear(); }
	return status;
}

// Per record: values_count values, each of type 1 (ANSI text of the given length) or 2 (bytes). The
// value at key_index is the id; the first other byte value is the template.
NC_API int cluster_admin_db_insert2(void *hnd, uint32_t count, int key_index, size_t values_count, const int *const *values_type, const size_t *const *values_size, const void *const *const *values)
{
	Guard g(Lock());
	if (key_index < 0 || (size_t)key_index >= values_count || (count > 0 && (!values_type || !values_size || !values))) return CS_ARGUMENT;
	Packet *p;
	int status = Build(hnd, true, RQ_INSERT, &p);
	if (status != CS_OK) return status;
	for (uint32_t r = 0; r < count; r++)
	{
		const void *key = values[r][key_index];
		Record rec{ key ? std::string((const char *)key, values_size[r][key_index]) : std::string(), {}, false };
		for (size_t a = 0; a < values_count && !rec.valid; a++)
		{
			if ((int)a == key_index || values_type[r][a] != 2 || !values[r][a]) continue;
			rec.tmpl.assign((const uint8_t *)values[r][a], (const uint8_t *)values[r][a] + values_size[r][a]);
			rec.valid = true;
		}
		p->records.push_back(rec);
	}
	return CS_OK;
}

// ---- admin replies ----

#define ADMIN_READ(r) \
	Guard g(Lock()); \
	int status; \
	const Reply *r = Read(hnd, true, &status); \
	if (!r) return status

NC_API int cluster_get_admin_results_count(void *hnd, int *rcount) { ADMIN_READ(r); *rcount = (int)r->ids.size(); return CS_OK; }

NC_API int cluster_get_admin_results_id(void *hnd, int offset, int *resultsId)
{
	ADMIN_READ(r);
	if ((status = At(r->ids, offset)) == CS_OK) *resultsId = r->ids[offset];
	return status;
}

NC_API int cluster_get_admin_nodes_info_count(void *hnd, int *nodesCount) { ADMIN_READ(r); *nodesCount = (int)r->nodes.size(); return CS_OK; }

NC_API int cluster_get_admin_nodes_info(void *hnd, int offset, int *nodesId, int *nodeState)
{
	ADMIN_READ(r);
	if ((status = At(r->nodes, offset)) != CS_OK) return status;
	*nodesId = r->nodes[offset].id;
	*nodeState = r->nodes[offset].state;
	return CS_OK;
}

NC_API int cluster_get_admin_tasks_complete_info_count(void *hnd, int *count) { ADMIN_READ(r); *count = (int)r->tasks.size(); return CS_OK; }
NC_API int cluster_get_admin_task_short_info_count(void *hnd, int *count) { ADMIN_READ(r); *count = (int)r->tasks.size(); return CS_OK; }

NC_API int cluster_get_admin_tasks_short_info(void *hnd, int offset, int *taskId, int *nodesCompleted, int *workingNodes)
{
	ADMIN_READ(r);
	if ((status = At(r->tasks, offset)) != CS_OK) return status;
	*taskId = r->tasks[offset].id;
	*nodesCompleted = *workingNodes = (int)r->tasks[offset].nodes.size();
	return CS_OK;
}

NC_API int cluster_get_admin_tasks_complete_info(void *hnd, int offset, int *taskId, int *nodesCompleted, int *workingNodes, int *taskProgress)
{
	int status = cluster_get_admin_tasks_short_info(hnd, offset, taskId, nodesCompleted, workingNodes);
	if (status == CS_OK) *taskProgress = 100;
	return status;
}

NC_API int cluster_get_admin_tasks_complete_info_node_info(void *hnd, int offset, int workingNodesOffset, int *nodeId, int *nodeProgress)
{
	ADMIN_READ(r);
	if ((status = At(r->tasks, offset)) != CS_OK || (status = At(r->tasks[offset].nodes, workingNodesOffset)) != CS_OK) return status;
	*nodeId = r->tasks[offset].nodes[workingNodesOffset];
	*nodeProgress = 100;
	return CS_OK;
}

NC_API int cluster_admin_get_server_info(void *hnd, int *serverStatus) { ADMIN_READ(r); *serverStatus = r->serverStatus; return CS_OK; }

// The insert or delete outcome of a reply.
static const Batch *ReadBatch(void *hnd, bool insert, int *status)
{
	const Reply *r = Read(hnd, true, status);
	if (r && (r->batch.insert != insert || r->batch.id == 0)) *status = CS_PACKET;
	return *status == CS_OK ? &r->batch : nullptr;
}

static int BatchId(void *hnd, bool insert, int *value)
{
	Guard g(Lock());
	int status;
	if (const Batch *b = ReadBatch(hnd, insert, &status)) *value = b->id;
	return status;
}

static int BatchResult(void *hnd, bool insert, int *value)
{
	Guard g(Lock());
	int status;
	if (const Batch *b = ReadBatch(hnd, insert, &status)) *value = b->result;
	return status;
}

static int BatchSize(void *hnd, bool insert, int *value)
{
	Guard g(Lock());
	int status;
	if (const Batch *b = ReadBatch(hnd, insert, &status)) *value = (int)b->statuses.size();
	return status;
}

static int BatchStatus(void *hnd, bool insert, int index, int *value)
{
	Guard g(Lock());
	int status;
	const Batch *b = ReadBatch(hnd, insert, &status);
	if (b && (status = At(b->statuses, index)) == CS_OK) *value = b->statuses[index];
	return status;
}

static int BatchError(void *hnd, bool insert, int index, int *errorLen, const char **errorStr)
{
	Guard g(Lock());
	int status;
	const Batch *b = ReadBatch(hnd, insert, &status);
	*errorLen = 0;
	*errorStr = "";
	if (b && (status = At(b->errors, index)) == CS_OK)
	{
		*errorLen = (int)b->errors[index].size();
		*errorStr = b->errors[index].c_str();
	}
	return status;
}

NC_API int cluster_admin_get_insert_task_id(void *hnd, int *taskId) { return BatchId(hnd, true, taskId); }
NC_API int cluster_admin_get_insert_task_result(void *hnd, int *result) { return BatchResult(hnd, true, result); }
NC_API int cluster_admin_get_insert_task_batch_size(void *hnd, int *batchSize) { return BatchSize(hnd, true, batchSize); }
NC_API int cluster_admin_get_insert_task_status(void *hnd, int templateIndex, int *status) { return BatchStatus(hnd, true, templateIndex, status); }
NC_API int cluster_admin_get_insert_task_error(void *hnd, int templateIndex, int *errorLen, const char **errorStr) { return BatchError(hnd, true, templateIndex, errorLen, errorStr); }
NC_API int cluster_admin_get_delete_task_id(void *hnd, int *taskId) { return BatchId(hnd, false, taskId); }
NC_API int cluster_admin_get_delete_task_result(void *hnd, int *result) { return BatchResult(hnd, false, result); }
NC_API int cluster_admin_get_delete_task_batch_size(void *hnd, int *batchSize) { return BatchSize(hnd, false, batchSize); }
NC_API int cluster_admin_get_delete_task_status(void *hnd, int templateIndex, int *status) { return BatchStatus(hnd, false, templateIndex, status); }
NC_API int cluster_admin_get_delete_task_error(void *hnd, int templateIndex, int *errorLen, const char **errorStr) { return BatchError(hnd, false, templateIndex, errorLen, errorStr); }
