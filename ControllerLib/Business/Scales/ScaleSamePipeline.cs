/*
 * Drives one scale through a repeating cycle of OPC UA writes and reads. After the formula is
 * written, it picks the waiting formula line that has been asked least often and writes that
 * line's barrel number to the area server. It then runs the enable handshake and reads the hold
 * flag, and either writes the line's sequence number to start metering or writes 20 and asks again
 * after the next-ask countdown. Each write or read runs on a new Task, guarded by an idle flag and
 * a countdown; its completion or timeout handler resets the flag, stops the countdown and retries
 * on failure with the value carried in the request handle or countdown arguments. Sequence writes
 * and conduit weighing reads use the base class's session, while barrel number, hold flag and
 * handshake items use a second area session, built only once it reports connected. When no line is
 * left waiting, the section's records are saved and 0 is written, and that write's completion
 * hands over to the base upload handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Opc.Ua.Reference.Client.Device;
using Opc.Ua.Reference.Client.Event;
using Opc.Ua.Reference.Client.Handshake;
using Opc.Ua.Reference.Client;

using ControllerLib.Business.Model;
using ControllerLib.Business.Enum;
using ControllerLib.Business.Component;
using ControllerModel;

namespace ControllerLib.Business.Scales
{
    /// <summary>
    /// 共用管道的字尾詾
    /// </summary>
    public class ScaleSamePipeline : ScaleEx, IDisposable
    {
        /// <summary>
        /// Second session, connected to the area server. The barrel number group, hold flag group,
        /// enable handshake and handshake subscription are all created on it in
        /// OpcuaAreaSession_ConnectComplete, so they stay null until that event has fired.
        /// </summary>
        private IOpcuaSession OpcuaAreaSession { get; set; }
        /// <summary>
        /// Subscription on the area server's "Ask" group for this scale type. Its data changes go
        /// to DataChangeHandshakeAreaSubscription, which copies them into the enable handshake's
        /// values.
        /// </summary>
        private IOpcuaSubscription OpcuaHandshakeAreaSubscription { get; set; }

        /// <summary>
        /// Group for the sequence number write. InitLoadSequence builds it on the base session from
        /// the base server's "SequenceFlag" group.
        /// </summary>
        private IOpcuaGroup OpcuaGroupSequence { get; set; }
        /// <summary>
        /// True while no sequence write is pending. SequenceWrite clears it under sequenceLock; the
        /// write completion, the write timeout and Dispose set it back to true.
        /// </summary>
        private bool isSequenceFlag = true;
        /// <summary>
        /// Guards only the check-and-clear of isSequenceFlag in SequenceWrite. The handlers that
        /// set the flag back to true do so without taking this lock.
        /// </summary>
        private readonly object sequenceLock = new object();
        /// <summary>
        /// Timeout for one sequence write. It is started with the value being written, and that
        /// value comes back as the handler's first argument, so the same number can be written
        /// again.
        /// </summary>
        private Dountdown DountdownSequence;



        /// <summary>
        /// Group for the barrel number write on the area session, taken from the "BucketNo" group
        /// whose Num equals the numeric scale type.
        /// </summary>
        private IOpcuaGroup OpcuaGroupBucketNo { get; set; }
        /// <summary>
        /// True while no barrel number write is pending. The write completion, the write timeout
        /// and Dispose set it back to true.
        /// </summary>
        private bool isBucketNoFlag = true;
        /// <summary>
        /// Timeout for one barrel number write. Like the sequence countdown, it carries the written
        /// value back to its handler for the rewrite.
        /// </summary>
        private Dountdown DountdownBucketNo;

        /// <summary>
        /// Enable handshake on the area "Ask" group. Its DeviceActionComplete leads to the hold
        /// flag read, and the subscription callback fills its handshakeValue fields.
        /// </summary>
        private IPCRequestHandshake PCRequestHandshakeBucketEnable;


        /// <summary>
        /// Group read to learn whether the asked barrel may be used. It is built from the area
        /// "HoldFlag" group for this scale type.
        /// </summary>
        private IOpcuaGroup OpcuaGroupHoldFlag { get; set; }
        /// <summary>
        /// True while no hold flag read is pending. Read completion, read timeout and Dispose set
        /// it back to true.
        /// </summary>
        protected bool isHoldFlagRead = true;
        /// <summary>
        /// Timeout for one hold flag read. It is started without arguments, since a retry simply
        /// reads the same group again.
        /// </summary>
        protected Dountdown DountdownHoldFlag;

        /// <summary>
        /// Delay between a refused barrel, after 20 has been written, and the next ask. Its handler
        /// calls BucketAskJudge again.
        /// </summary>
        protected Dountdown DountdownNextAsk;




        /// <summary>
        /// Connection settings for the area session, kept apart from the OPCConfig handed to the
        /// base class.
        /// </summary>
        private IOpcuaConfig OPCAreaConfig { get; set; }
        /// <summary>
        /// Area server description. Its CommType chooses between the ZJ types and the OPC UA types,
        /// and its Groups list supplies the Ask, BucketNo and HoldFlag groups.
        /// </summary>
        private Server OpcAreaServer { get; set; }

        /// <summary>
        /// 修改件过
        /// </summary>
        /// <param name="OPCConfig"></param>
        public ScaleSamePipeline(WorkOrderModel CurrentWorkOrder,Dictionary<string, string> systemConfig, ScaleAttribute ScaleProperty,
             IOpcuaConfig OPCConfig, Server OpcServer,
              IOpcuaConfig OPCAreaConfig, Server OpcAreaServer)
            : base(CurrentWorkOrder, systemConfig, ScaleProperty,
                   OPCConfig, OpcServer)
        {

            // Any exception here is only logged. The object is still returned, possibly with
            // OpcuaAreaSession null and none of the area groups built.
            try
            {
                this.OPCAreaConfig = OPCAreaConfig;
                this.OpcAreaServer = OpcAreaServer;

                // Created before the area session, so it already exists when a write of 20
                // completes. The log line written when it is started speaks of asking again after
                // 10 s.
                DountdownNextAsk = new Dountdown(10);
                DountdownNextAsk.TimeElapsedComplete += new ReceiveEvent.DountdownEventArgs(DountdownNextAsk_TimeElapsedComplete);



                // WcfClient servers get ZJSession; any other CommType gets OpcuaSession, which
                // also receives the scale type name.
                if (OpcAreaServer.CommType == CommTypeEnum.WcfClient)
                {
                    OpcuaAreaSession = new ZJSession(OPCAreaConfig, OpcAreaServer);
                    OpcuaAreaSession.ConnectComplete += new ReceiveEvent.SessionEventArgs(OpcuaAreaSession_ConnectComplete);
                    // ConnectComplete is subscribed before Create, so a connection that completes
                    // during Create still runs the area setup.
                    OpcuaAreaSession.Create();
                }
                else
                {
                    OpcuaAreaSession = new OpcuaSession(OPCAreaConfig, OpcAreaServer, this.ScaleProperty.ScaleType.ToString());
                    OpcuaAreaSession.ConnectComplete += new ReceiveEvent.SessionEventArgs(OpcuaAreaSession_ConnectComplete);
                    OpcuaAreaSession.Create();

                }


            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);

            }
        }


        /// <summary>
        /// Status is not checked, so the area groups and handshake are built whether or not the
        /// connection reports success.
        /// </summary>
        private void OpcuaAreaSession_ConnectComplete(bool Status)
        {
            // All four steps share one try. An exception in an earlier step skips the later ones;
            // for example, a failed InitLoadBucketNo leaves the enable handshake, hold flag group
            // and subscription unbuilt.
            try
            {

                //下料桶码
                InitLoadBucketNo();
                //料桶是否可用
                InitLoadBucketEnable();

                //读取占用旗标
                InitLoadHoldFlag();
                // The subscription comes last because its callback writes into
                // PCRequestHandshakeBucketEnable.handshakeValue. Before InitLoadBucketEnable that
                // field is null, and a change notification would throw inside the callback.
                InitHandshakeSubscription();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }

        private void InitHandshakeSubscription()
        {
            try
            {
                // The check is on the base server reference; the Ask group itself is then looked
                // up on the area server by name and by Num equal to the numeric scale type.
                if (OpcServer != null)
                {

                    Group AskSubscriptionItems = OpcAreaServer.Groups.Where(n => n.Name == "Ask" && n.Num == (int)ScaleProperty.ScaleType).FirstOrDefault();
                    // With no matching group, or a group without items, no subscription is made
                    // and the handshake values are not fed from the server.
                    if ((AskSubscriptionItems != null) && (AskSubscriptionItems.Items != null))
                    {

                        // Same CommType choice as for the session: ZJSubscription for WcfClient,
                        // OpcuaSubscription otherwise. The subscription is named with the scale
                        // type plus "HandshakeArea".
                        if (OpcAreaServer.CommType == CommTypeEnum.WcfClient)
                        {
                            OpcuaHandshakeAreaSubscription = new ZJSubscription(OpcuaAreaSession, AskSubscriptionItems.Items, ScaleProperty.ScaleType.ToString() + "HandshakeArea",
                                         new ReceiveEvent.DataChangeEventHandler(DataChangeHandshakeAreaSubscription));
                        }
                        else
                        {
                            OpcuaHandshakeAreaSubscription = new OpcuaSubscription(OpcuaAreaSession, AskSubscriptionItems.Items, ScaleProperty.ScaleType.ToString() + "HandshakeArea",
                                                      new ReceiveEvent.DataChangeEventHandler(DataChangeHandshakeAreaSubscription));

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }

        /// <summary>
        /// 监听 订阅通知
        /// </summary>
        /// <param name="values"></param>
        /// <param name="requestHandle"></param>
        private void DataChangeHandshakeAreaSubscription(Item[] values, Object requestHandle)
        {
            try
            {
                // Items whose ResultID is false are skipped, and handles other than 1 to 4 fall
                // through the switch untouched.
                foreach (Item item in values)
                {
                    if (item.ResultID)
                    {
                        // ClientHandle picks the handshake field: 1 sets Start, 2 sets Request, 3
                        // sets Receive and 4 sets Complete. The (bool) cast throws if a value is
                        // not a boxed bool, and the catch then drops the rest of the batch.
                        switch (item.ClientHandle)
                        {
                            case 1://开始询问标志   PLC在料头进开关接触时写入
                                PCRequestHandshakeBucketEnable.handshakeValue.Start = (bool)item.Value;
                                break;
                            case 2://开始询问回复标志    
                                PCRequestHandshakeBucketEnable.handshakeValue.Request = (bool)item.Value;
                                break;

                            case 3://可用标志
                                PCRequestHandshakeBucketEnable.handshakeValue.Receive = (bool)item.Value;
                                break;

                            case 4://询问完成   
                                PCRequestHandshakeBucketEnable.handshakeValue.Complete = (bool)item.Value;
                                break;

                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }


        /// <summary>
        /// 初始化读订阅数据
        /// </summary>
        protected override void InitLoadSequence()
        {
            try
            {
                // The group comes from the base server by name only, with no Num filter, and is
                // created on the base session, not the area session.
                OpcuaGroupSequence = OpcuaSession.CreateGroup(
                           OpcServer.Groups.Where(n => n.Name == "SequenceFlag").
                           FirstOrDefault());

                // The completion handler decides the next step from the number that was written:
                // 0, 20, up to 12, or anything else.
                OpcuaGroupSequence.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(OpcuaGroupSequence_AsyncWriteComplete);

                // Built here, in the InitLoadSequence override, so it exists before any
                // SequenceWrite call starts it.
                DountdownSequence = new Dountdown(5);
                DountdownSequence.TimeElapsedComplete += new ReceiveEvent.DountdownEventArgs(DountdownSequence_TimeElapsedComplete);


            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }


        /// <summary>
        /// 写入计量序号
        /// </summary>
        public void SequenceWrite(short value)
        {
            try
            {

                // Only one sequence write may be in flight. A call made while isSequenceFlag is
                // false is dropped, not queued, so the caller's value is lost. The flag is checked
                // and cleared under one lock, so two calls at once cannot both pass.
                lock (sequenceLock)
                {
                    if (!isSequenceFlag)
                    {
                        Common.Log.GetIns().WriteReadmeLog(new ArrayList() { "写入料桶过程中........" }, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                        return;
                    }
                    isSequenceFlag = false;
                }

                // The write runs on a new Task, so SequenceWrite returns at once. Its outcome
                // arrives later through OpcuaGroupSequence_AsyncWriteComplete or
                // DountdownSequence_TimeElapsedComplete.
                Task ConnTask = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("PC 开始写入序号值{0}", value));
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                        // The flag is cleared (above) and the countdown started before
                        // AsyncWrite. This way a completion or a timeout always has a state to
                        // reset. The value passed to Start comes back as the timeout argument for
                        // the rewrite.
                        DountdownSequence.Start(value);

                        // Each item gets the value in the type its Byte field selects. For value
                        // 7, an item with Byte 1 gets (short)7 and any other item gets 7 as an
                        // int.
                        short sv = value;
                        int iv = value;
                        OpcuaGroupSequence.Items.ForEach(v => v.Value = v.Byte == 1 ? sv : iv);

                        // The value doubles as the request handle. The completion handler parses
                        // it back with short.TryParse to learn which number was written.
                        OpcuaGroupSequence.AsyncWrite(OpcuaGroupSequence.Items.ToArray(), value);

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("PC 写入序号值{0}结束", value));
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                    }
                    catch (Exception ex)
                    {
                        // If the exception comes after DountdownSequence.Start, the countdown's
                        // handler later resets the flag and writes the value again.
                        Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
                    }
                }
                );
                ConnTask.Start();


            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }


        private void OpcuaGroupSequence_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {

            try
            {

                // The flag is reset and the countdown stopped first, so the rewrite below, or the
                // next SequenceWrite started from a branch, passes the busy check.
                isSequenceFlag = true;
                DountdownSequence.Stop();

                short segNo;
                // The handle is the boxed short given to AsyncWrite. If it does not parse, only
                // the log line in the else branch runs.
                if (short.TryParse(requestHandle.ToString(), out segNo))
                {

                    // Success means every item's ResultID is true. A single failed item sends the
                    // whole write to the retry branch.
                    if (ItemValues.Where(b => !b.ResultID).Count() == 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 写入序号完成");
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());


                        // OnReceiveUpLoadData writes 0 once no line is waiting. The base handler
                        // is called here, not this class's override, because the override would
                        // find the wait list still empty and write 0 again.
                        if (segNo == 0)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("序号为0 所有料计量结束");
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                            base.OnReceiveUpLoadData();

                        }
                        else if (segNo == 20)//0x14
                        {
                            // 20 is written by BucketStateJudge when the hold flag says the barrel
                            // cannot be used. Once that write lands, DountdownNextAsk schedules a
                            // fresh BucketAskJudge.
                            arrLog = new ArrayList();
                            arrLog.Add("序号为20 等待其他线计量");
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                            //PC 询问料桶不可用时
                            //10s  后进行下一次询问 
                            arrLog = new ArrayList();
                            arrLog.Add("不可用,10s 再次询问");
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                            // Started without arguments; its handler ignores them and just asks
                            // again.
                            DountdownNextAsk.Start();
                        }
                        else if (segNo <= 12)
                        {
                            // Every number up to 12 other than 0 arrives here, negatives included;
                            // sequence 3, for example, starts ChannelRun for that line. Numbers 13
                            // to 19, and numbers above 20, fall through to the illegal-number log.
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("启动管道计量交握,计量序号{0}", segNo));
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                            // Only this branch starts a channel run.
                            ChannelRun();

                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("非法序号");
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                        }

                    }
                    else
                    {
                        // Each item's NodeId and StatusCode go to the terminal log, then the same
                        // number is written again. The flag was already reset above, so the retry
                        // is accepted, and retries continue for as long as writes fail.
                        arrLog = new ArrayList();
                        arrLog.Add("PC 写入序号失败");
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                        arrLog = new ArrayList();
                        foreach (Item item in ItemValues)
                        {
                            arrLog.Add(string.Format("{0},{1}", item.NodeId, item.StatusCode));
                        }
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Terminal, ScaleProperty.ScaleType.ToString());

                        //重复写入
                        arrLog = new ArrayList();
                        arrLog.Add("重新写入序号");
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                        SequenceWrite(segNo);

                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("序号参数异常，程序逻辑有问题");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                }



            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }

        }


        /// <summary>
        /// Runs when the countdown ends before any completion. The flag is reset so the rewrite is
        /// not refused as a write still in progress.
        /// </summary>
        private void DountdownSequence_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {

                arrLog = new ArrayList();
                arrLog.Add("PC 写入序号超时");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                isSequenceFlag = true;
                DountdownSequence.Stop();

                short segNo;
                // ActionEventArgs[0] is the value handed to DountdownSequence.Start in
                // SequenceWrite. A timed-out write of 5, for example, writes 5 again.
                if (ActionEventArgs != null && ActionEventArgs.Count() > 0 && short.TryParse(ActionEventArgs[0].ToString(), out segNo))
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC 重新写入序号");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                    SequenceWrite(segNo);

                }
                else
                {

                    arrLog = new ArrayList();
                    arrLog.Add("PC 序号参数异常，程序逻辑有问题");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                }


            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }





        /// <summary>
        /// 配方下发完成
        /// </summary>
        protected override void ONFormulaWriteComplete()
        {
            // The ask, enable, hold flag and sequence cycle starts here by choosing the first line
            // to ask.
            try
            {

                arrLog = new ArrayList();
                arrLog.Add("配方写入完成，开始询问");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                BucketAskJudge();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }

        private void BucketAskJudge()
        {
            try
            {

                // Without a section or its formula lines, only an error is logged and nothing is
                // written, so the cycle stops here.
                if (MeasuringSection != null && MeasuringSection.FormulaDetailModels != null)
                {

                    // The scale's shown tank, material and set value are cleared first, so they
                    // stay empty when no line is waiting.
                    this.ScaleProperty.TankNo = "";
                    this.ScaleProperty.MaterialNo = "";
                    this.ScaleProperty.MaterialName = "";
                    this.ScaleProperty.SetValue = 0;
                    this.ScaleProperty.BucketAsking = false;

                    // At most one line carries Asking at a time. BucketStateJudge later finds the
                    // asked line by this flag.
                    MeasuringSection.FormulaDetailModels.ForEach(ask => ask.Asking = false);
                    // Picks the waiting line asked least often, and OrderBy keeps list order among
                    // ties. With A and B both at AskTime 0, A is asked and moves to 1; if A is
                    // refused, the next ask takes B. Refused barrels are therefore taken in turn.
                    FormulaDetailModel Model = MeasuringSection.FormulaDetailModels.Where(s => s.MeteringEnum == MeteringEnum.WaitMetering).OrderBy(ask => ask.AskTime).FirstOrDefault();
                    if (Model != null)
                    {

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("开始询问桶号{0}", Model.BarrelNo));
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                        // Counting the ask here is what puts this line behind the others at the
                        // next ask.
                        Model.AskTime++;
                        Model.Asking = true;

                        this.ScaleProperty.TankNo = Model.BucketNo;
                        this.ScaleProperty.MaterialNo = Model.MaterialNo;
                        this.ScaleProperty.MaterialName = Model.MaterialName;
                        this.ScaleProperty.SetValue = (double)Model.SetValue;
                        this.ScaleProperty.BucketAsking = true;


                        // Writing the barrel number is the first step of the ask. Its successful
                        // completion runs BucketEnable.
                        BucketNoWrite((short)Model.BarrelNo);

                    }
                    else
                    {
                        // Reached when no line is waiting, or when a section is present with no
                        // line in WaitMetering. No write is made.
                        arrLog = new ArrayList();
                        arrLog.Add("程序逻辑异常");
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("程序逻辑异常");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                }
            }

            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }

        }


        /// <summary>
        /// Receives the hold flag result: true only when the item read as 1.
        /// </summary>
        private void BucketStateJudge(bool IsEnable)
        {
            try
            {
                if (IsEnable)
                {

                    arrLog = new ArrayList();
                    arrLog.Add("可用");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());


                    //写入序号
                    if (MeasuringSection != null && MeasuringSection.FormulaDetailModels != null)
                    {

                        // Cleared on the scale whether or not an asked line is then found.
                        this.ScaleProperty.BucketAsking = false;

                        // The line that BucketAskJudge marked with Asking is the one that gets
                        // metered.
                        FormulaDetailModel Model = MeasuringSection.FormulaDetailModels.Where(s => s.MeteringEnum == MeteringEnum.WaitMetering && s.Asking).FirstOrDefault();
                        if (Model != null)
                        {
                            // Marking the line Metering before the write takes it out of the
                            // waiting set. GetDataUpload later finds it by this state.
                            Model.MeteringEnum = MeteringEnum.Metering;
                            SequenceWrite((short)Model.Sequence);

                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("程序逻辑异常");
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                        }
                        // Runs whether or not a line was found, so no line keeps Asking into the
                        // next round.
                        MeasuringSection.FormulaDetailModels.ForEach(ask => ask.Asking = false);

                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("程序逻辑异常");
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                    }

                }
                else
                {
                    // The refused line stays WaitMetering with its AskTime raised. Writing 20
                    // leads, once that write completes, to a delayed new ask.
                    arrLog = new ArrayList();
                    arrLog.Add("当前不可用");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                    //PC 询问料桶不可用时，写入状态 0x14 (20)
                    SequenceWrite(20);
                }


            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }


        /// <summary>
        /// Fired by DountdownNextAsk after a write of 20. The AskTime ordering in BucketAskJudge
        /// may now pick a different line.
        /// </summary>
        private void DountdownNextAsk_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {

                //重新询问
                arrLog = new ArrayList();
                arrLog.Add("时间到，开始询问");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                BucketAskJudge();

            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }



        /// <summary>
        /// 初始化读订阅数据
        /// </summary>
        private void InitLoadBucketNo()
        {
            // This group must exist before the first BucketNoWrite, and it is only built after the
            // area session connects.
            try
            {

                //下料桶码
                OpcuaGroupBucketNo = OpcuaAreaSession.CreateGroup(
                           OpcAreaServer.Groups.Where(n => n.Name == "BucketNo" &&
                                                           n.Num == (int)ScaleProperty.ScaleType).
                           FirstOrDefault());
                // The completion handler resets the busy flag and, on success, starts the enable
                // handshake.
                OpcuaGroupBucketNo.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(OpcuaGroupBucketNo_AsyncWriteComplete);


                // Built alongside the group, so the first BucketNoWrite can start it.
                DountdownBucketNo = new Dountdown(5);
                DountdownBucketNo.TimeElapsedComplete += new ReceiveEvent.DountdownEventArgs(DountdownBucketNo_TimeElapsedComplete);




            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }

        /// <summary>
        /// 写入料桶号
        /// </summary>
        public void BucketNoWrite(short value)
        {
            try
            {

                // A call made while a barrel write is pending is dropped and only logged; the
                // caller's value is not kept.
                if (!isBucketNoFlag)
                {
                    Common.Log.GetIns().WriteReadmeLog(new ArrayList() { "写入料桶过程中........" }, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                    return;
                }

                Task ConnTask = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("PC 开始写入料桶值{0}", value));
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                        // The flag is cleared and the countdown started with the value before
                        // AsyncWrite, so a timeout can write the same barrel number again.
                        isBucketNoFlag = false;
                        DountdownBucketNo.Start(value);

                        short sv = value;
                        int iv = value;
                        // Same type rule as the sequence write: items with Byte 1 get the short,
                        // all other items get the int.
                        OpcuaGroupBucketNo.Items.ForEach(v => v.Value = v.Byte == 1 ? sv : iv);

                        // The value is the request handle, and the completion handler parses it
                        // back when a rewrite is needed.
                        OpcuaGroupBucketNo.AsyncWrite(OpcuaGroupBucketNo.Items.ToArray(), value);

                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("PC 写入料桶值{0}结束", value));
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                    }
                    catch (Exception ex)
                    {
                        Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
                    }
                }
                );
                ConnTask.Start();


            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }


        private void OpcuaGroupBucketNo_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {

            try
            {

                // Reset and stop come first, so the rewrite below passes the busy check.
                isBucketNoFlag = true;
                DountdownBucketNo.Stop();


                // Only when every item succeeded does the enable handshake start.
                if (ItemValues.Where(b => !b.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC 写入料桶完成");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());


                    //料桶可用
                    BucketEnable();

                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC 写入料桶失败");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                    arrLog = new ArrayList();
                    foreach (Item item in ItemValues)
                    {
                        arrLog.Add(string.Format("{0},{1}", item.NodeId, item.StatusCode));
                    }
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Terminal, ScaleProperty.ScaleType.ToString());

                    //重复写入
                    short BucketNo;
                    // The handle is the short that was passed to AsyncWrite, so the same barrel
                    // number is written again, and this repeats for as long as the write fails.
                    if (short.TryParse(requestHandle.ToString(), out BucketNo))
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("重新写入料桶");
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                        BucketNoWrite(BucketNo);
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("料桶参数异常，程序逻辑有问题");
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                    }
                }



            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }

        }

        private void DountdownBucketNo_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {

                arrLog = new ArrayList();
                arrLog.Add("PC 写入料桶超时");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                // The flag is reset so the rewrite is accepted. ActionEventArgs[0] holds the value
                // that was given to DountdownBucketNo.Start.
                isBucketNoFlag = true;
                DountdownBucketNo.Stop();

                short BucketNo;
                if (ActionEventArgs != null && ActionEventArgs.Count() > 0 && short.TryParse(ActionEventArgs[0].ToString(), out BucketNo))
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC 重新写入料桶");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                    BucketNoWrite(BucketNo);

                }
                else
                {

                    arrLog = new ArrayList();
                    arrLog.Add("PC 料桶参数异常，程序逻辑有问题");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                }


            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }


        private void InitLoadBucketEnable()
        {
            try
            {

                // ZJPCRequestHandshake for WcfClient, PCRequestHandshake otherwise. Both use the
                // same Ask group that the subscription watches.
                if (OpcAreaServer.CommType == CommTypeEnum.WcfClient)
                {
                    PCRequestHandshakeBucketEnable = new ZJPCRequestHandshake(OpcuaAreaSession,
                        OpcAreaServer.Groups.Where(n => n.Name == "Ask" && n.Num == (int)ScaleProperty.ScaleType).FirstOrDefault()
                   );
                }
                else
                {
                    PCRequestHandshakeBucketEnable = new PCRequestHandshake(OpcuaAreaSession,
                                     OpcAreaServer.Groups.Where(n => n.Name == "Ask" && n.Num == (int)ScaleProperty.ScaleType).FirstOrDefault()
                                );
                }


                // The handshake's completion continues the cycle with the hold flag read.
                PCRequestHandshakeBucketEnable.DeviceActionComplete += new ReceiveEvent.DeviceActionEventArgs(PCRequestHandshakeBucketEnable_DeviceActionComplete);

            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }


        /// <summary>
        /// Starts the enable handshake with argument 0. If the handshake was never created, for
        /// example before the area session connects, only the log line is written.
        /// </summary>
        public void BucketEnable()
        {
            try
            {

                arrLog = new ArrayList();
                arrLog.Add("PC 料桶是否使用判断交握 Start");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                if (PCRequestHandshakeBucketEnable != null)
                {
                    PCRequestHandshakeBucketEnable.DeviceAction(0);
                }

            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }

        /// <summary>
        /// Both arguments are ignored; each completed handshake leads to a hold flag read.
        /// </summary>
        private void PCRequestHandshakeBucketEnable_DeviceActionComplete(object ActionEventArgs, object requestHandle)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 料桶是否使用判断交握 Complete");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                GetHoldFlag();


            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }

        }



        private void InitLoadHoldFlag()
        {
            try
            {

                // HoldFlag group for this scale type on the area session. Its read result decides
                // whether the asked barrel is used.
                OpcuaGroupHoldFlag = OpcuaAreaSession.CreateGroup(
                          OpcAreaServer.Groups.Where(n => n.Name == "HoldFlag" && n.Num == (int)ScaleProperty.ScaleType).
                          FirstOrDefault());

                OpcuaGroupHoldFlag.AsyncReadComplete += new ReceiveEvent.AsyncReadCompleteEventHandler(OpcuaGroupHoldFlag_AsyncReadComplete);


                DountdownHoldFlag = new Dountdown(5);
                DountdownHoldFlag.TimeElapsedComplete += new ReceiveEvent.DountdownEventArgs(DountdownHoldFlag_TimeElapsedComplete);



            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }

        /// <summary>
        /// Reads the hold flag on a new Task. The result arrives through
        /// OpcuaGroupHoldFlag_AsyncReadComplete, or through the timeout handler when the countdown
        /// ends first.
        /// </summary>
        private void GetHoldFlag()
        {
            try
            {

                // A read already pending makes this call a no-op apart from the log line.
                if (!isHoldFlagRead)
                {
                    Common.Log.GetIns().WriteReadmeLog(new ArrayList() { "读取占用旗标过程中........" }, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                    return;
                }

                Task ConnTask = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("开始读取占用旗标");
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                        // The flag is cleared and the countdown started before the read, so a
                        // timeout can reset the flag and read again.
                        isHoldFlagRead = false;
                        DountdownHoldFlag.Start();

                        // The request handle 0 is not used by the completion handler.
                        OpcuaGroupHoldFlag.AsyncRead(OpcuaGroupHoldFlag.Items.ToArray(), 0);

                        arrLog = new ArrayList();
                        arrLog.Add("读取占用旗标结束");
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                    }
                    catch (Exception ex)
                    {
                        Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
                    }
                }
                );
                ConnTask.Start();


            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }



        private void OpcuaGroupHoldFlag_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {

                // Reset first, so the reread in the failure branch passes the busy check in
                // GetHoldFlag.
                isHoldFlagRead = true;

                DountdownHoldFlag.Stop();


                //读取完成
                if ((ItemValues != null) && (ItemValues.Where(b => !b.ResultID).Count() == 0))
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取占用旗标成功");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                    // Only the first item counts, and it must hold a boxed int. 1 means usable;
                    // any other number, such as 0 or 2, counts as not usable and leads to writing
                    // 20.
                    int IsEnable = (int)ItemValues[0].Value;
                    BucketStateJudge(IsEnable == 1);

                }
                else
                {

                    arrLog = new ArrayList();
                    arrLog.Add("获取占用旗标失败，重新获取");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                    GetHoldFlag();
                }


            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }

        }



        private void DountdownHoldFlag_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {

                // Reset so the reread is not refused as a read still in progress.
                isHoldFlagRead = true;

                arrLog = new ArrayList();
                arrLog.Add("PC 读取占用旗标失败,重写占用旗标纪录,读取超时");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                GetHoldFlag();

            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }


        }



        /// <summary>
        /// Reads the weighing for the first line in Metering state. With no such line, nothing is
        /// read and the cycle waits.
        /// </summary>
        protected override void GetDataUpload()
        {
            try
            {

                if (MeasuringSection != null && MeasuringSection.FormulaDetailModels != null)
                {
                    FormulaDetailModel Model = MeasuringSection.FormulaDetailModels.Where(s => s.MeteringEnum == MeteringEnum.Metering).FirstOrDefault();
                    if (Model != null)
                    {
                        // The line's Sequence serves as the conduit number; it selects the items
                        // to read and also becomes the request handle.
                        GetConduitWeighing(Model.Sequence);

                    }

                }




            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }


        /// <summary>
        /// 上传称量纪录
        /// </summary>
        /// <param name="ConduitNo"></param>
        protected override void GetConduitWeighing(long ConduitNo)
        {
            try
            {

                // A read already pending makes this call a no-op apart from the log. The
                // isWeighingRead flag and DountdownWeighing belong to the base class.
                if (!isWeighingRead)
                {
                    Common.Log.GetIns().WriteReadmeLog(new ArrayList() { "读取共管称量数据过程中........" }, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                    return;
                }


                Task ConnTask = new Task(() =>
                {
                    try
                    {

                        arrLog = new ArrayList();
                        arrLog.Add("开始读取共管称量数据,管道顺序:" + ConduitNo.ToString());
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());


                        isWeighingRead = false;
                        DountdownWeighing.Start();

                        // Only items whose ServerHandle equals the conduit number are read, so a
                        // single read returns the values of a single conduit.
                        List<Item> ConduitItems = OpcuaGroupConduitWeighing.Items.Where(c => c.ServerHandle == ConduitNo).ToList();
                        // The completion handler converts this handle to an int and looks for
                        // lines whose Sequence matches it.
                        OpcuaGroupConduitWeighing.AsyncRead(ConduitItems.ToArray(), ConduitNo);


                        arrLog = new ArrayList();
                        arrLog.Add("读取共管称量数据结束");
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                    }
                    catch (Exception ex)
                    {
                        Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
                    }
                }
                );
                ConnTask.Start();




            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }


        }


        protected override void OpcuaGroupConduitWeighing_AsyncReadComplete(Item[] ItemValues, Object requestHandle)
        {

            try
            {

                // Reset first, so the retry through GetDataUpload passes the busy check.
                isWeighingRead = true;
                DountdownWeighing.Stop();
                // Convert.ToInt32 turns the boxed long handed to AsyncRead back into the conduit
                // number.
                int handle = Convert.ToInt32(requestHandle);

                if ((ItemValues != null) && (ItemValues.Where(b => !b.ResultID).Count() == 0))
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取共管重量成功");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());


                    if (MeasuringSection != null && MeasuringSection.FormulaDetailModels != null)
                    {
                        // Every line whose Sequence equals the handle is marked complete and
                        // filled from the read.
                        foreach (FormulaDetailModel Model in MeasuringSection.FormulaDetailModels.Where(s => s.Sequence == handle))
                        {

                            Model.MeteringEnum = MeteringEnum.MeteringComplete;

                            // Weight is an int scaled by DecimalDigit: 12345 with DecimalDigit 2
                            // gives 123.45, which is turned into text and parsed as a decimal.
                            // Only the first item whose ServerHandle matches the line is used.
                            foreach (Item item in ItemValues.Where(t => t.Name == "Weight"))
                            {
                                if (Model.Sequence == item.ServerHandle)
                                {
                                    //称量值
                                    Model.ActualValue = decimal.Parse(((int)item.Value / Math.Pow(10, item.DecimalDigit)).ToString());
                                    break;
                                }

                            }

                            // HighSpeed and LowSpeed are shorts scaled the same way but parsed
                            // with int.Parse, so their DecimalDigit must leave a whole number. For
                            // example, 150 with DecimalDigit 1 gives 15.
                            foreach (Item item in ItemValues.Where(t => t.Name == "HighSpeed"))
                            {
                                if (Model.Sequence == item.ServerHandle)
                                {
                                    //高速时间
                                    Model.HighSpeedTime = int.Parse(((short)item.Value / Math.Pow(10, item.DecimalDigit)).ToString());
                                    break;
                                }

                            }

                            foreach (Item item in ItemValues.Where(t => t.Name == "LowSpeed"))
                            {
                                if (Model.Sequence == item.ServerHandle)
                                {
                                    //低速时间
                                    Model.LowSpeedTime = int.Parse(((short)item.Value / Math.Pow(10, item.DecimalDigit)).ToString());
                                    break;
                                }

                            }

                            //增加WorkOrderModelWorkOrderFactory 称量数据

                            if (this.CurrentWorkOrder != null && this.CurrentWorkOrder.FormulaDetailModels != null)
                            {
                                // Copies the result into the work order. Each work-order line on
                                // this scale, in this section and with the same material, is
                                // marked complete, with the value of ItemValues[0], the first item
                                // returned, scaled by that item's DecimalDigit.
                                foreach (FormulaDetailModel WOModel in this.CurrentWorkOrder.FormulaDetailModels.OrderBy(s => s.Sequence))
                                {
                                    if (WOModel.ScaleNo == (int)ScaleProperty.ScaleType && WOModel.Section == MeasuringSection.Section && WOModel.MaterialNo == Model.MaterialNo)
                                    {
                                        WOModel.MeteringEnum = MeteringEnum.MeteringComplete;
                                        WOModel.ActualValue = decimal.Parse(((int)ItemValues[0].Value / Math.Pow(10, ItemValues[0].DecimalDigit)).ToString());
                                    }
                                }
                            }


                            // The per-line record also takes its weight from ItemValues[0] and
                            // goes to AddWeighingRealTimeValue.
                            Model.MeteringEnum = MeteringEnum.MeteringComplete;
                            WeighingRecordModel Record = new WeighingRecordModel()
                            {
                                WorkOrderNo = MeasuringSection.WorkOrderNo,
                                ChannelNo = Model.ChannelNo,
                                Batch = MeasuringSection.CurrentBatch,
                                StepNo = MeasuringSection.Section,
                                WeighingValue = double.Parse(((int)ItemValues[0].Value / Math.Pow(10, ItemValues[0].DecimalDigit)).ToString()),
                                BucketNo = Model.BarrelNo,
                                AreaNo = Model.AreaNo,
                                MaterialNo = Model.MaterialNo,
                                BucketGroupNo = Model.BucketGroupNo
                            };

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("{0}称量重量{1}", handle, Record.WeighingValue));
                            Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                            AddWeighingRealTimeValue(Record);

                        }

                    }

                    //称重接收交握
                    PLCRequestHandshakeDataUpload.GetRequestOFF();
                    // This class's override then either asks for the next waiting line or saves
                    // the section and writes 0.
                    OnReceiveUpLoadData();

                }
                else
                {

                    arrLog = new ArrayList();
                    arrLog.Add("获取共管重量失败，重新获取");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                    // After a failed read the line is still in Metering state, so GetDataUpload
                    // finds it again and repeats the read.
                    GetDataUpload();
                }


            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }

        }


        protected override void OnReceiveUpLoadData()
        {
            try
            {

                // The section counts as done when no line is WaitMetering; lines still in Metering
                // do not hold it open.
                if (MeasuringSection != null && MeasuringSection.FormulaDetailModels != null &&
                    MeasuringSection.FormulaDetailModels.Where(s => s.MeteringEnum == MeteringEnum.WaitMetering).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("所有原料计量结束");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                    List<WeighingRecordModel> Records = new List<WeighingRecordModel>();
                    WeighingRecordModel Record;

                    foreach (FormulaDetailModel Model in MeasuringSection.FormulaDetailModels.OrderBy(s => s.Sequence))
                    {
                        // Lines with an ActualValue of 0 or less get no saved record.
                        if (Model.ActualValue > 0)
                        {
                            Record = new WeighingRecordModel();
                            Record.WorkOrderNo = Model.WorkOrderNo;
                            Record.WeighingValue = (double)Model.ActualValue;
                            // AreaNo is saved one higher than the line holds, while the real-time
                            // record sent during weighing keeps it unchanged.
                            Record.AreaNo = Model.AreaNo + 1;
                            Record.Batch = MeasuringSection.CurrentBatch;
                            Record.BucketNo = Model.BarrelNo;
                            Record.ChannelNo = Model.ChannelNo;
                            Record.MaterialNo = Model.MaterialNo;
                            Record.ScaleNo = ((int)ScaleProperty.ScaleType).ToString();
                            Record.StepNo = MeasuringSection.Section;
                            // StartTime is stored as text with millisecond precision.
                            Record.StartTime = Model.StartTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                            Record.HighSpeedTime = Model.HighSpeedTime;
                            Record.LowSpeedTime = Model.LowSpeedTime;
                            // An empty string is stored when no user name is set.
                            Record.OperatorID = MachineAttribute.UserName ?? "";
                            Records.Add(Record);
                        }

                    }

                    arrLog = new ArrayList();
                    arrLog.Add("保存称量纪录");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());
                    // The section's records are saved once, after every line is collected.
                    AddWeighingRecord(Records);

                    // Writing 0 closes the section. Its completion calls base.OnReceiveUpLoadData,
                    // not this override.
                    SequenceWrite(0);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("轮询下一个需要计量的料");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());

                    // Lines are still waiting, so the next ask follows, in AskTime order.
                    BucketAskJudge();

                }



            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }



        protected override void DountdownWeighing_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                //基类会停止计时器


                isWeighingRead = true;
                //重读长管称量纪录
                arrLog = new ArrayList();
                arrLog.Add("PC 读取共管称量纪录失败,重写读取称量纪录,读取超时");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Errorlog, ScaleProperty.ScaleType.ToString());



                GetDataUpload();

            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }


        }



        /// <summary>
        /// This hides the base Dispose rather than overriding it. It runs only when called through
        /// a ScaleSamePipeline reference. It also closes the area session and stops the next ask,
        /// and resets the busy flags so a later write or read is not refused.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            // The null-conditional covers a constructor whose exception left the area session
            // unassigned.
            OpcuaAreaSession?.Dispose();
            DountdownNextAsk?.Stop();

            isBucketNoFlag = true;
            isHoldFlagRead = true;
            isWeighingRead = true;
            isSequenceFlag = true;

        }


    }




}
