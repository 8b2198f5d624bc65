// Stand-in for the Grant Bio service that Grant.Bio.Client calls: an HttpListener on 127.0.0.1
// keeping its records in memory, so that each call is answered from what earlier calls did.
// The capture licence endpoint always refuses. Start it alone with: GrantBioServer.exe <port>
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Grant.Bio.Api;
using Grant.Bio.Api.BioData;
using Grant.Bio.Api.Capture;
using Newtonsoft.Json;

namespace Stubs.Servers
{
    public class GrantBioServer
    {
        private class Record
        {
            public Guid Id;
            public string Alias;
            public Guid BillingId;
            public string AccessTicket;
            public List<FingerprintImage> Images = new List<FingerprintImage>();
            public byte[] Template;
            public int Version;
            public bool IsConfirmed;
        }

        private class Failure : Exception
        {
            public int Status;
            public ErrorModel Error;
        }

        private readonly Dictionary<Guid, Record> _records = new Dictionary<Guid, Record>();
        private readonly HttpListener _listener = new HttpListener();

        public Uri EndpointUri { get; private set; }

        /// <summary>
        /// Port 0 takes a free loopback port.
        /// </summary>
        public GrantBioServer(int port)
        {
            if (port == 0) {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            EndpointUri = new Uri("http://127.0.0.1:" + port + "/");
            _listener.Prefixes.Add(EndpointUri.ToString());
        }

        public static void Main(string[] args)
        {
            var server = new GrantBioServer(int.Parse(args[0]));
            server.Start();
            Console.WriteLine("Grant Bio stand-in server listening on " + server.EndpointUri);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void serve()
        {
            while (true) {
                HttpListenerContext context;
                try {
                    context = _listener.GetContext();
                } catch (Exception) {
                    return; // the listener was stopped
                }
                handle(context);
            }
        }

        private void handle(HttpListenerContext context)
        {
            object reply;
            int status = 200;
            try {
                reply = route(context.Request);
            } catch (Failure f) {
                status = f.Status;
                reply = f.Error;
            } catch (JsonException e) {
                status = 400;
                reply = new ErrorModel { Code = ErrorCodes.Unknown, Message = e.Message };
            }
            HttpListenerResponse response = context.Response;
            byte[] body = reply as byte[] ?? (reply == null ? new byte[0] : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply)));
            response.StatusCode = reply == null ? 204 : status;
            response.ContentType = reply is byte[] ? "application/octet-stream" : "application/json";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        private static Failure fail(int status, ErrorCodes code, string message)
        {
            return new Failure { Status = status, Error = new ErrorModel { Code = code, Message = message } };
        }

        private static T read<T>(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }

        private object route(HttpListenerRequest request)
        {
            // api/BioData/{id}[/action[/finger]] and api/capture/{id}[/action]?access_ticket=...
            string[] s = request.Url.AbsolutePath.Trim('/').Split('/');
            if (s.Length < 3 || s[0] != "api") {
                throw fail(404, ErrorCodes.Unknown, "No such endpoint: " + request.Url.AbsolutePath);
            }
            string area = s[1].ToLowerInvariant();
            string route = request.HttpMethod + " " + area + "/" + (s.Length > 3 ? s[3].ToLowerInvariant() : "");

            if (route == "POST biodata/" && s[2] == "create") {
                var create = read<BioDataCreateRequest>(request);
                var created = new Record { Id = Guid.NewGuid(), Alias = create.Alias, BillingId = create.BillingId, AccessTicket = Guid.NewGuid().ToString("N") };
                _records[created.Id] = created;
                return toResponse(created);
            }

            Guid id;
            Record record;
            if (!Guid.TryParse(s[2], out id) || !_records.TryGetValue(id, out record)
                || (area == "capture" && request.QueryString["access_ticket"] != record.AccessTicket)) {
                throw fail(404, ErrorCodes.BioDataNotFound, "No biometric data " + s[2] + " for this request");
            }

            switch (route) {
            case "GET biodata/link":
                return toResponse(record);
            case "GET biodata/imagelinks":
                return new ImageLinksResponse {
                    Version = record.Version,
                    Links = record.Images.Select(i => new ImageLink { Finger = i.Finger, Url = new Uri(EndpointUri, "api/BioData/" + id + "/images/" + i.Finger).ToString() }).ToList(),
                };
            case "GET biodata/images":
                FingerprintImage image = record.Images.FirstOrDefault(i => s.Length == 5 && i.Finger.ToString() == s[4]);
                if (image == null) {
                    throw fail(404, ErrorCodes.Unknown, "No such image");
                }
                return image.Content;
            case "GET biodata/status":
                // Matching: every other captured record holding the same template.
                List<Match> matches = _records.Values
                    .Where(r => r != record && r.Template != null && record.Template != null && r.Template.SequenceEqual(record.Template))
                    .Select(r => new Match { SubjectId = r.Id, Score = 100 }).ToList();
                return new GetBioDataStatusResponse { IsCaptured = record.Template != null, IsConfirmed = record.IsConfirmed, IsMatched = matches.Count > 0, Matches = matches };
            case "PUT biodata/confirm":
                if (record.IsConfirmed) {
                    throw fail(409, ErrorCodes.BioDataAlreadyConfirmed, "Biometric data " + id + " is already confirmed");
                }
                record.IsConfirmed = true;
                return null;
            case "GET capture/":
                return new StartCaptureResponse { Alias = record.Alias, HasFingerprints = record.Images.Count > 0 };
            case "POST capture/":
                if (record.IsConfirmed) {
                    throw fail(409, ErrorCodes.BioDataAlreadyConfirmed, "Biometric data " + id + " is already confirmed");
                }
                var finish = read<FinishCaptureRequest>(request);
                var errors = new List<ValidationResult>();
                if (finish == null || !Validator.TryValidateObject(finish, new ValidationContext(finish), errors, true)
                    || !finish.Images.All(i => i != null && Validator.TryValidateObject(i, new ValidationContext(i), errors, true))) {
                    throw fail(400, ErrorCodes.Unknown, "Invalid capture: " + string.Join(" ", errors.Select(e => e.ErrorMessage)));
                }
                record.Images = finish.Images;
                record.Template = finish.Template;
                record.Version++;
                return null;
            case "PUT capture/acquire-license":
                throw fail(403, ErrorCodes.LicenseUnavailable, "No capture licence is available");
            }
            throw fail(404, ErrorCodes.Unknown, "No such endpoint: " + request.HttpMethod + " " + request.Url.AbsolutePath);
        }

        private BioDataResponse toResponse(Record record)
        {
            var link = new BioCaptureLink { Endpoint = EndpointUri, BioDataId = record.Id, AccessTicket = record.AccessTicket };
            return new BioDataResponse { Id = record.Id, Link = link.Encode() };
        }
    }
}
