/*
 * Starts a Modbus TCP server and relays its custom-function-code notification to subscribers of
 * CustomFunCodeRefreshWOEvent as the string "RefreshWorkOrderList".
 */
using ControllerModel;
using ModbusTCP.DTC;
using System;

namespace AutoScale.CommonClass
{
    public class ModbusServer
    {
        public static mbtServer TcpServer;

        public static event CustomFunCodeRefreshWOArgs CustomFunCodeRefreshWOEvent;

        public static void StartModbusTcpServer()
        {
            try
            {
                // Each call creates a new server and replaces TcpServer. Exceptions from setup or
                // RunSocketServer pass on to the caller.
                TcpServer = new mbtServer();
                TcpServer.CustomFunCodeRefreshWOEvent += CustomFunCodeRefreshWO;
                TcpServer.RunSocketServer();

            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        private static void CustomFunCodeRefreshWO()
        {
            CustomFunCodeRefreshWOEvent?.Invoke("RefreshWorkOrderList");
        }

        public delegate void CustomFunCodeRefreshWOArgs(string obj);
    }
}
