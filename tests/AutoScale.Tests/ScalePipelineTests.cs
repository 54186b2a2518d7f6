using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ControllerLib.Business.Enum;
using ControllerLib.Business.Model;
using ControllerLib.Business.Scales;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using Xunit;

namespace AutoScale.Tests
{
    /// <summary>The shared-pipeline scale weighing a section, with the test playing both PLCs (the scale's and the area's).</summary>
    public class ScalePipelineTests
    {
        private static readonly Server ScalePlc = global::AutoScale.SystemConfig.OPCServers.opcServices.Single(s => s.Num == 1 && s.CommType == 1);
        private static readonly Server AreaPlc = global::AutoScale.SystemConfig.OPCServers.opcServices.Single(s => s.Num == 100 && s.CommType == 1);

        private static string Tag(Server server, string group, int clientHandle, int num = 0, string name = null)
        {
            return server.Groups.Single(g => g.Name == group && g.Num == num).Items
                .Single(i => name == null ? i.ClientHandle == clientHandle : i.Name == name && i.ServerHandle == clientHandle).NodeId;
        }

        private static readonly string BucketNo = Tag(AreaPlc, "BucketNo", 1, 1), HoldFlag = Tag(AreaPlc, "HoldFlag", 1, 1);
        private static readonly string AskStart = Tag(AreaPlc, "Ask", 1, 1), AskComplete = Tag(AreaPlc, "Ask", 4, 1);
        private static readonly string Sequence = Tag(ScalePlc, "SequenceFlag", 1), RunStart = Tag(ScalePlc, "DataUpload", 1), UploadRequest = Tag(ScalePlc, "DataUpload", 2);

        /// <summary>The PLCs' side: completes the Ask handshake and, when the channel runs, weighs and asks to upload.</summary>
        private sealed class PlayedPlc : IDisposable
        {
            private readonly CancellationTokenSource stop = new CancellationTokenSource();
            public int Asks;
            public readonly List<object> Sequences = new List<object>();

            private readonly IOpcuaSession watch = new OpcuaSession(null, ScalePlc, "watch");

            public PlayedPlc()
            {
                foreach (string tag in new[] { AskStart, AskComplete, RunStart, UploadRequest }) SimulatedPlc.Write(tag, false);
                SimulatedPlc.Write(Sequence, (short)-1);
                SimulatedPlc.Write(BucketNo, (short)0);
                new OpcuaSubscription(watch, ScalePlc.Groups.Single(g => g.Name == "SequenceFlag").Items, "watch",
                    (values, handle) => { lock (Sequences) Sequences.AddRange(values.Select(v => v.Value)); });
                Task.Run(() =>
                {
                    while (!stop.IsCancellationRequested)
                    {
                        bool start = Equals(SimulatedPlc.Read(AskStart), true), complete = Equals(SimulatedPlc.Read(AskComplete), true);
                        if (start && !complete) { Interlocked.Increment(ref Asks); SimulatedPlc.Write(AskComplete, true); }
                        if (!start && complete) SimulatedPlc.Write(AskComplete, false);
                        if (Equals(SimulatedPlc.Read(RunStart), true))
                        {
                            // The channel runs the sequence written last.
                            short seq = (short)SimulatedPlc.Read(Sequence);
                            SimulatedPlc.Write(RunStart, false);
                            SimulatedPlc.Write(Tag(ScalePlc, "ConduitWeighing", seq, name: "Weight"), 1000 + seq);
                            SimulatedPlc.Write(Tag(ScalePlc, "ConduitWeighing", seq, name: "HighSpeed"), (short)(10 + seq));
                            SimulatedPlc.Write(Tag(ScalePlc, "ConduitWeighing", seq, name: "LowSpeed"), (short)(20 + seq));
                            SimulatedPlc.Write(UploadRequest, true);
                        }
                        Thread.Sleep(10);
                    }
                });
            }

            public void Dispose()
            {
                stop.Cancel();
                watch.Dispose();
            }
        }

        private static void Until(Func<bool> condition, int seconds, string what)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Thread.Sleep(20);
            }
        }

        private static MeasuringSectionModel Section()
        {
            Func<int, int, string, decimal, FormulaDetailModel> line = (seq, barrel, material, set) => new FormulaDetailModel
            {
                WorkOrderNo = "WO-1", ScaleNo = 1, Section = 1, Sequence = seq, BarrelNo = barrel, BucketNo = "B" + barrel,
                MaterialNo = material, MaterialName = material, SetValue = set, ChannelNo = seq, AreaNo = 0
            };
            return new MeasuringSectionModel
            {
                WorkOrderNo = "WO-1", CurrentBatch = 1, Section = 1,
                FormulaDetailModels = { line(1, 5, "M1", 10.5m), line(2, 7, "M2", 3.25m) }
            };
        }

        private static ScaleSamePipeline Scale(MeasuringSectionModel section)
        {
            var order = new WorkOrderModel { WorkOrderNo = "WO-1", CurrentBatch = 1 };
            order.FormulaDetailModels.Fill(section.FormulaDetailModels);
            var scale = new ScaleSamePipeline(order, new Dictionary<string, string>(), new ScaleAttribute { ScaleType = ScaleTypeEnum.BigPackScale }, null, ScalePlc, null, AreaPlc);
            // Both sessions connect on their own; production starts once they are up.
            Thread.Sleep(500);
            return scale;
        }

        [Fact]
        public void AFreeBucketIsWeighedLineByLineAndTheSectionClosesWithSequenceZero()
        {
            SimulatedPlc.Write(HoldFlag, 1);
            var section = Section();
            using (var plc = new PlayedPlc())
            using (var scale = Scale(section))
            {
                bool closed = false;
                scale.SectionComplete += (s, e) => closed = true;
                scale.WriteFormula(section);

                Until(() => closed, 20, "the section to close");
                Assert.Equal(1050, SimulatedPlc.Read(Tag(ScalePlc, "Formula", 1)));
                Assert.Equal(325, SimulatedPlc.Read(Tag(ScalePlc, "Formula", 2)));
                Assert.Equal(2, plc.Asks);
                Assert.Equal((short)7, SimulatedPlc.Read(BucketNo));
                Until(() => { lock (plc.Sequences) return plc.Sequences.Count == 4; }, 5, "the sequences written");
                lock (plc.Sequences) Assert.Equal(new object[] { (short)-1, (short)1, (short)2, (short)0 }, plc.Sequences);
                Assert.All(section.FormulaDetailModels, l => Assert.Equal(MeteringEnum.MeteringComplete, l.MeteringEnum));
                Assert.Equal(new[] { 10.01m, 10.02m }, section.FormulaDetailModels.Select(l => l.ActualValue));
                Assert.Equal(new[] { 11, 12 }, section.FormulaDetailModels.Select(l => l.HighSpeedTime));
                Assert.Equal(new[] { 21, 22 }, section.FormulaDetailModels.Select(l => l.LowSpeedTime));
                Assert.Equal(2, scale.WeighingRealTimeValues.Count);
                Assert.Equal(false, SimulatedPlc.Read(UploadRequest));
            }
        }

        [Fact]
        public void ABusyBucketWritesTwentyAndAsksAgainAfterTheCountdown()
        {
            SimulatedPlc.Write(HoldFlag, 0);
            var section = Section();
            using (var plc = new PlayedPlc())
            using (var scale = Scale(section))
            {
                scale.WriteFormula(section);
                Until(() => Equals(SimulatedPlc.Read(Sequence), (short)20), 10, "sequence 20 for a busy bucket");
                Assert.Equal(1, plc.Asks);
                Assert.Equal((short)5, SimulatedPlc.Read(BucketNo));
                Assert.All(section.FormulaDetailModels, l => Assert.Equal(MeteringEnum.WaitMetering, l.MeteringEnum));

                Until(() => plc.Asks == 2, 15, "the next ask after the countdown");
                Assert.Equal((short)7, SimulatedPlc.Read(BucketNo));
            }
        }
    }
}
