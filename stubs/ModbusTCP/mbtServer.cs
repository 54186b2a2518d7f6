// STAND-IN for the Modbus-TCP slave library (ModbusTCP.DTC). A small working Modbus TCP server on
// the ModbusIP / ModbusPort settings (127.0.0.1:1502 by default): it raises
// CustomFunCodeRefreshWOEvent on the custom function code 65 (refresh the work orders), the one
// the program serves; other codes get the "illegal function" exception.
using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ModbusTCP.DTC
{
    public delegate void CustomFunCodeRefreshWOHandler();

    public class mbtServer
    {
        public const byte RefreshWorkOrderFunction = 65;

        private TcpListener listener;

        public event CustomFunCodeRefreshWOHandler CustomFunCodeRefreshWOEvent;

        /// <summary>Starts listening and serving clients in the background.</summary>
        public void RunSocketServer()
        {
            IPAddress ip;
            int port;
            if (!IPAddress.TryParse(ConfigurationManager.AppSettings["ModbusIP"] ?? "", out ip)) ip = IPAddress.Loopback;
            if (!int.TryParse(ConfigurationManager.AppSettings["ModbusPort"], out port)) port = 1502;
            listener = new TcpListener(ip, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "ModbusTCP" }.Start();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static bool ReadAll(NetworkStream stream, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                byte[] header = new byte[7];
                try
                {
                    while (ReadAll(stream, header, 7))
                    {
                        int length = header[4] << 8 | header[5];
                        if (length < 2 || length > 260) return;
                        byte[] pdu = new byte[length - 1];
                        if (!ReadAll(stream, pdu, pdu.Length)) return;
                        byte[] answer = Answer(pdu);
                        byte[] frame = new byte[7 + answer.Length];
                        Array.Copy(header, frame, 4);
                        frame[4] = (byte)((answer.Length + 1) >> 8);
                        frame[5] = (byte)(answer.Length + 1);
                        frame[6] = header[6];
                        Array.Copy(answer, 0, frame, 7, answer.Length);
                        stream.Write(frame, 0, frame.Length);
                    }
                }
                catch (System.IO.IOException) { }
            }
        }

        /// <summary>The response PDU of a request PDU.</summary>
        private byte[] Answer(byte[] pdu)
        {
            if (pdu[0] != RefreshWorkOrderFunction) return Error(pdu[0], 1);
            CustomFunCodeRefreshWOEvent?.Invoke();
            return new[] { pdu[0] };
        }

        private static byte[] Error(byte function, byte code)
        {
            return new[] { (byte)(function | 0x80), code };
        }
    }
}
