/*
 * Runs ScaleSamePipeline and ScaleEx end to end against SimulatedPlc, while PlayedPlc answers as
 * the PLCs on a background task. Each test builds a two-line section and hands it to the scale
 * with WriteFormula. It then polls with Until until SectionComplete fires or a tag reaches the
 * expected value. Finally it checks the formula tags, the sequence numbers PlayedPlc recorded, and
 * the results written back into the section's lines. The simulated PLC is reset before and after
 * every test, so tags seeded in one test never reach another.
 */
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
    /// <summary>
    /// The scales weighing a section, with the test playing the PLCs (the scale's and, for the
    /// shared-pipeline scale, the area's). Each test starts from a PLC of its own.
    /// </summary>
    public class ScalePipelineTests : IDisposable
    {
        private static readonly List<Server> Servers = global::AutoScale.SystemConfig.OPCServers.opcServices;
        /// <summary>
        /// Server 100 is the area PLC; the pipeline scale uses its BucketNo, HoldFlag and Ask tags.
        /// </summary>
        private static readonly Server AreaPlc = Plc(100);

        internal static Server Plc(int num)
        {
            return Servers.Single(s => s.Num == num && s.CommType == 1);
        }

        /// <summary>
        /// Without a name, picks the item by its ClientHandle. With a name, picks the item with
        /// that name whose ServerHandle equals clientHandle, which selects one channel's Weight,
        /// Speed1 and so on. num chooses among groups that share a name.
        /// </summary>
        internal static string Tag(Server server, string group, int clientHandle, int num = 0, string name = null)
        {
            return server.Groups.Single(g => g.Name == group && g.Num == num).Items
                .Single(i => name == null ? i.ClientHandle == clientHandle : i.Name == name && i.ServerHandle == clientHandle).NodeId;
        }

        /// <summary>
        /// Static fields initialize in textual order, so Servers and AreaPlc are already set when
        /// these lookups run.
        /// </summary>
        internal static readonly string BucketNo = Tag(AreaPlc, "BucketNo", 1, 1), HoldFlag = Tag(AreaPlc, "HoldFlag", 1, 1);
        /// <summary>
        /// PlayedPlc treats Ask handle 1 as the scale's start request and handle 4 as the PLC's
        /// completion.
        /// </summary>
        internal static readonly string AskStart = Tag(AreaPlc, "Ask", 1, 1), AskComplete = Tag(AreaPlc, "Ask", 4, 1);

        public ScalePipelineTests()
        {
            SimulatedPlc.Reset();
        }

        public void Dispose()
        {
            SimulatedPlc.Reset();
        }

        /// <summary>
        /// Polls every 20 ms for up to 60 s, and fails with a message naming what was awaited.
        /// </summary>
        internal static void Until(Func<bool> condition, string what)
        {
            var end = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Thread.Sleep(20);
            }
        }

        private static MeasuringSectionModel Section(int scaleNo)
        {
            Func<int, int, string, decimal, decimal, FormulaDetailModel> line = (seq, barrel, material, set, tolerance) => new FormulaDetailModel
            {
                WorkOrderNo = "WO-1", ScaleNo = scaleNo, Section = 1, Sequence = seq, BarrelNo = barrel, BucketNo = "B" + barrel,
                MaterialNo = material, MaterialName = material, SetValue = set, Tolerance = tolerance, Speed1 = 40 + seq, ChannelNo = seq, AreaNo = 0
            };
            return new MeasuringSectionModel
            {
                WorkOrderNo = "WO-1", CurrentBatch = 1, Section = 1,
                FormulaDetailModels = { line(1, 5, "M1", 10.5m, 1m), line(2, 7, "M2", 3.25m, 0.5m) }
            };
        }

        private static WorkOrderModel Order(MeasuringSectionModel section)
        {
            var order = new WorkOrderModel { WorkOrderNo = "WO-1", CurrentBatch = 1 };
            order.FormulaDetailModels.Fill(section.FormulaDetailModels);
            return order;
        }

        private static ScaleSamePipeline PipelineScale(MeasuringSectionModel section)
        {
            // The scale PLC is server 1, and the area PLC is passed as the last argument.
            var scale = new ScaleSamePipeline(Order(section), new Dictionary<string, string>(), new ScaleAttribute { ScaleType = ScaleTypeEnum.BigPackScale }, null, Plc(1), null, AreaPlc);
            // The area PLC's groups are made once its session is up.
            Until(() => SimulatedPlc.Read(HoldFlag) != null, "the area PLC's session");
            return scale;
        }

        [Fact]
        public void AFreeBucketIsWeighedLineByLineAndTheSectionClosesWithSequenceZero()
        {
            var section = Section(1);
            using (var scale = PipelineScale(section))
            using (var plc = new PlayedPlc(Plc(1)))
            {
                SimulatedPlc.Write(HoldFlag, 1);
                bool closed = false;
                scale.SectionComplete += (s, e) => closed = true;
                scale.WriteFormula(section);

                Until(() => closed, "the section to close");
                Assert.Equal(1050, SimulatedPlc.Read(Tag(Plc(1), "Formula", 1)));
                Assert.Equal(325, SimulatedPlc.Read(Tag(Plc(1), "Formula", 2)));
                Assert.Equal(2, plc.Asks);
                Assert.Equal((short)7, SimulatedPlc.Read(BucketNo));
                // The subscription delivers values on its own thread, so the count is awaited
                // under the same lock that guards the list rather than asserted at once.
                Until(() => { lock (plc.Sequences) return plc.Sequences.Count == 4; }, "the sequences written");
                lock (plc.Sequences) Assert.Equal(new object[] { (short)-1, (short)1, (short)2, (short)0 }, plc.Sequences);
                Assert.All(section.FormulaDetailModels, l => Assert.Equal(MeteringEnum.MeteringComplete, l.MeteringEnum));
                Assert.Equal(new[] { 10.01m, 10.02m }, section.FormulaDetailModels.Select(l => l.ActualValue));
                Assert.Equal(new[] { 11, 12 }, section.FormulaDetailModels.Select(l => l.HighSpeedTime));
                Assert.Equal(new[] { 21, 22 }, section.FormulaDetailModels.Select(l => l.LowSpeedTime));
                Assert.Equal(2, scale.WeighingRealTimeValues.Count);
                // Waits for the scale to clear the upload request that PlayedPlc raised.
                Until(() => Equals(SimulatedPlc.Read(Tag(Plc(1), "DataUpload", 2)), false), "the upload request answered");
            }
        }

        /// <summary>
        /// A HoldFlag of 0 marks the bucket busy. After the first Ask, for barrel 5, the scale
        /// writes sequence 20 and leaves both lines waiting. After a countdown it asks again, this
        /// time with barrel 7.
        /// </summary>
        [Fact]
        public void ABusyBucketWritesTwentyAndAsksAgainAfterTheCountdown()
        {
            var section = Section(1);
            using (var scale = PipelineScale(section))
            using (var plc = new PlayedPlc(Plc(1)))
            {
                SimulatedPlc.Write(HoldFlag, 0);
                scale.WriteFormula(section);
                Until(() => Equals(SimulatedPlc.Read(Tag(Plc(1), "SequenceFlag", 1)), (short)20), "sequence 20 for a busy bucket");
                Assert.Equal(1, plc.Asks);
                Assert.Equal((short)5, SimulatedPlc.Read(BucketNo));
                Assert.All(section.FormulaDetailModels, l => Assert.Equal(MeteringEnum.WaitMetering, l.MeteringEnum));

                Until(() => plc.Asks == 2, "the next ask after the countdown");
                Assert.Equal((short)7, SimulatedPlc.Read(BucketNo));
            }
        }

        [Fact]
        public void APlainScaleWeighsItsLinesInSequenceAndKeepsARecordEachMarkedOutsideTolerance()
        {
            var section = Section(2);
            // PlayedPlc is created first, so its seeded tags already hold when the scale is
            // constructed.
            using (var plc = new PlayedPlc(Plc(2)))
            using (var scale = new ScaleEx(Order(section), new Dictionary<string, string>(), new ScaleAttribute { ScaleType = ScaleTypeEnum.MediumBagScale }, null, Plc(2)))
            {
                bool closed = false;
                scale.SectionComplete += (s, e) => closed = true;
                scale.WriteFormula(section);

                Until(() => closed, "the section to close");
                Assert.Equal(1050, SimulatedPlc.Read(Tag(Plc(2), "Formula", 1, name: "SetValue")));
                Assert.Equal((short)42, SimulatedPlc.Read(Tag(Plc(2), "Formula", 2, name: "Speed1")));
                Assert.Equal(50, SimulatedPlc.Read(Tag(Plc(2), "Formula", 2, name: "Tolerance")));
                lock (plc.Sequences) Assert.Equal(new object[] { (short)-1, (short)1, (short)2 }, plc.Sequences);
                Assert.Equal(new[] { 10.01m, 10.02m }, section.FormulaDetailModels.Select(l => l.ActualValue));
                Assert.All(section.FormulaDetailModels, l => Assert.Equal(MeteringEnum.MeteringComplete, l.MeteringEnum));
                Assert.Equal(new[] { "M1", "M2" }, scale.WeighingRealTimeValues.Select(r => r.MaterialNo));
                Assert.Equal(new[] { false, true }, scale.WeighingRealTimeValues.Select(r => r.IsError));
                Assert.Equal("", scale.ScaleProperty.MaterialNo);
            }
        }
    }

    /// <summary>
    /// The PLCs' side: completes the area's Ask handshake of scale 1 and, when the scale's channel
    /// runs, weighs the sequence written last (1000 + sequence) and asks to upload.
    /// </summary>
    internal sealed class PlayedPlc : IDisposable
    {
        /// <summary>
        /// Cancelled by Dispose to end the polling loop.
        /// </summary>
        private readonly CancellationTokenSource stop = new CancellationTokenSource();
        /// <summary>
        /// Incremented with Interlocked on the polling task and read from the test thread.
        /// </summary>
        public int Asks;
        /// <summary>
        /// Filled from the subscription callback; readers take a lock on the list.
        /// </summary>
        public readonly List<object> Sequences = new List<object>();
        /// <summary>While set, a run channel is not weighed yet.</summary>
        public volatile bool Held;
        /// <summary>
        /// A separate session on the scale PLC, used only for the SequenceFlag subscription.
        /// </summary>
        private readonly IOpcuaSession watch;

        /// <summary>
        /// Seeds the Ask, run and upload flags to false, SequenceFlag to -1 and BucketNo to 0, then
        /// subscribes to every SequenceFlag item. A loop then runs every 10 ms until stopped. On an
        /// Ask start without completion it counts an ask and sets completion. On completion without
        /// start it clears completion. On a run start while not Held, it clears the start, writes
        /// the results for the last sequence and raises the upload request.
        /// </summary>
        public PlayedPlc(Server scalePlc)
        {
            string sequence = ScalePipelineTests.Tag(scalePlc, "SequenceFlag", 1), runStart = ScalePipelineTests.Tag(scalePlc, "DataUpload", 1), uploadRequest = ScalePipelineTests.Tag(scalePlc, "DataUpload", 2);
            foreach (string tag in new[] { ScalePipelineTests.AskStart, ScalePipelineTests.AskComplete, runStart, uploadRequest }) SimulatedPlc.Write(tag, false);
            // The subscription reports this -1 first, which is why every expected sequence list
            // begins with it.
            SimulatedPlc.Write(sequence, (short)-1);
            SimulatedPlc.Write(ScalePipelineTests.BucketNo, (short)0);
            watch = new OpcuaSession(null, scalePlc, "watch");
            new OpcuaSubscription(watch, scalePlc.Groups.Single(g => g.Name == "SequenceFlag").Items, "watch",
                (values, handle) => { lock (Sequences) Sequences.AddRange(values.Select(v => v.Value)); });
            Task.Run(() =>
            {
                while (!stop.IsCancellationRequested)
                {
                    bool start = Equals(SimulatedPlc.Read(ScalePipelineTests.AskStart), true), complete = Equals(SimulatedPlc.Read(ScalePipelineTests.AskComplete), true);
                    if (start && !complete) { Interlocked.Increment(ref Asks); SimulatedPlc.Write(ScalePipelineTests.AskComplete, true); }
                    // Clearing completion once the scale drops start closes the handshake, so the
                    // next start counts as a new ask.
                    if (!start && complete) SimulatedPlc.Write(ScalePipelineTests.AskComplete, false);
                    if (!Held && Equals(SimulatedPlc.Read(runStart), true))
                    {
                        // The channel runs the sequence written last.
                        short seq = (short)SimulatedPlc.Read(sequence);
                        // The run flag is cleared before the results are written, so one run start
                        // produces exactly one weighing.
                        SimulatedPlc.Write(runStart, false);
                        // ServerHandle seq selects that channel's items; for sequence 2 this
                        // writes weight 1002, high speed 12 and low speed 22.
                        SimulatedPlc.Write(ScalePipelineTests.Tag(scalePlc, "ConduitWeighing", seq, name: "Weight"), 1000 + seq);
                        SimulatedPlc.Write(ScalePipelineTests.Tag(scalePlc, "ConduitWeighing", seq, name: "HighSpeed"), (short)(10 + seq));
                        SimulatedPlc.Write(ScalePipelineTests.Tag(scalePlc, "ConduitWeighing", seq, name: "LowSpeed"), (short)(20 + seq));
                        SimulatedPlc.Write(uploadRequest, true);
                    }
                    Thread.Sleep(10);
                }
            });
        }

        /// <summary>
        /// Stops the polling loop and closes the watch session; the polling task itself is not
        /// awaited.
        /// </summary>
        public void Dispose()
        {
            stop.Cancel();
            watch.Dispose();
        }
    }
}
