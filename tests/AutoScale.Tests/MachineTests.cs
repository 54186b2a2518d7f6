/*
 * Tests the machine classes the production screen builds (PC, rubber, process and two-mixer kinds)
 * against a simulated PLC whose tags are found through the application's OPC server list. The
 * static MachineAttribute flags are process-wide, so the constructor and Dispose reset the PLC and
 * restore those flags around every test. ScheduledMachine replaces the database work-order read
 * with a queue, so SystemStart takes only orders the test enqueued. Produce adds a PlayedPlc for
 * the scale and polls with Until until the machine stops. The tests cover construction,
 * row-to-line mapping, run states, batch counting, barcode checks, alarm language and command
 * writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using ControllerLib.Business.Component;
using ControllerLib.Business.Model;
using ControllerLib.Business.Scales;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using Xunit;

namespace AutoScale.Tests
{
    /// <summary>The machines the production screen builds, against the simulated PLCs.</summary>
    public class MachineTests : IDisposable
    {
        /// <summary>
        /// Each test starts from the simulated PLC's reset state rather than from tag values a
        /// previous test wrote.
        /// </summary>
        public MachineTests()
        {
            SimulatedPlc.Reset();
        }

        /// <summary>
        /// xUnit calls Dispose after each test. Only these two flags are restored here;
        /// UseAutomaticControl and RubberOnlyScan are reset inside the tests that set them.
        /// </summary>
        public void Dispose()
        {
            MachineAttribute.IsContinuousBatch = false;
            MachineAttribute.ExistRubberScale = false;
            SimulatedPlc.Reset();
        }

        /// <summary>
        /// A single static server list shared by Build, Tag and ScheduledMachine, so every machine
        /// and every tag lookup sees the same configuration.
        /// </summary>
        private static readonly List<Server> Servers = global::AutoScale.SystemConfig.OPCServers.opcServices;

        /// <summary>
        /// Defaults: ScaleType gives one letter per scale (PPL is three scales), and SamePipeline
        /// flags the first as shared. DecimalDigit gives one dash field per position, and its third
        /// field, 3, is the third scale's digit count. ManualScaleConfig Y-2 turns the manual scale
        /// on with comm type 2.
        /// </summary>
        private static Dictionary<string, string> Config(string scaleType = "PPL", string samePipeline = "YNN")
        {
            return new Dictionary<string, string>
            {
                { "CommType", "1" }, { "ScaleType", scaleType }, { "SamePipeline", samePipeline }, { "MiddleBucket", "NNN" },
                { "BlankingWay", "NNN" }, { "DecimalDigit", "2-2-3-2" }, { "ManualScaleConfig", "Y-2" }
            };
        }

        /// <summary>
        /// Takes the machine's constructor as a delegate so one helper builds any kind. It passes
        /// the shared servers, the configured Redis services and fresh empty alarm-text and
        /// language dictionaries.
        /// </summary>
        private static CustomMachine Build(Func<Dictionary<string, string>, List<Server>, RedisService.RedisServices, Dictionary<int, Dictionary<string, string>>, Dictionary<string, Hashtable>, CustomMachine> kind, Dictionary<string, string> config = null)
        {
            return kind(config ?? Config(), Servers, global::AutoScale.SystemConfig.OPCServers.RedisServices, new Dictionary<int, Dictionary<string, string>>(), new Dictionary<string, Hashtable>());
        }

        /// <summary>
        /// Finds a tag's NodeId by server number, group name and item name among CommType 1 servers
        /// only. Single throws on a missing or duplicated entry, so a configuration change surfaces
        /// here.
        /// </summary>
        private static string Tag(int server, string group, string name)
        {
            return Servers.Single(s => s.Num == server && s.CommType == 1).Groups.Single(g => g.Name == group).Items.Single(i => i.Name == name).NodeId;
        }

        /// <summary>
        /// Polls every 10 ms for up to 60 seconds, because the machine reads and writes the PLC
        /// asynchronously. On timeout the assertion fails with the given description.
        /// </summary>
        private static void Until(Func<bool> condition, string what)
        {
            var end = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void EachKindHasTheScalesAndMixersItShould()
        {
            // Under the default config, the shared-pipeline flag makes the first scale a
            // ScaleSamePipeline, while the others are ScaleEx. A PCMachine builds neither a mixer
            // nor rubber parts.
            using (var pc = Build((c, s, r, a, l) => new PCMachine(c, s, r, a, l)))
            {
                Assert.Equal(3, pc.HostScales.Count);
                Assert.IsType<ScaleSamePipeline>(pc.HostScales[0]);
                Assert.IsType<ScaleEx>(pc.HostScales[1]);
                Assert.Equal(3, pc.HostScales[2].ScaleProperty.DecimalDigit);
                Assert.True(pc.HostScales[0].ScaleProperty.SharedPipeline);
                Assert.Null(pc.MixerMachine);
                Assert.Null(pc.RubberScale);
            }
            // One P scale with no shared pipeline gives a single host scale. The rubber kind adds
            // the rubber scale, its scanner and the manual scale configured from
            // ManualScaleConfig.
            using (var rubber = Build((c, s, r, a, l) => new RubberMachine(c, s, r, a, l), Config("P", "N")))
            {
                Assert.Single(rubber.HostScales);
                Assert.NotNull(rubber.RubberScale);
                Assert.NotNull(rubber.RubberScaleScan);
                Assert.True(rubber.ManualScale.ManualScaleUse);
                Assert.Equal(2, rubber.ManualScale.ManualScaleCommType);
            }
            // The flag is static and read at construction, so it is set only around the process
            // machine. That machine's single mixer is numbered 10.
            MachineAttribute.UseAutomaticControl = true;
            using (var process = Build((c, s, r, a, l) => new ProcessMachine(c, s, r, a, l)))
                Assert.Equal(10, process.MixerMachine.Num);
            MachineAttribute.UseAutomaticControl = false;
            // The two-mixer kind leaves MixerMachine null and fills MixerMachine1 and
            // MixerMachine2, numbered 21 and 22. The command test uses these numbers as server
            // numbers in Tag.
            using (var twoMixers = Build((c, s, r, a, l) => new TwoHMixerMachine(c, s, r, a, l)))
            {
                Assert.Null(twoMixers.MixerMachine);
                Assert.Equal(new[] { 21, 22 }, new[] { twoMixers.MixerMachine1.Num, twoMixers.MixerMachine2.Num });
            }
        }

        /// <summary>A machine (with the rubber parts) whose schedule is handed in by the test instead of read from the database.</summary>
        private sealed class ScheduledMachine : RubberMachine
        {
            /// <summary>
            /// Orders are handed out in enqueue order, one per call to LoadNextWorkOrder.
            /// </summary>
            public readonly Queue<WorkOrderModel> Schedule = new Queue<WorkOrderModel>();

            /// <summary>
            /// Passes null for the Redis services and the language dictionary; alarm texts are
            /// optional so one test can supply its own.
            /// </summary>
            public ScheduledMachine(Dictionary<string, string> config, Dictionary<int, Dictionary<string, string>> alarmTexts = null) : base(config, Servers, null, alarmTexts, null)
            {
            }

            /// <summary>
            /// Returns null on an empty queue. The run-state test shows that SystemStart then
            /// leaves the machine idle in its current state.
            /// </summary>
            protected override WorkOrderModel LoadNextWorkOrder()
            {
                return Schedule.Count > 0 ? Schedule.Dequeue() : null;
            }

            /// <summary>
            /// Exposes the inherited Lines mapping so the test can feed it hand-built tables
            /// without a database.
            /// </summary>
            public static List<FormulaDetailModel> Map(string workOrderNo, DataTable rows, DataTable channels)
            {
                return Lines(workOrderNo, rows, channels);
            }
        }

        /// <summary>
        /// Columns.Add with only a name creates string columns. Every value, decimals included, is
        /// therefore stored as text, and DBNull stays null for the mapping to handle.
        /// </summary>
        private static DataTable Table(string columns, params object[][] rows)
        {
            var table = new DataTable();
            foreach (string column in columns.Split(',')) table.Columns.Add(column);
            foreach (object[] row in rows) table.Rows.Add(row);
            return table;
        }

        [Fact]
        public void AnOrdersRowsBecomeLinesWithSequenceBinChannelAndWorkingParametersAndAFailedReadKeepsThem()
        {
            // The columns of AWS.D_MainForm.GetWorkingParameter and of D_TanksConfig.GetMachineChannels.
            DataTable rows = Table("id,FormulaGUID,WorkOrderNo,ScaleNo,StepNo,MaterialNo,PartName,MaterialWeight,Speed1,DropDiff,Tolerance,Inch",
                new object[] { 1, "G", "WO-19", 1, 1, "M1", "Carbon", 10.5m, 40m, 0.2m, 0.5m, 1m },
                new object[] { 2, "G", "WO-19", 1, 1, "M2", DBNull.Value, 3m, 30m, 0.1m, 0.2m, 0m },
                new object[] { 3, "G", "WO-19", 1, 2, "M3", "Oil", 1m, 20m, 0m, 0.1m, 0m },
                new object[] { 4, "G", "WO-19", 2, 1, "M1", "Carbon", 2m, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value });
            // ChannelType plays the part of ScaleNo in the match. The M2 channel 3 is disabled,
            // and no channel carries M3.
            DataTable channels = Table("MachineID,ChannelType,ChannelNo,IsEnabled,AreaNo,PlcBucketNo,BucketNo,MaterialNo",
                new object[] { 1, 1, 1, true, 0, 11, "A01", "M1" },
                new object[] { 1, 1, 3, false, 1, 13, "B03", "M2" },
                new object[] { 1, 1, 4, true, 1, 14, "B04", "M2" },
                new object[] { 1, 2, 2, true, 2, 22, "C02", "M1" });
            List<FormulaDetailModel> lines = ScheduledMachine.Map("WO-19", rows, channels);

            // Traced from the tables above. Sequence counts lines within each scale and step (row
            // 2 is the second line of scale 1 step 1). Section is StepNo. A null PartName falls
            // back to MaterialNo. Channel matching needs the same scale, the same material and an
            // enabled channel, so M2 gets channel 4 (bin 14, B04), M3 gets 0, 0 and null, and
            // scale 2's M1 gets type-2 channel 2. Row 4's null working parameters become 0.
            Assert.Equal(new[] { 1, 2, 1, 1 }, lines.Select(l => l.Sequence));
            Assert.Equal(new[] { 1, 1, 2, 1 }, lines.Select(l => l.Section));
            Assert.Equal(new[] { "Carbon", "M2", "Oil", "Carbon" }, lines.Select(l => l.MaterialName));
            Assert.Equal(new[] { 1, 4, 0, 2 }, lines.Select(l => l.ChannelNo));
            Assert.Equal(new[] { 11, 14, 0, 22 }, lines.Select(l => l.BarrelNo));
            Assert.Equal(new[] { "A01", "B04", null, "C02" }, lines.Select(l => l.BucketNo));
            Assert.Equal(new[] { 0, 1, 0, 2 }, lines.Select(l => l.AreaNo));
            Assert.Equal(new[] { 40m, 0.2m, 0.5m, 1m }, new[] { lines[0].Speed1, lines[0].DropDiff, lines[0].Tolerance, lines[0].Inch });
            Assert.Equal(0m, lines[3].Tolerance);

            // The mapped lines then run as a queued order; the read that follows must leave all
            // four in place.
            using (var machine = new ScheduledMachine(Config()))
            {
                machine.Schedule.Enqueue(Order("WO-19", 1, lines.ToArray()));
                machine.SystemStart();
                // No database here: the read fails and the running order keeps its lines.
                machine.UpdateFormulaDetail("WO-19");
                Assert.Equal(4, machine.CurrentWorkOrder.FormulaDetailModels.Count);
            }
        }

        /// <summary>
        /// Fill loads the lines into the model's existing collection, so a binding to that
        /// collection sees them. Every order starts at batch 1.
        /// </summary>
        private static WorkOrderModel Order(string workOrderNo, int targetBatchNum, params FormulaDetailModel[] lines)
        {
            var order = new WorkOrderModel { WorkOrderNo = workOrderNo, CurrentBatch = 1, TargetBatchNum = targetBatchNum };
            order.FormulaDetailModels.Fill(lines);
            return order;
        }

        [Fact]
        public void EveryKindHoldsWhatTheProductionScreenBindsAndFillsTheOrderItHandedOut()
        {
            // Set before the loop so the rubber-capable kinds build their rubber parts; it is
            // cleared again before the scheduled machine runs.
            MachineAttribute.ExistRubberScale = true;
            var kinds = new Func<Dictionary<string, string>, List<Server>, RedisService.RedisServices, Dictionary<int, Dictionary<string, string>>, Dictionary<string, Hashtable>, CustomMachine>[]
            {
                (c, s, r, a, l) => new PCMachine(c, s, r, a, l), (c, s, r, a, l) => new RubberMachine(c, s, r, a, l),
                (c, s, r, a, l) => new ProcessMachine(c, s, r, a, l), (c, s, r, a, l) => new TwoHMixerMachine(c, s, r, a, l)
            };
            foreach (var kind in kinds)
                using (var machine = Build(kind))
                {
                    Assert.NotNull(machine.SystemState);
                    Assert.NotNull(machine.AlarmMsg.AlarmLists);
                    Assert.NotNull(machine.ScheduleModels);
                    Assert.NotNull(machine.BucketStockModels);
                    Assert.NotNull(machine.CurrentWorkOrder.FormulaDetailModels);
                    Assert.NotNull(machine.CurrentWorkOrder.ShowProcessModels);
                    Assert.NotNull(machine.BeltingRealTimeValue);
                    Assert.NotEmpty(machine.HostScales);
                    foreach (var mixer in new[] { machine.MixerMachine, machine.MixerMachine1, machine.MixerMachine2 }.Where(m => m != null))
                        Assert.True(mixer.MixerProperty != null && mixer.CurrentWorkOrder.ShowProcessModels != null && mixer.MixerRealTimeProcess != null && mixer.MixerValveState != null);
                    // A PCMachine has no rubber parts (the first test shows RubberScale is null),
                    // so the rubber checks are skipped for it.
                    if (machine is PCMachine) continue;
                    Assert.NotNull(machine.RubberScaleScan.MeasuringSection.FormulaDetailModels);
                    Assert.NotNull(machine.ManualScale.MeasuringSection.FormulaDetailModels);
                    Assert.NotNull(machine.RubberScale.MeasuringSection.FormulaDetailModels);
                }
            MachineAttribute.ExistRubberScale = false;

            // The order and its line collection are captured before SystemStart. The assertions
            // prove that start fills those same instances and raises change notifications, so a
            // screen bound before start shows the new order without rebinding.
            using (var machine = new ScheduledMachine(Config()))
            {
                machine.Schedule.Enqueue(Order("WO-17", 1, new FormulaDetailModel { ScaleNo = 2, Section = 1, Sequence = 1, MaterialNo = "M1", SetValue = 5m }));
                var order = machine.CurrentWorkOrder;
                var lines = order.FormulaDetailModels;
                var changed = new List<string>();
                order.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
                lines.CollectionChanged += (s, e) => changed.Add("lines");

                machine.SystemStart();
                Assert.Same(order, machine.CurrentWorkOrder);
                Assert.Equal("WO-17", order.WorkOrderNo);
                Assert.Equal("M1", Assert.Single(lines).MaterialNo);
                Assert.Contains("WorkOrderNo", changed);
                Assert.Contains("lines", changed);
            }
        }

        [Fact]
        public void TheRunStateFollowsStartPauseResumeTheAutoFlagAndRestartAndExitIsRefusedWhileRunning()
        {
            // MainWindow's exit rule (ClassPartsComplete "Exit", Window_Closing) on the state the run button hands on.
            Func<SRunEnum, bool> exitRefused = state => state == SRunEnum.Start || state == SRunEnum.Handle || state == SRunEnum.Bucket;
            // The main PLC (server 100) is set to not running and automatic before the machine
            // exists, so the first state it reads is idle automatic.
            SimulatedPlc.Write(Tag(100, "SystemState", "Running"), false);
            SimulatedPlc.Write(Tag(100, "SystemState", "Auto"), true);
            using (var machine = new ScheduledMachine(Config()))
            {
                Until(() => machine.SystemState.RunState == SRunEnum.自动启动, "idle in automatic mode");
                Assert.False(exitRefused(machine.SystemState.RunState));
                // With nothing queued, the start changes nothing.
                machine.SystemStart();
                Assert.Equal(SRunEnum.自动启动, machine.SystemState.RunState);

                machine.Schedule.Enqueue(Order("WO-18", 1, new FormulaDetailModel { ScaleNo = 2, Section = 1, Sequence = 1, MaterialNo = "M1", SetValue = 5m }));
                // With an order queued, the start moves the state into the set that refuses exit.
                // Pausing and resuming keep it in that set, and only Restart returns to idle.
                machine.SystemStart();
                Assert.Equal(SRunEnum.清料, machine.SystemState.RunState);
                Assert.True(exitRefused(machine.SystemState.RunState));
                machine.Pause(true);
                Assert.Equal(SRunEnum.清料停止, machine.SystemState.RunState);
                Assert.True(exitRefused(machine.SystemState.RunState));
                machine.Pause(false);
                Assert.Equal(SRunEnum.清料, machine.SystemState.RunState);
                machine.Restart(false);
                Assert.Equal(SRunEnum.自动启动, machine.SystemState.RunState);

                // The state follows the PLC's automatic flag without any call on the machine, so
                // the test polls for it.
                SimulatedPlc.Write(Tag(100, "SystemState", "Auto"), false);
                Until(() => machine.SystemState.RunState == SRunEnum.剂量启动, "manual dosing after the PLC's A/M flip");
                Assert.False(exitRefused(machine.SystemState.RunState));
            }
        }

        /// <summary>Runs the schedule on a machine of one plain scale, with the PLC played, until the machine stops.</summary>
        private static List<string> Produce(Action<ScheduledMachine> afterStart, params WorkOrderModel[] schedule)
        {
            // Sets automatic mode before the machine is built, so the Until below waits only for
            // the first read to arrive.
            SimulatedPlc.Write(Tag(100, "SystemState", "Auto"), true);
            // Plays the PLC side of scale 1, so batches actually weigh and complete.
            using (var plc = new PlayedPlc(ScalePipelineTests.Plc(1)))
            using (var machine = new ScheduledMachine(Config("P", "N")))
            {
                Until(() => machine.SystemState.Auto, "the main PLC's state");
                foreach (WorkOrderModel order in schedule) machine.Schedule.Enqueue(order);
                // What follows the start acts during the first batch, as an operator's click does.
                plc.Held = true;
                machine.SystemStart();
                afterStart(machine);
                plc.Held = false;
                // Polls until Running drops, which happens once the schedule is used up or the
                // order in hand stops the run.
                Until(() => !machine.SystemState.Running, "the machine to stop");
                // After the run the current order is emptied in place, leaving no work-order
                // number.
                Assert.Null(machine.CurrentWorkOrder.WorkOrderNo);
                // Returns one order/batch entry per weighing record of the only scale; two batches
                // of WO-A give WO-A/1 and WO-A/2.
                return machine.HostScales[0].WeighingRealTimeValues.Select(r => r.WorkOrderNo + "/" + r.Batch).ToList();
            }
        }

        private static FormulaDetailModel Line()
        {
            // One line on scale 1, step 1: set value 10 with tolerance 1.
            return new FormulaDetailModel { ScaleNo = 1, Section = 1, Sequence = 1, MaterialNo = "M1", SetValue = 10m, Tolerance = 1m };
        }

        /// <summary>
        /// A cut order: UpdateWorkOrderBatch(true, 0) runs while the first batch of WO-C's three is
        /// held. WO-C then ends after batch 1, and WO-D still follows with IsContinuousBatch false.
        /// </summary>
        [Fact]
        public void BatchesRunToTheOrdersTargetThenTheNextOrderFollowsOrTheMachineStopsAndACutOrderEndsAfterItsBatch()
        {
            // Continuous: WO-A's two batches run and then WO-B follows. Without the flag, the
            // machine stops after WO-A's target and WO-B never starts.
            MachineAttribute.IsContinuousBatch = true;
            Assert.Equal(new[] { "WO-A/1", "WO-A/2", "WO-B/1" }, Produce(m => { }, Order("WO-A", 2, Line()), Order("WO-B", 1, Line())));
            MachineAttribute.IsContinuousBatch = false;
            Assert.Equal(new[] { "WO-A/1", "WO-A/2" }, Produce(m => { }, Order("WO-A", 2, Line()), Order("WO-B", 1, Line())));
            // 砍单 as the production screen does it: continuous, the order's target becomes the current batch.
            Assert.Equal(new[] { "WO-C/1", "WO-D/1" }, Produce(m => m.UpdateWorkOrderBatch(true, 0), Order("WO-C", 3, Line()), Order("WO-D", 1, Line())));
        }

        [Fact]
        public void ABarcodeOfALineWeighedByHandMarksItsLineAndOneOfAnotherMaterialOrUsedIsRefused()
        {
            // Static flag, restored in the finally block because Dispose does not reset it.
            MachineAttribute.RubberOnlyScan = true;
            try
            {
                using (var machine = new ScheduledMachine(Config()))
                {
                    var checks = new Dictionary<string, BarcodeCheck>
                    {
                        { "BC-1", new BarcodeCheck { MaterialNo = "R1", Weight = 25m } },
                        { "BC-2", new BarcodeCheck { MaterialNo = "R9", Weight = 20m } },
                        { "BC-3", new BarcodeCheck { ErrorNo = 93, MaterialNo = "R1", Weight = 25m } },
                        { "BC-4", new BarcodeCheck { ErrorNo = 92, MaterialNo = "R1", Weight = 5m } }
                    };
                    // Stands in for the barcode lookup; an unknown barcode yields null.
                    machine.RubberScaleScan.CheckBarcode = barcode => checks.ContainsKey(barcode) ? checks[barcode] : null;
                    // Only the ScaleNo 0 line (R1, set 30, step 2) reaches the scanner's section;
                    // the plain scale-1 line does not.
                    machine.Schedule.Enqueue(Order("WO-21", 1, new FormulaDetailModel { ScaleNo = 0, Section = 2, MaterialNo = "R1", SetValue = 30m }, Line()));
                    machine.SystemStart();

                    var section = machine.RubberScaleScan.MeasuringSection;
                    FormulaDetailModel rubber = Assert.Single(section.FormulaDetailModels);
                    Assert.Equal("WO-21", section.WorkOrderNo);
                    // A null result means accepted. BC-1 (R1, 25) and BC-4 (R1, 5, ErrorNo 92)
                    // pass. A wrong material gives A0095, ErrorNo 93 gives A0093, and an unknown
                    // barcode gives A0091.
                    Assert.Null(machine.RubberScaleScan.TakeBarcode("BC-1"));
                    Assert.Null(machine.RubberScaleScan.TakeBarcode("BC-4"));
                    Assert.Equal("A0095", machine.RubberScaleScan.TakeBarcode("BC-2"));
                    Assert.Equal("A0093", machine.RubberScaleScan.TakeBarcode("BC-3"));
                    Assert.Equal("A0091", machine.RubberScaleScan.TakeBarcode("BC-X"));
                    // The accepted weights add up on the line: 25 + 5 = 30.
                    Assert.Equal(30m, rubber.BarcodeWeight);
                    // Only accepted barcodes are kept, in the order they were taken.
                    Assert.Equal(new[] { "BC-1", "BC-4" }, machine.RubberScaleScan.Barcodes);
                }
            }
            finally
            {
                MachineAttribute.RubberOnlyScan = false;
            }
        }

        [Fact]
        public void AStandingAlarmTakesTheTextOfTheLanguageChosenAndSaysSo()
        {
            // Alarm texts are keyed by server 100 and the ALM code that the machine derives from
            // the PLC's A001 alarm tag.
            var alarmTexts = new Dictionary<int, Dictionary<string, string>> { { 100, new Dictionary<string, string> { { "ALM001", "报警一" } } } };
            using (var machine = new ScheduledMachine(Config(), alarmTexts))
            {
                SimulatedPlc.Write(Tag(100, "Alarm", "A001"), true);
                Until(() => machine.AlarmMsg.AlarmLists.Count == 1, "the alarm to stand");
                AlarmItem alarm = machine.AlarmMsg.AlarmLists[0];
                Assert.Equal("报警一", alarm.AlarmMsg);
                var changed = new List<string>();
                alarm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

                // ControllerDisplay.IChangeLanguage puts the new texts into the same dictionary.
                alarmTexts[100]["ALM001"] = "Alarm one";
                // ChangeLanguage rereads the same dictionary and updates the standing item in
                // place, raising exactly one PropertyChanged, for AlarmMsg.
                machine.ChangeLanguage();
                Assert.Equal("Alarm one", alarm.AlarmMsg);
                Assert.Equal(new[] { "AlarmMsg" }, changed);
            }
        }

        [Fact]
        public void CommandsAreWrittenToThePlcUntilTheMachineIsDisposed()
        {
            // Every command tag starts false and every state tag reads automatic, so a true value
            // later can only come from the calls below.
            foreach (string name in new[] { "Pause", "Restart", "AM" }) SimulatedPlc.Write(Tag(100, "SystemCommand", name), false);
            foreach (int mixer in new[] { 21, 22 })
                foreach (string name in new[] { "Start", "Reset" }) SimulatedPlc.Write(Tag(mixer, "MixerCommand", name), false);
            SimulatedPlc.Write(Tag(100, "SystemState", "Auto"), true);
            foreach (int mixer in new[] { 21, 22 }) SimulatedPlc.Write(Tag(mixer, "MixerState", "Auto"), true);
            // Built without using, because the test calls the machine again after Dispose.
            var machine = Build((c, s, r, a, l) => new TwoHMixerMachine(c, s, r, a, l));
            Until(() => machine.SystemState.Auto && machine.MixerMachine1.MixerProperty.Auto && machine.MixerMachine2.MixerProperty.Auto, "the PLCs' states");

            machine.Pause(true);
            machine.Restart(false);
            machine.AM();
            machine.MixerStart(1);
            machine.MixerReset(2);
            // Commands reach the PLC asynchronously, so the test polls for all four before
            // checking the untouched tags.
            Until(() => Equals(SimulatedPlc.Read(Tag(100, "SystemCommand", "Pause")), true) && Equals(SimulatedPlc.Read(Tag(100, "SystemCommand", "Restart")), true)
                && Equals(SimulatedPlc.Read(Tag(21, "MixerCommand", "Start")), true) && Equals(SimulatedPlc.Read(Tag(22, "MixerCommand", "Reset")), true), "the commands");
            // After the polling, AM's tag still reads false, and mixer 21's Reset stays false
            // because the reset went only to mixer 22.
            Assert.Equal(false, SimulatedPlc.Read(Tag(100, "SystemCommand", "AM")));
            Assert.Equal(false, SimulatedPlc.Read(Tag(21, "MixerCommand", "Reset")));

            IOpcuaConfig shownConfig = null;
            ScaleChannel shownChannel = null;
            machine.ManualWinShow += (config, channel) => { shownConfig = config; shownChannel = channel; };
            // The event hands on the machine's own OpcuaConfig and a non-null channel.
            machine.OnManualShow();
            Assert.Same(machine.OpcuaConfig, shownConfig);
            Assert.NotNull(shownChannel);

            machine.Dispose();
            machine.Pause(false);
            SimulatedPlc.Write(Tag(100, "SystemState", "Auto"), false);
            // Absence of a write cannot be polled for, so a fixed wait gives any late write time
            // to land. After Dispose, the Pause tag keeps true and Auto keeps its last read value.
            Thread.Sleep(300);
            Assert.Equal(true, SimulatedPlc.Read(Tag(100, "SystemCommand", "Pause")));
            Assert.True(machine.SystemState.Auto);
        }
    }
}
