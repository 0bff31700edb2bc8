using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    public class KingfisherTests
    {
        private const int KfSystemId = 1;
        private const int PcAddress = 2;
        private const int RtuAddress = 5;

        // The link to the RTU: what KfProtocol hands the comm layer is taken from here, and the
        // RTU's replies are handed back the way a transport's receive loop hands them.
        private class Link : KfComm
        {
            public readonly List<RxEvent> Received = new List<RxEvent>();

            public Link() : base(1000, 0, 0, KfSystemId, PcAddress, RtuAddress, 0, ZenmezoLogger.GetRootLogger("Tests.Kf"))
            {
                _commInitialized = true;
                KFRxMessage += (s, e) => Received.Add(new RxEvent(e));
            }

            public byte[] TakeRequest()
            {
                return PrepareMessage();
            }

            public bool Reply(KFFuncCodes code, byte[] payload)
            {
                var frame = Frame(code, payload, MessageNumber);
                return ProcessMessage(true, MessageNumber, frame, frame.Length);
            }
        }

        private class RxEvent
        {
            public readonly KFFuncCodes FuncCode;
            public readonly byte[] Data;
            public readonly RxResult Result;

            public RxEvent(KFRxEventArgs e)
            {
                FuncCode = e.FuncCode;
                Data = e.Data;
                Result = e.Result;
            }
        }

        // A reply as the RTU frames it: same KF framing, addressed back to the PC.
        private static byte[] Frame(KFFuncCodes code, byte[] payload, int msgNumber)
        {
            var frame = KfUtil.ComposeKfMessage(payload, KfSystemId, PcAddress, RtuAddress, 0, msgNumber, code);
            KfUtil.AppendCRC(frame);
            return frame;
        }

        private static byte[] Payload(byte[] frame)
        {
            bool extended = frame[6] < 0x80;
            int start = extended ? 10 : 7;
            return frame.Skip(start).Take(frame.Length - start - 2).ToArray();
        }

        private static byte[] Be32(uint v)
        {
            return new[] {(byte) (v >> 24), (byte) (v >> 16), (byte) (v >> 8), (byte) v};
        }

        private static byte[] Be16(int v)
        {
            return new[] {(byte) (v >> 8), (byte) v};
        }

        private static byte[] Concat(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        [Theory]
        [InlineData(KFFuncCodes.KF_FUNC_CODE_MODULE_INFO_0X87, 9)]
        [InlineData(KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_GET_0X50, 12)]
        public void RequestIsFramedWithCrcAndParsesBackToTheSameMessage(KFFuncCodes code, int headerAndCrc)
        {
            var link = new Link();
            var payload = new byte[] {3, 7, 0x41};
            Assert.True(link.SendMessage(code, payload));

            var frame = link.TakeRequest();

            Assert.Equal(headerAndCrc + payload.Length, frame.Length);
            Assert.Equal(frame.Length - 1, frame[2]);
            Assert.Equal((byte) code, frame[6]);
            Assert.Equal(RtuAddress, frame[1]);
            Assert.True(KfUtil.CheckCRC(frame));

            Assert.True(link.ProcessUnpromptedMessage(frame, frame.Length));
            var rx = link.Received.Single();
            Assert.Equal(RxResult.Success, rx.Result);
            Assert.Equal(code, rx.FuncCode);
            Assert.Equal(payload, rx.Data);
        }

        [Fact]
        public void ModuleInfoReplyIsDecoded()
        {
            var link = new Link();
            var kf = new KfProtocol(link, ZenmezoLogger.GetRootLogger("Tests.Kf"));
            KFReqModuleInfoEventArgs info = null;
            kf.KFReqModuleInfoResponse += (s, e) => info = e;

            Assert.True(kf.ReqModuleInfo(1, 4));
            Assert.Equal(new byte[] {1, 4}, Payload(link.TakeRequest()));
            var reply = Concat(new byte[] {1, 4}, Be32(258), new byte[] {0x10, 0x00}, new byte[] {60},
                new byte[] {1, 2, 3}, new byte[] {2, 5, 9}, new byte[] {8, 4, 16, 12, 1, 2, 3, 1});
            Assert.True(link.Reply(KFFuncCodes.KF_FUNC_CODE_MODULE_INFO_ANS_0X88, reply));

            Assert.Equal(RxResult.OK, info.CommResult);
            Assert.Equal(KFResult.OK, info.KFProtocolResult);
            var m = info.Module;
            Assert.Equal(258, m.serialNumber);
            Assert.Equal(16, m.minScanTime);
            Assert.Equal(60, m.cardID);
            Assert.Equal("1.2.3", m.hwVersion);
            Assert.Equal("2.5.9", m.swVersion);
            Assert.Equal(2 * 256 + 5, m.mc30SwVersion);
            Assert.Equal(new[] {8, 4, 16, 12, 1, 2, 3, 1},
                new[] {m.numAnIn, m.numAnOut, m.numDigIn, m.numDigOut, m.numOption, m.numEthernet, m.numSerial, m.numUSB});
        }

        [Fact]
        public void RtuStatusReplyIsDecoded()
        {
            var link = new Link();
            var kf = new KfProtocol(link, ZenmezoLogger.GetRootLogger("Tests.Kf"));
            KFStatusEventArgs status = null;
            kf.KFReqRTUStatusResponse += (s, e) => status = e;

            Assert.True(kf.RegRTUStatus());
            Assert.Equal((byte) KFFuncCodes.ReqRTUStatus, link.TakeRequest()[6]);
            var reply = Concat(Be16(0x0305), Be32(86400), Be16(600), new byte[] {1, 0x21},
                Be16(512), Be16(1024), Be16(300), new byte[] {2, 7, 9});
            Assert.True(link.Reply(KFFuncCodes.KF_FUNC_CODE_RIO_STATUS_ANS_0XA3, reply));

            Assert.Equal(RxResult.RX_OK, status.CommResult);
            Assert.Equal(KFResult.KF_RESULT_OK, status.KFProtocolResult);
            Assert.Equal(0x0305, status.FirmwareVersion);
            Assert.Equal(new DateTime(1970, 1, 2), status.RTUTime);
            Assert.Equal(-600, status.TimeZone);
            Assert.True(status.TimeZoneEnabled);
            Assert.Equal(0x21, status.Flags);
            Assert.Equal(512, status.RAMSize);
            Assert.Equal(1024, status.FlashSize);
            Assert.Equal(300, status.UserFlashFree);
            Assert.Equal(new List<int> {7, 9}, status.Protocols);
        }

        [Fact]
        public void EventLogEntriesAreDecodedAndMoreAreAskedFor()
        {
            var link = new Link();
            var kf = new KfProtocol(link, ZenmezoLogger.GetRootLogger("Tests.Kf"));
            KFSendEventsEventArgs events = null;
            kf.KFGetEventsStartResponse += (s, e) => events = e;

            Assert.True(kf.GetEventsStart(new EventLogFilter {MaxNumber = 10, RtuNumber = 5}));
            var request = Payload(link.TakeRequest());
            Assert.Equal(14, request.Length);
            Assert.Equal(new byte[] {0, 10}, request.Take(2).ToArray());

            var ev = new byte[40];
            BitConverter.GetBytes(77u).CopyTo(ev, 0);
            BitConverter.GetBytes(1000000u).CopyTo(ev, 4);
            BitConverter.GetBytes((ushort) 250).CopyTo(ev, 8);
            BitConverter.GetBytes((ushort) 5).CopyTo(ev, 10);
            Encoding.ASCII.GetBytes("PUMP_1\u0001").CopyTo(ev, 12);
            BitConverter.GetBytes(-1234).CopyTo(ev, 29);
            ev[37] = KFData.KF_DATA_TYPE_SIGNED_LONG;
            ev[38] = 4;
            ev[39] = 0x65;
            var reply = Concat(new byte[] {9}, Be16(3), new byte[] {1}, ev);
            Assert.True(link.Reply(KFFuncCodes.KF_FUNC_CODE_EVENT_LOG_SEND_0XD7, reply));

            Assert.Equal(KFResult.KF_RESPONSE_OK, events.KFProtocolResult);
            Assert.Equal(3, events.EventsRemaining);
            var e0 = events.RTUEvents.Single();
            Assert.Equal(77u, e0.Id);
            Assert.Equal(1000000u, e0.Timestamp);
            Assert.Equal(250, e0.TimestampMsec);
            Assert.Equal(5, e0.RTUNumber);
            Assert.Equal("PUMP_1          ", e0.VariableName);
            Assert.Equal("-1234", e0.Value);
            Assert.Equal(4, e0.Flags);
            Assert.Equal(5, e0.Type);
            Assert.Equal(3, e0.Priority);

            Assert.True(kf.GetEventsMore(events.FuncCode, events.EventsRemaining, events.NumberOfEvents));
            var more = link.TakeRequest();
            Assert.Equal((byte) KFFuncCodes.GetEventsMore, more[6]);
            Assert.Equal(new byte[] {9, 0, 3, 1}, Payload(more));
        }

        [Fact]
        public void IoValuesReplyIsDecodedByPointType()
        {
            var link = new Link();
            var kf = new KfProtocol(link, ZenmezoLogger.GetRootLogger("Tests.Kf"));
            KFReqIOValuesEventArgs io = null;
            kf.KFReqIOValuesResponse += (s, e) => io = e;

            Assert.True(kf.RegIOValues(0, 2, 4, 2));
            Assert.Equal(new byte[] {0, 2, 4, 2}, Payload(link.TakeRequest()));
            var intPoint = Concat(Be32(unchecked((uint) -5)), Be32(1000), Be16(20), new byte[] {1, 0x00});
            var floatPoint = Concat(Be32(BitConverter.ToUInt32(BitConverter.GetBytes(3.14159f), 0)), Be32(2000), Be16(30), new byte[] {2, 0x20});
            Assert.True(link.Reply(KFFuncCodes.KF_FUNC_CODE_REQ_CURRENT_IO_ANS_0X8A,
                Concat(new byte[] {0, 2, 4, 2}, intPoint, floatPoint)));

            Assert.Equal(KFResult.OK, io.KFProtocolResult);
            Assert.Equal(2, io.Slot);
            Assert.Equal(4, io.StartIndex);
            Assert.Equal(-5, io.IOPoints[0].Value);
            Assert.Equal(1000u, io.IOPoints[0].sec);
            Assert.Equal(20, io.IOPoints[0].msec);
            Assert.Equal(1, io.IOPoints[0].flags);
            Assert.Equal(3.14, io.IOPoints[1].Value);
            Assert.Equal(2000u, io.IOPoints[1].sec);
        }

        [Fact]
        public void FileIsReadChunkByChunkUntilAnEmptyChunk()
        {
            var link = new Link();
            var kf = new KfProtocol(link, ZenmezoLogger.GetRootLogger("Tests.Kf"));
            var reader = new KfReqFile(kf, ZenmezoLogger.GetRootLogger("Tests.Kf"));
            byte[] read = null;
            var states = new List<BaseSendReqFile.ProgressState>();
            reader.SetFinishDelegate(b => read = b);
            reader.SetProgressDelegate((p, s, m) => states.Add(s));
            const uint fileId = 0x01020304;

            Assert.True(reader.Request("usr/kingfisher/var/patch.txt"));
            var start = link.TakeRequest();
            Assert.Equal((byte) KFFuncCodes.ReqFileStart, start[6]);
            Assert.Equal("usr/kingfisher/var/patch.txt", Encoding.ASCII.GetString(Payload(start)));
            Assert.True(link.Reply(KFFuncCodes.AckReqFileStart, Be32(fileId)));

            var chunks = new[] {Encoding.ASCII.GetBytes("first "), Encoding.ASCII.GetBytes("second"), new byte[0]};
            for (int seq = 0; seq < chunks.Length; seq++)
            {
                var ask = link.TakeRequest();
                Assert.Equal((byte) KFFuncCodes.ReqFileData, ask[6]);
                Assert.Equal(Concat(Be32(fileId), Be16(seq)), Payload(ask));
                Assert.True(link.Reply(KFFuncCodes.AckReqFileData,
                    Concat(Be32(fileId), Be16(seq), new[] {(byte) chunks[seq].Length}, chunks[seq])));
            }

            Assert.Equal("first second", Encoding.ASCII.GetString(read));
            Assert.Equal(BaseSendReqFile.ProgressState.FINISHED, states.Last());
            Assert.False(reader.IsBusy);
        }

        [Fact]
        public void FileIsSentInChunksEachAcknowledgedWithItsSequence()
        {
            var source = Path.GetTempFileName();
            try
            {
                var content = Enumerable.Range(0, 300).Select(i => (byte) i).ToArray();
                File.WriteAllBytes(source, content);
                var link = new Link();
                var kf = new KfProtocol(link, ZenmezoLogger.GetRootLogger("Tests.Kf"));
                var sender = new KfSendFile(kf, ZenmezoLogger.GetRootLogger("Tests.Kf"));
                var states = new List<BaseSendReqFile.ProgressState>();
                sender.SetProgressDelegate((p, s, m) => states.Add(s));
                const uint fileId = 42;

                Assert.True(sender.Send(source, "usr/kingfisher/var/cfg.bin"));
                var start = link.TakeRequest();
                Assert.Equal((byte) KFFuncCodes.SendDataToFileStart, start[6]);
                Assert.Equal("usr/kingfisher/var/cfg.bin", Encoding.ASCII.GetString(Payload(start)));
                Assert.True(link.Reply(KFFuncCodes.AckSendDataToFileStart, Be32(fileId)));

                var received = new List<byte>();
                for (int seq = 0; seq < 2; seq++)
                {
                    var chunk = link.TakeRequest();
                    Assert.Equal((byte) KFFuncCodes.SendDataToFile, chunk[6]);
                    var p = Payload(chunk);
                    Assert.Equal(Concat(Be32(fileId), Be16(seq)), p.Take(6).ToArray());
                    Assert.Equal(p.Length - 7, p[6]);
                    received.AddRange(p.Skip(7));
                    Assert.True(link.Reply(KFFuncCodes.AckSendDataToFile, Concat(Be32(fileId), Be16(seq))));
                }

                Assert.Equal(content, received.ToArray());
                Assert.Equal(BaseSendReqFile.ProgressState.FINISHED, states.Last());
                Assert.False(link.HasMessageToProcess);
            }
            finally
            {
                File.Delete(source);
            }
        }

        [Fact]
        public void CorruptedReplyIsRejectedAndTheRequestStaysPending()
        {
            var link = new Link();
            var kf = new KfProtocol(link, ZenmezoLogger.GetRootLogger("Tests.Kf"));
            var replies = new List<KFStatusEventArgs>();
            kf.KFReqRTUStatusResponse += (s, e) => replies.Add(e);
            Assert.True(kf.RegRTUStatus());
            link.TakeRequest();
            var good = Frame(KFFuncCodes.KF_FUNC_CODE_RIO_STATUS_ANS_0XA3, new byte[17], link.MessageNumber);
            var bad = (byte[]) good.Clone();
            bad[9] ^= 0x40;

            Assert.False(link.ProcessMessage(true, link.MessageNumber, bad, bad.Length));
            Assert.Empty(replies);
            Assert.True(link.HasMessageToProcess);

            Assert.True(link.ProcessMessage(true, link.MessageNumber, good, good.Length));
            Assert.Equal(KFResult.OK, replies.Single().KFProtocolResult);
        }

        [Fact]
        public void NoReplyIsReportedAsTimeoutAndTransmitFailure()
        {
            var link = new Link();
            var kf = new KfProtocol(link, ZenmezoLogger.GetRootLogger("Tests.Kf"));
            KFReqModuleInfoEventArgs info = null;
            kf.KFReqModuleInfoResponse += (s, e) => info = e;
            Assert.True(kf.ReqModuleInfo(0, 1));

            Assert.True(link.ProcessMessage(false, link.MessageNumber, null, 0));

            Assert.Equal(RxResult.Timeout, info.CommResult);
            Assert.Equal(KFResult.KF_RESULT_RI_TX_FAIL, info.KFProtocolResult);
            Assert.Null(info.Module);
        }

        [Fact]
        public void ReplyWithAnotherFunctionCodeIsARemoteError()
        {
            var link = new Link();
            var kf = new KfProtocol(link, ZenmezoLogger.GetRootLogger("Tests.Kf"));
            KFReqIOValuesEventArgs io = null;
            kf.KFReqIOValuesResponse += (s, e) => io = e;
            Assert.True(kf.RegIOValues(0, 1, 0, 1));

            Assert.True(link.Reply(KFFuncCodes.KF_FUNC_CODE_NEGATIVE_ACK_0X81, new byte[] {0, 1, 0, 1}));

            Assert.Equal(RxResult.OK, io.CommResult);
            Assert.Equal(KFResult.KF_RESULT_REMOTE_ERROR, io.KFProtocolResult);
            Assert.Null(io.IOPoints);
        }

        [Fact]
        public void BroadcastPortClosedRightAfterOpeningStopsItsThread()
        {
            var comm = new KfBroadcastComm("127.0.0.1", "255.255.255.0", 1000, KfSystemId, PcAddress, ZenmezoLogger.GetRootLogger("Tests.Kf"));
            Assert.True(comm.OpenPort());

            var closing = new Thread(() => comm.ClosePort()) {IsBackground = true};
            closing.Start();
            Assert.True(closing.Join(TimeSpan.FromSeconds(5)));
        }
    }
}
