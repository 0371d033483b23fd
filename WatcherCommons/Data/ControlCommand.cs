/*
 * Carries a numeric command code and a client ID, converted to and from JSON in a stream: rewind
 * to the start, then read all text, or write and flush.
 */
using System.Runtime.Serialization;
using System.IO;
using Newtonsoft.Json;

namespace WatcherCommons.Data
{
    [DataContract]
    public class ControlCommand
    {
        /// <summary>
        /// Codes stored in the Command property.
        /// </summary>
        public const int cmdGetCameraList = 1;
        public const int cmdStopAlarm = 2;

        public ControlCommand() { }

        [DataMember]
        public int Command { get; set; }

        [DataMember]
        public string ClientID { get; set;  }
        public static ControlCommand FromJSON(Stream s)
        {
            s.Position = 0;
            var sr = new StreamReader(s);
            return JsonConvert.DeserializeObject<ControlCommand>(sr.ReadToEnd());
        }

        public static void ToJSON(Stream s, ControlCommand cc)
        {
            s.Position = 0;
            var jsonText = JsonConvert.SerializeObject(cc);
            var sw = new StreamWriter(s);
            sw.Write(jsonText);
            sw.Flush();
        }

    }
}
