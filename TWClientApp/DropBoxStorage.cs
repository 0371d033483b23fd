/*
 * Keeps the files the client exchanges with the desktop program in one Dropbox folder, calling the
 * HTTP API with a bearer token. Commands and camera requests are serialized to JSON and uploaded
 * as CMD_ and REQ_ files named after the client. Answers are read from RSP_ files, which are
 * deleted after they are downloaded. Every request goes through Call, and path-only calls go
 * through Api, which turns a 409 into null. Download turns a 409 into false. Callers of Api
 * dispose the response it returns.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WatcherCommons.Data;

namespace TWClientApp
{
    /// <summary>
    /// The storage shared with the desktop program, kept in a Dropbox folder and reached through
    /// the Dropbox HTTP API.
    /// </summary>
    public class DropBoxStorage : IStorageManager
    {
        public static string ApiUrl = "https://api.dropboxapi.com/2";
        public static string ContentUrl = "https://content.dropboxapi.com/2";
        public static string AccessToken = "";
        /// <summary>
        /// The folder of the desktop program's storage container.
        /// </summary>
        public static string Folder = "ThiefWatcher";

        /// <summary>
        /// One client is shared by all instances, so connections are reused between calls.
        /// </summary>
        static readonly HttpClient _http = new HttpClient();

        /// <summary>
        /// Builds the Dropbox path under Folder: with Folder "ThiefWatcher", "CMD_a.json" gives
        /// "/ThiefWatcher/CMD_a.json", and null gives "/ThiefWatcher", the folder itself, as
        /// ListFiles needs.
        /// </summary>
        string PathOf(string name)
        {
            return "/" + Folder + (name == null ? "" : "/" + name);
        }

        async Task<HttpResponseMessage> Call(string url, object arg, HttpContent body)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
            // Content endpoints take their arguments as JSON in this header instead of the body;
            // it is added without validation so the JSON text goes unchanged.
            if (arg != null)
                request.Headers.TryAddWithoutValidation("Dropbox-API-Arg", JsonConvert.SerializeObject(arg));
            request.Content = body;
            return await _http.SendAsync(request);
        }

        /// <summary>
        /// An API call on one path; a 409 (no such file) gives null. Each response is disposed so
        /// its connection goes back to the pool.
        /// </summary>
        async Task<HttpResponseMessage> Api(string function, string name)
        {
            var body = new StringContent(JsonConvert.SerializeObject(new { path = PathOf(name) }), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await Call(ApiUrl + "/files/" + function, null, body);
            // Any other failing status throws; a successful response goes back to the caller,
            // which must dispose it.
            if (response.StatusCode != HttpStatusCode.Conflict)
                return response.EnsureSuccessStatusCode();
            response.Dispose();
            return null;
        }

        async Task Upload(string name, MemoryStream data)
        {
            // ToArray copies the whole stream whatever its position, so the caller need not rewind
            // after writing the JSON.
            var body = new ByteArrayContent(data.ToArray());
            body.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            // Overwrite mode replaces an earlier file of the same name instead of failing.
            using (HttpResponseMessage response = await Call(ContentUrl + "/files/upload", new { path = PathOf(name), mode = "overwrite" }, body))
                response.EnsureSuccessStatusCode();
        }

        public async Task SendCommand(ControlCommand cc)
        {
            var data = new MemoryStream();
            ControlCommand.ToJSON(data, cc);
            await Upload("CMD_" + cc.ClientID + ".json", data);
        }

        public async Task SendRequest(List<CameraInfo> req)
        {
            var data = new MemoryStream();
            CameraInfo.ToJSON(data, req);
            // The list must hold at least one entry, since the first entry's ClientID names the
            // file.
            await Upload("REQ_" + req[0].ClientID + ".json", data);
        }

        public async Task<List<CameraInfo>> GetResponse(string clientId)
        {
            string name = "RSP_" + clientId + ".json";
            var data = new MemoryStream();
            if (!await Download(name, data))
                return null;
            // The file is deleted before parsing, so the answer is consumed once even if parsing
            // then fails.
            await DeleteFile(name);
            return CameraInfo.FromJSON(data);
        }

        public async Task<bool> ExistsFile(string name)
        {
            // Disposing a null response in using is allowed, so a missing file just gives false.
            using (HttpResponseMessage response = await Api("get_metadata", name))
                return response != null;
        }

        public async Task DownloadFile(string name, Stream data)
        {
            await Download(name, data);
        }

        async Task<bool> Download(string name, Stream data)
        {
            using (HttpResponseMessage response = await Call(ContentUrl + "/files/download", new { path = PathOf(name) }, null))
            {
                // A missing file leaves data untouched and reports false.
                if (response.StatusCode == HttpStatusCode.Conflict)
                    return false;
                await response.EnsureSuccessStatusCode().Content.CopyToAsync(data);
                return true;
            }
        }

        public async Task DeleteFile(string name)
        {
            // A missing file gives null from Api and no error, so deleting it again does nothing.
            using (await Api("delete_v2", name))
            {
            }
        }

        public async Task<List<string>> ListFiles(string prefix)
        {
            JObject list;
            using (HttpResponseMessage response = await Api("list_folder", null))
            {
                if (response == null)
                    return new List<string>();
                list = JObject.Parse(await response.Content.ReadAsStringAsync());
            }
            // Folder entries are dropped by their .tag, and the prefix match is case-sensitive.
            return list["entries"].Where(e => (string)e[".tag"] == "file")
                .Select(e => (string)e["name"]).Where(n => n.StartsWith(prefix)).ToList();
        }
    }
}
