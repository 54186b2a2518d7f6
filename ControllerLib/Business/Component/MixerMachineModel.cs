/*
 * Connects one mixer to its PLC and mirrors what the PLC reports into the public models. The
 * constructor picks a session type from the server's CommType and starts it. When the session
 * reports its connection, Connected builds the command group and one subscription per monitored
 * group, all feeding Changed. Changed copies each good value into MixerProperty, MixerValveState
 * or MixerRealTimeProcess, and appends a chart sample when a batch carries a process value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ControllerLib.Business.Model;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using ControllerLib.Business.Enum;

namespace ControllerLib.Business.Component
{
    /// <summary>
    /// A mixer and its PLC: commands (group "MixerCommand": 1 Start, 2 Reset), mode
    /// ("MixerState": Auto, Remote, Running), live values ("RealTime") and doors ("ValveState").
    /// </summary>
    public class MixerMachineModel : IDisposable
    {
        /// <summary>
        /// With a null server no session exists: nothing connects, Num reads 0 and Command writes
        /// nothing.
        /// </summary>
        private readonly Server server;
        private IOpcuaSession session;
        private IOpcuaGroup commands;
        /// <summary>
        /// Taken when the model is built; every chart sample's OrderRankTimeSpan is measured from
        /// here, not from a work order's start.
        /// </summary>
        private readonly DateTime started = DateTime.Now;

        public MixerMachineModel(IOpcuaConfig opcConfig, Server server)
        {
            OPCConfig = opcConfig;
            this.server = server;
            if (server == null) return;
            // WcfClient and any CommType above OpcuaClient get a ZJSession; the rest get an
            // OpcuaSession named Mixer plus the server number, so server 3 gives "Mixer3".
            session = server.CommType == CommTypeEnum.WcfClient || server.CommType > CommTypeEnum.OpcuaClient ? (IOpcuaSession)new ZJSession(opcConfig, server) : new OpcuaSession(opcConfig, server, "Mixer" + server.Num);
            // The handler is attached before Create so that a connection completed during Create
            // still reaches Connected.
            session.ConnectComplete += Connected;
            session.Create();
        }

        public IOpcuaConfig OPCConfig { get; private set; }
        public int Num { get { return server == null ? 0 : server.Num; } }
        public MixerPropertyModel MixerProperty { get; } = new MixerPropertyModel();
        public WorkOrderModel CurrentWorkOrder { get; set; } = new WorkOrderModel();
        public MixerRealTimeModel MixerRealTimeProcess { get; } = new MixerRealTimeModel();
        public MixerValveStateModel MixerValveState { get; } = new MixerValveStateModel();
        /// <summary>The samples of the mixing curve; lock it while reading.</summary>
        public List<MixerProcessModel> MixerProcessCharts { get; } = new List<MixerProcessModel>();

        private Group ServerGroup(string name)
        {
            return server.Groups.FirstOrDefault(g => g.Name == name);
        }

        private void Connected(bool status)
        {
            // The command group is kept for Command; until this runs, commands is null and Command
            // skips the write.
            commands = session.CreateGroup(ServerGroup("MixerCommand"));
            foreach (string name in new[] { "MixerState", "RealTime", "ValveState" })
            {
                Group group = ServerGroup(name);
                // A group that is missing or has no items is left unmonitored.
                if (group == null || group.Items == null) continue;
                // The same CommType rule as the constructor picks the subscription type, and every
                // subscription reports to Changed.
                if (server.CommType == CommTypeEnum.WcfClient || server.CommType > CommTypeEnum.OpcuaClient) new ZJSubscription(session, group.Items, name, Changed);
                else new OpcuaSubscription(session, group.Items, name, Changed);
            }
        }

        private void Changed(Item[] values, object requestHandle)
        {
            // Items with ResultID false or a null value are skipped, so a failed read does not
            // overwrite the last good value.
            foreach (Item item in values.Where(v => v.ResultID && v.Value != null))
            {
                // Numbers arrive as scaled integers: a raw 1234 with DecimalDigit 1 becomes 123.4.
                // Bools get 0 here, which no bool case below reads.
                double number = item.Value is bool ? 0d : Convert.ToDouble(item.Value) / Math.Pow(10, item.DecimalDigit);
                switch (item.Name)
                {
                    case "Auto": MixerProperty.Auto = (bool)item.Value; break;
                    case "Remote": MixerProperty.Remote = (bool)item.Value; break;
                    case "Running": MixerProperty.Running = (bool)item.Value; break;
                    case "FeedDoor": MixerValveState.FeedDoor = (bool)item.Value; break;
                    case "DischargeDoor": MixerValveState.DischargeDoor = (bool)item.Value; break;
                    case "Ram": MixerValveState.Ram = (bool)item.Value; break;
                    case "Temperature": MixerRealTimeProcess.Temperature = number; break;
                    case "Pressure": MixerRealTimeProcess.Pressure = number; break;
                    case "Speed": MixerRealTimeProcess.Speed = number; break;
                    case "Current": MixerRealTimeProcess.Current = number; break;
                    case "Power": MixerRealTimeProcess.Power = number; break;
                }
            }
            // The test covers every item in the batch, including ones skipped above. The sample
            // takes all five current readings, so values from earlier batches fill in the ones
            // this batch lacks.
            if (values.Any(v => v.Name == "Temperature" || v.Name == "Pressure" || v.Name == "Speed" || v.Name == "Current" || v.Name == "Power"))
            {
                // Locks the list object itself, the same object readers must lock while Changed
                // adds from the subscription callback.
                lock (MixerProcessCharts)
                {
                    MixerProcessCharts.Add(new MixerProcessModel
                    {
                        OrderRankTimeSpan = DateTime.Now - started,
                        ActualTemperature = MixerRealTimeProcess.Temperature,
                        ActualPressure = MixerRealTimeProcess.Pressure,
                        ActualSpeed = MixerRealTimeProcess.Speed,
                        ActualCurrent = MixerRealTimeProcess.Current,
                        ActualPower = MixerRealTimeProcess.Power
                    });
                }
            }
        }

        /// <summary>Writes a command bit (MixerCommand: 1 Start, 2 Reset).</summary>
        public void Command(int clientHandle)
        {
            // Matches the command number against ClientHandle; an unknown number finds no item and
            // nothing is written.
            Item item = commands == null ? null : commands.Items.FirstOrDefault(i => i.ClientHandle == clientHandle);
            if (item != null) commands.AsyncWrite(new[] { new Item { NodeId = item.NodeId, ClientHandle = clientHandle, Value = true } }, clientHandle);
        }

        public void Dispose()
        {
            // Null-conditional because a model built without a server never created a session.
            session?.Dispose();
        }
    }
}
