/*
 * Dials each configured phone number through an AT modem on a serial port as an alarm. Settings
 * travel as a semicolon-separated key=value ConnectionString. SendAlarm opens the port and waits.
 * For each comma-separated number it sends a dial command, lets it ring, then hangs up.
 */
using System;
using System.IO.Ports;
using System.Threading;
using WatcherCommons.Interfaces;

namespace ATModemProtocol
{
    public class ATModemAlarmChannel : IAlarmChannel
    {
        private string _port = "";
        private int _baudrate = 9600;
        private int _delay = 2000;
        private int _ring = 2000;
        private string _number = "";

        public string ConnectionString
        {
            // Always emits all five keys in this fixed order, e.g.
            // "port=COM1;baudrate=9600;initdelay=2000;number=;ringduration=2000", so the setter
            // can read it back.
            get{return string.Join(";", new string[]{"port=" + _port,
                                                     "baudrate=" + _baudrate,
                                                     "initdelay=" + _delay,
                                                     "number=" + _number,
                                                     "ringduration=" + _ring});}
            set
            {
                // Keys match case-insensitively and unknown keys are ignored. A matched key
                // without '=' throws IndexOutOfRangeException. A non-numeric value for a numeric
                // key throws from int.Parse. Text after a second '=' is dropped.
                foreach(string cmd in value.Split(';'))
                {
                    string[] rcmd = cmd.Split('=');
                    if (String.Compare(rcmd[0], "port", true) == 0)
                    {
                        _port = rcmd[1];
                    }
                    else if (String.Compare(rcmd[0], "baudrate", true) == 0)
                    {
                        _baudrate = int.Parse(rcmd[1]);
                    }
                    else if (String.Compare(rcmd[0], "initdelay", true) == 0)
                    {
                        _delay = int.Parse(rcmd[1]);
                    }
                    else if (String.Compare(rcmd[0], "ringduration", true) == 0)
                    {
                        _ring = int.Parse(rcmd[1]);
                    }
                    else if (String.Compare(rcmd[0], "number", true) == 0)
                    {
                        _number = rcmd[1];
                    }
                }
            }
        }

        public string MessageText { get; set; }

        public void Initialice()
        {
        }

        public void SendAlarm()
        {
            using(var port = new SerialPort(_port))
            {
                port.Open();
                port.BaudRate = _baudrate;
                // Waits initdelay milliseconds before the first dial.
                Thread.Sleep(_delay);
                // Example: number "112,555" sends "ATD112;" then "ATD555;". With the defaults,
                // each number takes 2000 ms of ringing plus 2000 ms after hanging up.
                string[] numbers = _number.Split(',');
                foreach(string n in numbers)
                {
                    port.WriteLine("ATD" + n + ";\n\r");
                    Thread.Sleep(_ring);
                    port.WriteLine("ATH\n\r");
                    Thread.Sleep(_delay);
                }
                port.Close();
            }
        }

        public override string ToString()
        {
            return Properties.Resources.ID_PROTOCOL;
        }
    }
}
