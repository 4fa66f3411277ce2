/*
 * Runs a queued request and reply exchange with one USB HID device. Callers put complete frames
 * into DataList. After USBConect has opened the device and SendStart has launched the worker, Send
 * takes one frame at a time, writes it, and polls _resucc until a reply arrives or a timeout set
 * per message expires; for most message ids it resends once, and otherwise it reports the device
 * offline through SetOnlineState and DevLeaved. Incoming reports reach usb_OnDataRecieved, which
 * builds them into frames in a shared 1024-byte buffer; a frame starts with 0x55, has a message id
 * at bytes 4-5 and a data length at bytes 6-7, and ends with a two-byte checksum. A frame that
 * passes VerifyCheckSum sets _resucc, which releases the sender, and AnalData hands it to the
 * AmAnalFun parser for its id and raises DataReceived. All state is static and shared between the
 * worker loop and the receive handler.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;

namespace DevOpt
{
    public class UsbDataSend
    {
        /// <summary>
        /// Signature shared by both events: the frame last sent, the reply (null for DevLeaved),
        /// and an id read from bytes 4-5 of the reply for DataReceived or of the sent frame for
        /// DevLeaved.
        /// </summary>
        public delegate void IoEvents(byte[] write, byte[] recdata, ushort comId);
        /// <summary>
        /// Raised from AnalData after a verified reply has been parsed, for every handled id except
        /// MSG_READ_ALLPARAM; being static, subscribers stay attached until they remove themselves.
        /// </summary>
        public static event IoEvents DataReceived;
        /// <summary>
        /// Raised by SetOnlineState: after a write exception, after a request goes unanswered, when
        /// the Send loop fails, and when the device is unplugged.
        /// </summary>
        public static event IoEvents DevLeaved;

        public delegate void ArrivedEvents();
        /// <summary>
        /// Forwarded from the port's OnSpecifiedDeviceArrived notification; it carries no data.
        /// </summary>
        public static event ArrivedEvents OnDeviceArrived;

        private const int USB_VENDOR_ID = 0x19E5; // 6645  厂家代码
        private const int USB_PRODUCT_ID = 0x3245; // 12869	 产品代码
        /// <summary>
        /// Created by USBConect and set back to null by CloseUSB; Send and both write paths check
        /// it and its SpecifiedDevice before each use.
        /// </summary>
        public static UsbHidPort UsbPort = null;
        /// <summary>
        /// Set only by USBConect after a device is found and cleared by CloseUSB; while false, Send
        /// leaves queued frames in DataList.
        /// </summary>
        private static bool _usbConnected=false;

        /// <summary>
        /// Outgoing frames, each needing at least 6 bytes because the message id is read from bytes
        /// 4-5; Send dequeues them under _lck.
        /// </summary>
        public static Queue<byte[]> DataList = new Queue<byte[]>();
        /// <summary>
        /// Number of valid bytes held in buffer; 0 means the next report must begin a new frame.
        /// </summary>
        private static int received_count = 0;
        /// <summary>
        /// Reassembly area for one reply; a reply longer than 1024 bytes can never complete because
        /// the overflow check discards it.
        /// </summary>
        private static byte[] buffer = new byte[1024];
        private static ManualResetEvent recDone = new ManualResetEvent(false);//事件：指示接收数据是否完成
        private static ManualResetEvent sendSuspend = new ManualResetEvent(false);//事件：指示发送是否挂起
        private static bool waite = false;  //true:用户可以接收通信数据
        /// <summary>
        /// Reply wait in milliseconds for the current frame, chosen by message id in Send and also
        /// written into the receive-side log lines.
        /// </summary>
        private static int timeout = 1000;
        /// <summary>
        /// Set true by usb_OnDataRecieved once a frame passes its checksum and polled by Send's
        /// wait loops; Send clears it before each new request.
        /// </summary>
        private static bool _resucc = false;//成功
        /// <summary>
        /// The frame most recently dequeued; SetOnlineState, the log messages and DataReceived all
        /// read it to tell which request a reply or failure belongs to.
        /// </summary>
        private static byte[] write = null;
        private static bool waitOne = false;
        private static bool _stop = false;
        /// <summary>
        /// Replaced on every SendStart; cancellation is cooperative and checked by Send at the top
        /// of each pass.
        /// </summary>
        private static System.ComponentModel.BackgroundWorker _worker;//写接收数据线程
        private static object _lck = new object();
        private static UInt16 _fid = 0;

        /// <summary>
        /// Runs on the worker until _stop or cancellation. Each pass idles until the device is
        /// connected and a frame is queued, then sends it, waits, possibly resends, and reports the
        /// device offline if no valid reply came back. An exception escaping the loop ends the
        /// worker after logging, so SendStart must be called again to resume sending.
        /// </summary>
        private static void Send(System.ComponentModel.BackgroundWorker worker)
        {
            try
            {
                while (!_stop && !worker.CancellationPending)
                {
                    // When waitOne is set, dispatching pauses in 10 ms steps without touching the
                    // queue.
                    if (waitOne)
                    {
                        Thread.Sleep(10);
                        continue;
                    }
                    if (!_usbConnected)
                    {
                        Thread.Sleep(1);
                        continue;
                    }
                    if (UsbPort == null || UsbPort.SpecifiedDevice == null)
                    {
                        Thread.Sleep(1);
                        continue;
                    }
                    if (DataList.Count == 0)
                    {
                        Thread.Sleep(1);
                        continue;
                    }
                    lock (_lck)
                    {
                        write = DataList.Dequeue();
                    }
                    if (write == null)
                    {
                        Thread.Sleep(1);
                        continue;
                    }
                    // The id at bytes 4-5 of the outgoing frame picks the timeout and the retry
                    // rules below.
                    UInt16 id = BitConverter.ToUInt16(write, 4);
                    _fid = id;
                    switch (id)
                    {
                        case CProtocol.MSG_READ_ALLPARAM:
                            timeout = 300;
                            break;
                        case CProtocol.MSG_INC_CHEQ:
                            timeout = 150;
                            // A status poll is dropped without being sent while the device model
                            // reports online; it is written only when CSysMess.Dm is null or
                            // offline.
                            if (CSysMess.Dm != null && CSysMess.Dm.Online) continue;
                            break;
                        // These four ids get longer waits of 3000 or 5000 ms; any id not listed
                        // waits 1000 ms.
                        case 262:
                            timeout = 3000;
                            break;
                        case 264:
                            timeout = 5000;
                            break;
                        case 1794:
                            timeout = 5000;
                            break;
                        case 6402:
                            timeout = 5000;
                            break;
                        default:
                            timeout = 1000;
                            break;
                    }

                    // Discard any partial reply left from the previous request and clear the
                    // success flag before writing.
                    received_count = 0;
                    Array.Clear(buffer, 0, 1024);

                    _resucc = false;

                    // error stays true unless a reply is seen in either wait; it decides whether
                    // the timeout is logged.
                    bool error = true;
                    try
                    {
                        //通过端口发送数据
                        if (UsbPort != null && UsbPort.SpecifiedDevice != null)
                            UsbPort.SpecifiedDevice.WriteData(write);
                    }
                    catch
                    {
                        // A failed write reports the device offline, but the code still goes on to
                        // wait for a reply below.
                        SetOnlineState();
                    }
                    waite = false;
                    // Polls every 1 ms until _resucc turns true or timeout ms pass; with the
                    // default 1000 ms that is about a thousand checks.
                    DateTime t_current = DateTime.Now;
                    while (t_current.AddMilliseconds(timeout) > DateTime.Now)//模拟发送通信数据后，等待接收数据返回的过程
                    {
                        Thread.Sleep(1);
                        if (_resucc)
                        {
                            error = false;
                            break;
                        }
                    }
                    if (!_resucc)//超时未收到响应
                    {
                        // Parameter reads and status polls are not resent, and continuing here
                        // skips the offline handling below, so a missed poll does not raise
                        // DevLeaved.
                        if (id == CProtocol.MSG_READ_ALLPARAM || id == CProtocol.MSG_INC_CHEQ)
                        {
                            Thread.Sleep(1);
                            continue;
                        }
                        //超时时间内无数据返回重发
                        try
                        {
                            // Every other id is logged and written once more, then given a second
                            // full timeout; for example, id 264 can wait up to 10 s in total.
                            string resend = CCommon.ByteToString(write, write.Length);
                            WriteLog.WriteMessage("重发数据：" + resend);
                            //通过端口发送数据
                            if (UsbPort != null && UsbPort.SpecifiedDevice != null)
                                UsbPort.SpecifiedDevice.WriteData(write);
                        }
                        catch
                        {
                            SetOnlineState();
                        }
                        waite = false;
                        DateTime t_current_rem = DateTime.Now;
                        while (t_current_rem.AddMilliseconds(timeout) > DateTime.Now)//模拟发送通信数据后，等待接收数据返回的过程
                        {
                            Thread.Sleep(1);
                            if (_resucc)
                            {
                                error = false;
                                break;
                            }
                        }
                    }
                    // Still no verified reply after the last attempt: log it and report the device
                    // offline; the frame is not requeued.
                    if (!_resucc)
                    {
                        if (error)
                        {
                            string sent = CCommon.ByteToString(write, write.Length);
                            WriteLog.WriteMessage("发送数据：" + sent + " 接收超时");
                        }
                        
                        SetOnlineState();
                    }
                    Thread.Sleep(2);
                }
            }
            catch (System.Exception ex)
            {
                // Leaving the loop this way stops the worker for good.
                WriteLog.WriteError("Send异常", ex);
                SetOnlineState();
            }
        }
        /// <summary>
        /// BackgroundWorker entry point; passes the worker on so Send can poll its
        /// CancellationPending.
        /// </summary>
        private static void WorkerDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Send((System.ComponentModel.BackgroundWorker)sender);
        }

        /// <summary>
        /// 获取帧数据中指定的字节数据
        /// </summary>
        /// <param name="frame">帧</param>
        /// <param name="starIndex">开始字节位置（下标从0开始）</param>
        /// <param name="len">取字节数据的长度</param>
        /// <returns>返回帧数据中的字节数据</returns>
        public static byte[] GetByteData(byte[] frame, int starIndex, int len)
        {
            // Copies len bytes from starIndex in reverse order, so frame bytes 6 and 7 come back
            // as [frame[7], frame[6]]. Returns null when the range runs past the end of frame; the
            // result array is allocated first, so a negative len throws.
            byte[] newfrarr = new byte[len];
            //边界安全检查
            if (frame.Length < starIndex + len)
                return null;
            else
            {
                for (int i = 0; i < len; i++)
                {
                    newfrarr[len - 1 - i] = frame[starIndex + i];
                }
                return newfrarr;
            }
        }
        /// <summary>
        /// 检查接收到的帧的校验码是否符合,校验之后的和求反+1
        /// </summary>
        /// <param name="frame">接收到的帧</param>
        /// <returns>符合为true，否则为false</returns>
        private static bool VerifyCheckSum(byte[] frame)
        {
            try
            {
                //取数据长度
                byte[] datalenBytes = GetByteData(frame, 6, 2);
                // The two reversed length bytes are turned into text and parsed as hexadecimal to
                // give the data length.
                string datalenStr = CCommon.ByteArrToStr(datalenBytes, 2);
                UInt16 datalength = Convert.ToUInt16(datalenStr, 16);
                UInt16 calcCheckSum = 0;
                // Data starts right after the 8-byte header; null here means the frame is shorter
                // than its declared length.
                byte[] data = GetByteData(frame, 8, datalength);
                if (data == null) return false;
                for (int i = 0; i < datalength; i++)
                {
                    // The sum wraps modulo 65536, because the compound assignment casts the result
                    // back to UInt16 in the default unchecked context.
                    calcCheckSum += data[i];
                }
                // Two's complement of the sum: data bytes 0x01 and 0x02 sum to 3, giving 0xFFFD,
                // which must match the last two bytes of frame read through the same reversed hex
                // conversion.
                calcCheckSum = (UInt16)(~calcCheckSum + 1);
                //取校验码
                byte[] checkSumBytes = GetByteData(frame, frame.Length - 2, 2);
                if (checkSumBytes == null) return false;
                string checkSumStr = CCommon.ByteArrToStr(checkSumBytes, 2);
                UInt16 checkSum = Convert.ToUInt16(checkSumStr, 16);
                if (calcCheckSum == checkSum)
                    return true;
            }
            catch (System.Exception ex)
            {
                WriteLog.WriteError("VerifyCheckSum异常", ex);
                return false;
            }
            return false;
        }

        /// <summary>
        /// 发送开始
        /// </summary>
        public static void SendStart()
        {
            // Any previous worker is asked to cancel and is disposed; cancellation only takes
            // effect at its next loop check, so the old loop may still be finishing when the new
            // one starts.
            if (_worker != null)
            {
                if (_worker.IsBusy)
                    _worker.CancelAsync();
                _worker.Dispose();
            }
            // Clear _stop before starting, or a loop started after SendStop would exit at once.
            _stop = false;
            _worker = new System.ComponentModel.BackgroundWorker();
            _worker.WorkerSupportsCancellation = true;
            _worker.DoWork += new System.ComponentModel.DoWorkEventHandler(WorkerDoWork);
            _worker.RunWorkerAsync();
        }
        /// <summary>
        /// 发送停止
        /// </summary>
        public static void SendStop()
        {
            try
            {
                // The loop also checks _stop, so it exits on its next pass; an exchange already
                // under way first finishes its wait.
                _stop = true;
                if (_worker != null)
                {
                    if (_worker.IsBusy)
                        _worker.CancelAsync();
                    _worker.Dispose();
                }
            }
            catch { }
        }

        /// <summary>
        /// Marks the device model offline and raises DevLeaved with the last sent frame and a null
        /// reply. write must already hold a frame, since the id is read from its bytes 4-5.
        /// </summary>
        public static void SetOnlineState()
        {
            if (CSysMess.Dm != null)
                CSysMess.Dm.Online = false;
            UInt16 id = BitConverter.ToUInt16(write, 4);
            if (DevLeaved != null)
                DevLeaved(write, null, id);
        }
        #region USB部分
        /// <summary>
        /// Closes any open device, then looks for a device with the fixed vendor and product ids.
        /// Returns false and leaves sending disabled when none is present; otherwise attaches the
        /// data, removal and arrival handlers and enables Send. SendStart must still be called to
        /// start processing the queue.
        /// </summary>
        public static bool USBConect()
        {
            CloseUSB();
            UsbPort = new UsbHidPort();
            UsbPort.VendorId = USB_VENDOR_ID;
            UsbPort.ProductId = USB_PRODUCT_ID;
            UsbPort.PreferredInterface = 0x100;
            UsbPort.CheckDevicePresent();
            if (UsbPort.SpecifiedDevice == null)
                return false;
            UsbPort.SpecifiedDevice.DataRecieved += new DataRecievedEventHandler(usb_OnDataRecieved);
            UsbPort.SpecifiedDevice.OnDeviceRemoved += new EventHandler(usb_OnDeviceRemoved);
            UsbPort.OnSpecifiedDeviceArrived += new EventHandler(OnSpecifiedDeviceArrived);
            // Set last, so Send does not start writing before the receive handler is attached.
            _usbConnected = true;
            return true;
        }
        /// <summary>
        /// 设备离线 关闭USB
        /// </summary>
        public static void CloseUSB()
        {
            // Cleared first so Send stops writing even when the early returns below leave UsbPort
            // in place.
            _usbConnected = false;
            if (UsbPort == null) return;
            if (UsbPort.SpecifiedDevice == null) return;
            UsbPort.SpecifiedDevice.Dispose();
            UsbPort = null;
        }
        //拔出
        private static void usb_OnDeviceRemoved(object sender, EventArgs e)
        {
            // Unplugging closes the port and reports offline; exceptions from either step are
            // swallowed inside this handler.
            try
            {
                CloseUSB();
                SetOnlineState();
            }
            catch { }
        }
        //插入
        private static void OnSpecifiedDeviceArrived(object sender, EventArgs e)
        {
            try
            {
                // Only forwards the notification; nothing here reconnects, so a subscriber must
                // call USBConect again.
                if (OnDeviceArrived != null)
                    OnDeviceArrived();
            }
            catch { }
        }

        /// <summary>
        /// 接收数据区
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void usb_OnDataRecieved(object sender, DataRecievedEventArgs args)
        {
            // Called once per incoming report. Bytes collect in buffer until one whole frame of
            // datalength + 10 bytes is present, and then it is checksum-checked and dispatched.
            // Most error paths reset the buffer so the next report starts a fresh frame.
            byte[] recdata = args.data;
            //接收到空的数据，丢弃
            if (recdata == null)
            {
                string sent = CCommon.ByteToString(write, write.Length);
                WriteLog.WriteMessage("设定超时时间：" + timeout + "，\n发送数据：" + sent + " ，\n下位机返回数据为空");
                Array.Clear(buffer, 0, buffer.Length);
                received_count = 0;
                return;
            }
            //接收到数据超出buffer长度，丢弃
            if (received_count + recdata.Length > buffer.Length)
            {
                // The whole collected reply is dropped once it would exceed 1024 bytes.
                string sent = CCommon.ByteToString(write, write.Length);
                WriteLog.WriteMessage("设定超时时间：" + timeout + "，\n发送：" + sent + "，\n接收数据超出范围");
                Array.Clear(buffer, 0, buffer.Length);
                received_count = 0;
                return;
            }
            // At the start of a frame, bytes before the first 0x55 are skipped; a report with no
            // 0x55 is dropped entirely and received_count stays 0.
            if (received_count == 0)
            {
                int idx = Array.IndexOf(recdata, (byte)0x55);
                if (idx >= 0)
                {
                    Array.Copy(recdata, idx, buffer, received_count, recdata.Length - idx);
                    received_count = received_count + (recdata.Length - idx);
                }
            }
            else
            {
                // In the middle of a frame, the whole report is appended without looking for a
                // header.
                Array.Copy(recdata, 0, buffer, received_count, recdata.Length);
                received_count = received_count + recdata.Length;
            }
            // The event's own array is zeroed after copying.
            Array.Clear(recdata, 0, recdata.Length);

            // Ten bytes is the smallest frame (8-byte header plus 2-byte checksum with no data),
            // so nothing is parsed before that.
            if (received_count < 10)//数据帧少于10不做处理
            {
                return;
            }
            // A buffer that does not start with 0x55 is logged and discarded.
            if (buffer[0] != 0x55)
            {
                string sent = CCommon.ByteToString(write, write.Length);
                string received = CCommon.ByteToString(buffer, received_count);
                WriteLog.WriteMessage("设定超时时间：" + timeout + "，\n发送：" + sent + "，\n接收：" + received + ",帧头不正确");
                Array.Clear(buffer, 0, buffer.Length);
                received_count = 0;
                return;
            }

            //取数据长度
            byte[] datalenBytes = GetByteData(buffer, 6, 2);
            if (datalenBytes == null)
            {
                string sent = CCommon.ByteToString(write, write.Length);
                string received = CCommon.ByteToString(buffer, received_count);
                WriteLog.WriteMessage("设定超时时间：" + timeout + "，\n发送：" + sent + "，\n接收：" + received + ",取出数据长度错误");
                return;
            }
            // Parsed the same way as in VerifyCheckSum.
            string datalenStr = CCommon.ByteArrToStr(datalenBytes, datalenBytes.Length);
            //数据长度
            UInt16 datalength = Convert.ToUInt16(datalenStr, 16);
            //如果用户数据长度小于数据 10还是个数 则数据不完整
            UInt16 recpcklen = (UInt16)(datalength + 10);
            // Frame length is the 8-byte header plus the data plus the 2-byte checksum; with
            // datalength 4 it needs 14 bytes, so with 12 received it returns and waits for the
            // next report.
            if (recpcklen > received_count) return;
            //完整的帧数据，第一个字节是0x55。加上后面的字节
            byte[] recpackdata = new byte[recpcklen];
            // Only the first recpcklen bytes form the frame; any bytes after it are cleared along
            // with the buffer below and are not kept for the next frame.
            Array.Copy(buffer, 0, recpackdata, 0, recpcklen);
            if (VerifyCheckSum(recpackdata))
            {
                //清缓冲区
                Array.Clear(buffer, 0, buffer.Length);
                received_count = 0;

                //接收到正确的数据帧进行帧解析
                _resucc = true;

                // _resucc is already set, so Send may move on to its next request while AnalData
                // and the DataReceived handlers are still running.
                waite = true;
                AnalData(recpackdata);
                waite = false;
            }
            else
            {
                //接受数据出错将缓存清空
                Array.Clear(buffer, 0, buffer.Length);
                received_count = 0;
                string received = CCommon.ByteToString(recpackdata, recpcklen);
                string sent = CCommon.ByteToString(write, write.Length);
                WriteLog.WriteMessage("设定超时时间：" + timeout + "，\n发送：" + sent + "，\n接收：" + received + ",数据验证错误");
                return;
            }
        }
        #endregion
        /// <summary>
        /// 逐格解析数据
        /// </summary>
        /// <param name="recdata"></param>
        private static void AnalData(byte[] recdata)
        {
            // Dispatch uses the id in the reply, not the one sent; ids with no case are ignored.
            UInt16 id = BitConverter.ToUInt16(recdata, 4);
            switch (id)
            {
                // Partial reads go straight to subscribers without being parsed here.
                case CProtocol.MSG_READ_PART://数据返回
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                // Parameter-read replies are accepted, which ends Send's wait, but they raise no
                // event.
                case CProtocol.MSG_READ_ALLPARAM://读取机头参数
                    break;
                // Each remaining case updates state through the matching AmAnalFun parser, then
                // raises DataReceived with the sent frame and the reply.
                case CProtocol.MSG_INC_CHEQ://系统状态
                    AmAnalFun.AnalInfo(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_CALC_POW://机头功率
                    AmAnalFun.AnalPw(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_SAVE_PST://接收预设数据帧头型号名称
                    AmAnalFun.AnalPstInfo(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_SAVE_PST_TB://接收预设数据表头
                    AmAnalFun.AnalPstName(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_SAVE_PST_PAGES://接收预设数据表头
                    Debug.WriteLine(CCommon.ByteToString(recdata, recdata.Length));
                    AmAnalFun.AnalPstNames(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_CHGAIN:
                    AmAnalFun.AnalChGain(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_CHGAINS:
                    AmAnalFun.AnalChGains(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_CHDELAY:
                    AmAnalFun.AnalChDelay(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_CHDELAYS:
                    AmAnalFun.AnalChDelays(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_CHDELAYMODE:
                    AmAnalFun.AnalChDelayMode(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_EQ:
                    AmAnalFun.AnalEq(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_EQS:
                    AmAnalFun.AnalEqs(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_CHHP:
                    AmAnalFun.AnalChHp(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_CHHPS:
                    AmAnalFun.AnalChHps(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_CHLP:
                    AmAnalFun.AnalChLp(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_CHLPS:
                    AmAnalFun.AnalChLps(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_OUTMODE:
                    AmAnalFun.AnalOutMode(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_OUTMODES:
                    AmAnalFun.AnalOutModes(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_BOOSTER:
                    AmAnalFun.AnalBooster(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_BOOSTERS:
                    AmAnalFun.AnalBoosters(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_MAINGAIN:
                    AmAnalFun.AnalMainGain(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_REMDELAY:
                    AmAnalFun.AnalRemDelay(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_NOISEGATE:
                    AmAnalFun.AnalNoiseGate(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_INSRC:
                    AmAnalFun.AnalInSrc(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_WR_SRCATTEN:
                    AmAnalFun.AnalSrcAtten(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_SAVE_PST_MIX:
                    AmAnalFun.AnalMix(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
                case CProtocol.MSG_SAVE_PST_MIXS:
                    AmAnalFun.AnalMixs(recdata);
                    if (DataReceived != null)
                        DataReceived(write, recdata, id);
                    break;
            }
        }
    }
}
