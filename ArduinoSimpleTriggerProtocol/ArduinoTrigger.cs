/*
 * Watches a serial port on a background thread and raises OnTriggerFired whenever it reads a byte
 * of value 1. ConnectionString supplies the port and baud rate. Start probes the port once, then
 * runs TriggerTest. That loop reopens the port on each pass and reads one byte with a one-second
 * timeout. Stop clears the running flag and aborts the thread, and Initialize removes the handlers
 * and then calls Stop.
 */
using System;

using WatcherCommons.Interfaces;
using System.Threading;
using System.IO.Ports;

namespace ArduinoSimpleTriggerProtocol
{
    public class ArduinoTrigger : ITrigger
    {
        string _port = "";
        int _baudrate = 9600;
        Thread _thTrigger = null;
        bool _bRunning = false;
        
        public event EventHandler OnTriggerFired = null;


        public ArduinoTrigger()
        { }

        public string ConnectionString
        {
            get
            {
                // For port COM3 at 9600 this yields "port=COM3;baudrate=9600".
                string[] strProperties = { "port=" + _port, "baudrate=" + _baudrate.ToString() };
                return string.Join(";", strProperties);
            }
            set
            {
                // Keys match case-insensitively and unknown keys are ignored; a known key without
                // '=' or a non-numeric baud rate throws.
                string[] strProperties = value.Split(';');
                foreach (string strProperty in strProperties)
                {
                    string[] strDef = strProperty.Split('=');
                    if (string.Compare(strDef[0], "port", true) == 0)
                    {
                        _port = strDef[1];
                    }
                    else if (string.Compare(strDef[0], "baudrate", true) == 0)
                    {
                        _baudrate = int.Parse(strDef[1]);
                    }
                }
            }
        }

        public void Initialize()
        {
            // With no handler attached, a later Start launches a thread that exits at once,
            // because the loop requires a handler.
            OnTriggerFired = null;
            Stop();
        }

        public void Start()
        {
            // A second Start while the thread exists does nothing.
            if (_thTrigger == null)
            {
                try
                {
                    using (SerialPort serialPort = new SerialPort(_port))
                    {
                        serialPort.BaudRate = _baudrate;
                        serialPort.ReadTimeout = 1000;
                        serialPort.Open();
                        // Discards any bytes already buffered; errors are swallowed, so the thread
                        // starts even if the port fails here.
                        serialPort.ReadExisting();
                        serialPort.Close();
                    }
                }
                catch { }
                _bRunning = true;
                _thTrigger = new Thread(new ThreadStart(this.TriggerTest));
                _thTrigger.Start();
            }
        }

        public void Stop()
        {
            try
            {
                if (_thTrigger != null)
                {
                    _bRunning = false;
                    _thTrigger.Abort();
                    // Spins until the aborted thread has actually ended.
                    while (_thTrigger.IsAlive)
                    { }
                    _thTrigger = null;
                }
            }
            catch { }
        }

        private void TriggerTest()
        {
          while (_bRunning && (OnTriggerFired != null))
          {
            try
            {
              using (SerialPort serialPort = new SerialPort(_port))
              {
                serialPort.BaudRate = _baudrate;
                serialPort.ReadTimeout = 1000;
                serialPort.Open();
                // Blocks for up to one second; a timeout lands in the catch without a pause, so
                // the loop reopens the port immediately.
                int nReceived = serialPort.ReadByte();
                serialPort.Close();
          
                if (nReceived == 1)
                {
                    if (OnTriggerFired != null)
                        OnTriggerFired(this, EventArgs.Empty);
                  // Waits two seconds after each fire before reopening the port.
                  Thread.Sleep(2000);
                }
              }
            }
            catch(Exception exc)
            {
                // A port that cannot be opened fails at once; waiting the read timeout before the
                // next try keeps the loop from spinning.
                if (!(exc is TimeoutException))
                    Thread.Sleep(1000);
            }
          }
          // Clearing the reference lets Start launch a new thread after the loop exits.
          _thTrigger = null;
        }

        public override string ToString()
        {
            return ArduinoSimpleTriggerProtocol.Properties.Resources.ID_PROTOCOL;
        }
    }
}
