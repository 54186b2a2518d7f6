// STAND-IN for the Modbus-TCP slave library (ModbusTCP.DTC). A small working Modbus TCP server on
// the ModbusIP / ModbusPort settings (127.0.0.1:1502 by default): it answers read holding
// registers (3), write single register (6) and write multiple registers (16) on its own register
// table, and raises CustomFunCodeRefreshWOEvent on the custom function code 65 (refresh the work
// orders). Other codes get the "illegal function" exception.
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

        private readonly ushort[] registers = new ushort[65536];
        private TcpListener listener;

        public event CustomFunCodeRefreshWOHandler CustomFunCodeRefreshWOEvent;

        /// <summary>The address the server listens on.</summary>
        public IPEndPoint EndPoint { get; private set; }

        /// <summary>Starts listening and serving clients in the background.</summary>
        public void RunSocketServer()
        {
            IPAddress ip;
            int port;
            if (!IPAddress.TryParse(ConfigurationManager.AppSettings["ModbusIP"] ?? "", out ip)) ip = IPAddress.Loopback;
            if (!int.TryParse(ConfigurationManager.AppSettings["ModbusPort"], out port)) port = 1502;
            listener = new TcpListener(ip, port);
            listener.Start();
            EndPoint = (IPEndPoint)listener.LocalEndpoint;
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

        private static int Word(byte[] data, int at)
        {
            return data[at] << 8 | data[at + 1];
        }

        /// <summary>The response PDU of a request PDU.</summary>
        private byte[] Answer(byte[] pdu)
        {
            byte function = pdu[0];
            switch (function)
            {
                case 3:
                    {
                        int start = Word(pdu, 1), count = Word(pdu, 3);
                        if (count < 1 || count > 125 || start + count > 65536) return Error(function, 3);
                        byte[] answer = new byte[2 + count * 2];
                        answer[0] = function;
                        answer[1] = (byte)(count * 2);
                        lock (registers)
                            for (int i = 0; i < count; i++)
                            {
                                answer[2 + i * 2] = (byte)(registers[start + i] >> 8);
                                answer[3 + i * 2] = (byte)registers[start + i];
                            }
                        return answer;
                    }
                case 6:
                    lock (registers) registers[Word(pdu, 1)] = (ushort)Word(pdu, 3);
                    return (byte[])pdu.Clone();
                case 16:
                    {
                        int start = Word(pdu, 1), count = Word(pdu, 3);
                        if (count < 1 || count > 123 || start + count > 65536 || pdu.Length < 6 + count * 2) return Error(function, 3);
                        lock (registers)
                            for (int i = 0; i < count; i++) registers[start + i] = (ushort)Word(pdu, 6 + i * 2);
                        return new[] { function, pdu[1], pdu[2], pdu[3], pdu[4] };
                    }
                case RefreshWorkOrderFunction:
                    CustomFunCodeRefreshWOEvent?.Invoke();
                    return new[] { function };
                default:
                    return Error(function, 1);
            }
        }

        private static byte[] Error(byte function, byte code)
        {
            return new[] { (byte)(function | 0x80), code };
        }
    }
}
