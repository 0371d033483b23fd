using System.Collections.Generic;
using System.IO;
using System.Linq;
using WatcherCommons.Interfaces;

namespace ThiefWatcher
{
    /// <summary>
    /// Storage in a folder: ConnectionString is the root folder and ContainerPath the subfolder.
    /// </summary>
    public class FolderStorage : IStorage
    {
        public string ConnectionString { get; set; }

        public string ContainerPath { get; set; }

        string PathOf(string name)
        {
            string folder = Path.Combine(ConnectionString, ContainerPath ?? "");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        public bool ExistsFile(string name)
        {
            return File.Exists(PathOf(name));
        }

        public List<string> ListFiles(string prefix)
        {
            return Directory.GetFiles(Path.GetDirectoryName(PathOf(prefix)), prefix + "*").Select(Path.GetFileName).ToList();
        }

        public byte[] ReadFile(string name)
        {
            return File.ReadAllBytes(PathOf(name));
        }

        /// <summary>
        /// Written under a hidden name and then moved, so a reader of the folder (the client's
        /// sync) never sees half a file.
        /// </summary>
        public void WriteFile(string name, byte[] data)
        {
            string hidden = PathOf("." + name);
            File.WriteAllBytes(hidden, data);
            File.Delete(PathOf(name));
            File.Move(hidden, PathOf(name));
        }

        public void DeleteFile(string name)
        {
            File.Delete(PathOf(name));
        }

        public override string ToString()
        {
            return Properties.Resources.ID_PROTOCOL;
        }
    }
}
