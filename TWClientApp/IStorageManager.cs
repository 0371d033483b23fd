using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using WatcherCommons.Data;

namespace TWClientApp
{
    /// <summary>
    /// The storage shared with the desktop program, as the client uses it.
    /// </summary>
    public interface IStorageManager
    {
        Task SendCommand(ControlCommand cc);

        Task SendRequest(List<CameraInfo> req);

        /// <summary>
        /// The answer for this client, deleted once read; null while there is none.
        /// </summary>
        Task<List<CameraInfo>> GetResponse(string clientId);

        Task<bool> ExistsFile(string name);

        Task DownloadFile(string name, Stream data);

        Task DeleteFile(string name);

        /// <summary>
        /// Names of the files whose name starts with prefix.
        /// </summary>
        Task<List<string>> ListFiles(string prefix);
    }
}
