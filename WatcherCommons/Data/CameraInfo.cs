/*
 * Carries one camera's ID, flags, frame size and client ID, and converts lists of them to and from
 * JSON text in a stream, rewinding the stream to its start before each read or write.
 */
using System.Runtime.Serialization;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WatcherCommons.Data
{
    [DataContract]
    public class CameraInfo
    {
        public CameraInfo() { }

        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public bool Active { get; set; }

        [DataMember]
        public bool Photo { get; set; }

        [DataMember]
        public int Width { get; set;  }

        [DataMember]
        public int Height { get; set; }

        [DataMember]
        public string ClientID { get; set; }
        public static List<CameraInfo> FromJSON(Stream s)
        {
            // Setting Position requires a seekable stream, and any earlier read position is
            // ignored.
            s.Position = 0;
            var sr = new StreamReader(s);
            return JsonConvert.DeserializeObject<List<CameraInfo>>(sr.ReadToEnd());
        }

        public static void ToJSON(Stream s, List<CameraInfo> ci)
        {
            s.Position = 0;
            var jsonText = JsonConvert.SerializeObject(ci);
            var sw = new StreamWriter(s);
            sw.Write(jsonText);
            // Flush pushes the buffered text into s without disposing the writer, since disposing
            // would also close s.
            sw.Flush();
        }

     }
}
