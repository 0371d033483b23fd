using System.Collections.Generic;

namespace WatcherCommons.Interfaces
{
    /// <summary>
    /// A storage protocol: files in the container ContainerPath of ConnectionString.
    /// </summary>
    public interface IStorage
    {
        string ConnectionString { get; set; }

        string ContainerPath { get; set; }

        bool ExistsFile(string name);

        /// <summary>
        /// Names of the files whose name starts with prefix.
        /// </summary>
        List<string> ListFiles(string prefix);

        byte[] ReadFile(string name);

        void WriteFile(string name, byte[] data);

        void DeleteFile(string name);
    }
}
