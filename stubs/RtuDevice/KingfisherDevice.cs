// Stand-in for an RTU (not the device's firmware): a plain device on this machine that answers the
// program's Kingfisher requests over UDP, with a TCP port on the same number that only accepts
// (the program probes it before it sends UDP). Its state lives under a root folder:
//   <root>/<rtu path>   files sent to the RTU are stored there and read back from there;
//   <root>/eventlog.txt the event log, one event a line: "<unix seconds> <name> <int value>";
//   <root>/modules.txt  the module list, one slot a line (other slots are empty):
//                       "<rack> <slot> <cardID> <AI> <AO> <DI> <DO> [<opt> <eth> <ser> <usb>]".
// Activating a configuration (0xF2) unpacks usr/kingfisher/var/usr.tgz over the root and writes the
// updater's feedback file. While the comms analyser is on (0xEC), each frame of the device's link
// is reported to the PC that turned it on (0xED). Frames are built with the program's own KfUtil.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Protocols.Kf.Kingfisher;

namespace RtuDevice
{
    public class KingfisherDevice : IDisposable
    {
        private const int ReadChunk = 255;
        private const int EventLength = 40;
        private readonly string _root;
        private readonly int _firmware;
        private readonly int _rtuNumber;
        private readonly UdpClient _udp;
        private UdpClient _reply;
        private readonly TcpListener _tcp;
        private readonly Dictionary<uint, string> _files = new Dictionary<uint, string>();
        private readonly DateTime _started = DateTime.UtcNow;
        private uint _nextFileId = 1;
        private int _eventsSent;
        private IPEndPoint _analyser;
        private volatile bool _running;

        public KingfisherDevice(string root, IPAddress address, int port, int firmware, int rtuNumber)
        {
            _root = root;
            _firmware = firmware;
            _rtuNumber = rtuNumber;
            Directory.CreateDirectory(root);
            _udp = new UdpClient(new IPEndPoint(address, port));
            _tcp = new TcpListener(address, port);
            Log = s => { };
        }

        public Action<string> Log { get; set; }

        /// <summary>
        /// Where replies come from when the device listens on a broadcast address (discovery).
        /// </summary>
        public IPAddress ReplyFrom { get; set; }

        public void Start()
        {
            _running = true;
            _reply = ReplyFrom == null ? _udp : new UdpClient(new IPEndPoint(ReplyFrom, ((IPEndPoint)_udp.Client.LocalEndPoint).Port));
            _tcp.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            new Thread(ReceiveLoop) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _running = false;
            _udp.Close();
            _reply?.Close();
            _tcp.Stop();
        }

        private void AcceptLoop()
        {
            try
            {
                while (_running)
                {
                    _tcp.AcceptTcpClient().Close();
                }
            }
            catch (Exception) when (!_running)
            {
            }
        }

        private void ReceiveLoop()
        {
            while (_running)
            {
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    var frame = _udp.Receive(ref from);
                    if (frame.Length < 9 || !KfUtil.CheckCRC(frame))
                    {
                        continue;
                    }
                    bool extended = frame[6] < 0x80;
                    int dataStart = extended ? 10 : 7;
                    var data = new byte[Math.Max(0, frame.Length - dataStart - 2)];
                    Array.Copy(frame, dataStart, data, 0, data.Length);
                    var fc = (KFFuncCodes)frame[6];
                    Log(string.Format("rx {0} from {1}, {2} data bytes", fc, from, data.Length));
                    Capture(KfCommsAnalyserDataArgs.DataMode.RX, frame);
                    foreach (var reply in Handle(fc, data, from))
                    {
                        var message = KfUtil.ComposeKfMessage(reply.Value, frame[0], frame[3], _rtuNumber, frame[4], frame[5], reply.Key);
                        KfUtil.AppendCRC(message);
                        _reply.Send(message, message.Length, from);
                        Capture(KfCommsAnalyserDataArgs.DataMode.TX, message);
                    }
                }
                catch (Exception e)
                {
                    if (_running)
                    {
                        Log("error: " + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// While the comms analyser is on, each frame of the link is reported to the analysing PC.
        /// </summary>
        private void Capture(KfCommsAnalyserDataArgs.DataMode mode, byte[] frame)
        {
            var analyser = _analyser;
            if (analyser == null || frame.Length > 255 || frame[6] == (byte)KFFuncCodes.COMMS_ANALYSER_DATA)
            {
                return;
            }
            var args = new KfCommsAnalyserDataArgs { Mode = mode, NumBytes = frame.Length, Data = frame };
            var message = KfUtil.ComposeKfMessage(args.ToBytes(), 0, 0, _rtuNumber, 0, 0, KFFuncCodes.COMMS_ANALYSER_DATA);
            KfUtil.AppendCRC(message);
            _udp.Send(message, message.Length, analyser);
        }

        private static KeyValuePair<KFFuncCodes, byte[]> Reply(KFFuncCodes fc, params byte[] data)
        {
            return new KeyValuePair<KFFuncCodes, byte[]>(fc, data.Length == 0 ? null : data);
        }

        private IEnumerable<KeyValuePair<KFFuncCodes, byte[]>> Handle(KFFuncCodes fc, byte[] data, IPEndPoint from)
        {
            switch (fc)
            {
                case KFFuncCodes.ReqRTUStatus:
                case KFFuncCodes.ReqRTUStatusDiscovery:
                    return new[] { Reply(KFFuncCodes.SendRTUStatus, Status()) };
                case KFFuncCodes.ColdStart:
                case KFFuncCodes.WarmStart:
                    File.WriteAllText(EnsureFolder("tmp/.restarted"), "1");
                    return new[] { Reply(KFFuncCodes.SimpleAck) };
                case KFFuncCodes.SetRTC:
                    return new[] { Reply(KFFuncCodes.SimpleAck) };
                case KFFuncCodes.ClearEventLog:
                    File.WriteAllText(Path.Combine(_root, "eventlog.txt"), "");
                    return new[] { Reply(KFFuncCodes.SimpleAck) };
                case KFFuncCodes.GetNumEvents:
                    return new[] { Reply(KFFuncCodes.SendEventNum, new byte[] { 0, 0 }.Concat(BigEndian(Events().Count, 4)).ToArray()) };
                case KFFuncCodes.GetEventsStart:
                    _eventsSent = 0;
                    return new[] { Reply(KFFuncCodes.SendEvents, EventsReply()) };
                case KFFuncCodes.GetEventsMore:
                    return new[] { Reply(KFFuncCodes.SendEvents, EventsReply()) };
                case KFFuncCodes.ReqModuleInfo:
                    return new[] { ModuleInfo(data[0], data[1]) };
                case KFFuncCodes.ReqIOValues:
                    return new[] { Reply(KFFuncCodes.SendIOValues, IoValues(data)) };
                case KFFuncCodes.ReqFileStart:
                    return new[] { StartRead(Ascii(data)) };
                case KFFuncCodes.ReqFileData:
                    return new[] { ReadData(data) };
                case KFFuncCodes.SendDataToFileStart:
                    return new[] { Reply(KFFuncCodes.AckSendDataToFileStart, StartWrite(Ascii(data))) };
                case KFFuncCodes.SendDataToFile:
                    return new[] { Reply(KFFuncCodes.AckSendDataToFile, WriteData(data)) };
                case KFFuncCodes.ActivateConfig:
                    Activate();
                    return new[] { Reply(KFFuncCodes.SimpleAck) };
                case KFFuncCodes.ReqCommsAnalyser:
                    _analyser = data.Length >= 1 && data[0] != 0 ? from : null;
                    return new[] { Reply(KFFuncCodes.SimpleAck) };
                default:
                    return new[] { Reply(KFFuncCodes.NegativeAck) };
            }
        }

        private byte[] Status()
        {
            // Firmware, clock, time zone (off), flags, RAM/flash/user flash in KB, no protocols.
            var userFlashFree = (int)Math.Min(0xFFFF, new DriveInfo(Path.GetPathRoot(Path.GetFullPath(_root))).AvailableFreeSpace / 1024 / 1024);
            return BigEndian(_firmware, 2)
                .Concat(BigEndian((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds, 4))
                .Concat(new byte[] { 0, 0, 0, 0 })
                .Concat(BigEndian(256, 2)).Concat(BigEndian(512, 2)).Concat(BigEndian(userFlashFree, 2))
                .Concat(new byte[] { 0 }).ToArray();
        }

        private List<string[]> Events()
        {
            var path = Path.Combine(_root, "eventlog.txt");
            return File.Exists(path)
                ? File.ReadAllLines(path).Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).Where(f => f.Length == 3).ToList()
                : new List<string[]>();
        }

        /// <summary>
        /// [0xD7][remaining BE16][n][n events of 40 bytes]; as many events as fit one frame.
        /// </summary>
        private byte[] EventsReply()
        {
            var events = Events();
            var batch = events.Skip(_eventsSent).Take(5).ToList();
            var reply = new byte[4 + batch.Count * EventLength];
            reply[0] = (byte)KFFuncCodes.SendEvents;
            int remaining = events.Count - _eventsSent - batch.Count;
            reply[1] = (byte)(remaining >> 8);
            reply[2] = (byte)remaining;
            reply[3] = (byte)batch.Count;
            for (int i = 0; i < batch.Count; i++)
            {
                int o = 4 + i * EventLength;
                BitConverter.GetBytes((uint)(_eventsSent + i + 1)).CopyTo(reply, o);
                BitConverter.GetBytes(uint.Parse(batch[i][0])).CopyTo(reply, o + 4);
                BitConverter.GetBytes((ushort)_rtuNumber).CopyTo(reply, o + 10);
                var name = Encoding.ASCII.GetBytes(batch[i][1]);
                Array.Copy(name, 0, reply, o + 12, Math.Min(16, name.Length));
                BitConverter.GetBytes(int.Parse(batch[i][2])).CopyTo(reply, o + 29);
                reply[o + 37] = (byte)KFData.KF_DATA_TYPE_SIGNED_LONG;
            }
            _eventsSent += batch.Count;
            return reply;
        }

        private KeyValuePair<KFFuncCodes, byte[]> ModuleInfo(byte rack, byte slot)
        {
            var path = Path.Combine(_root, "modules.txt");
            var line = File.Exists(path)
                ? File.ReadAllLines(path).Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                      .FirstOrDefault(f => f.Length >= 7 && !f[0].StartsWith("#") && byte.Parse(f[0]) == rack && byte.Parse(f[1]) == slot)
                : null;
            // An empty slot reports card 0 with no points.
            var counts = line == null ? new List<byte>() : line.Skip(2).Select(byte.Parse).ToList();
            while (counts.Count < 9)
            {
                counts.Add(0);
            }
            var reply = new List<byte> { rack, slot };
            reply.AddRange(BigEndian(1000 + rack * 100 + slot, 4));
            reply.AddRange(new byte[] { 10, 0, counts[0], 1, 0, 0, (byte)(_firmware >> 8), (byte)_firmware, 0 });
            reply.AddRange(counts.Skip(1).Take(8));
            return Reply(KFFuncCodes.SendModuleInfo, reply.ToArray());
        }

        /// <summary>
        /// [rack][slot][start][n] then per point: value (4), seconds (BE32), ms (BE16), type, flags.
        /// The stand-in's points are not wired, so each reads 0, stamped now.
        /// </summary>
        private byte[] IoValues(byte[] request)
        {
            int count = request.Length >= 4 ? request[3] : 0;
            var reply = new List<byte>(request.Take(4));
            var seconds = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            for (int i = 0; i < count; i++)
            {
                reply.AddRange(new byte[4]);
                reply.AddRange(BigEndian(seconds, 4));
                reply.AddRange(new byte[] { 0, 0, (byte)KFData.KF_DATA_TYPE_SIGNED_LONG, 0 });
            }
            return reply.ToArray();
        }

        private KeyValuePair<KFFuncCodes, byte[]> StartRead(string rtuPath)
        {
            var path = LocalPath(rtuPath);
            if (!File.Exists(path))
            {
                return Reply(KFFuncCodes.FC_ZENBERO_REQ_FILE_FILE_NOT_FOUND);
            }
            uint id = _nextFileId++;
            _files[id] = path;
            return Reply(KFFuncCodes.AckReqFileStart, BigEndian(id, 4));
        }

        /// <summary>
        /// [id][seq BE16][n][n bytes]; n = 0 when the sequence is past the end of the file.
        /// </summary>
        private KeyValuePair<KFFuncCodes, byte[]> ReadData(byte[] request)
        {
            var args = new ReqFileDataArgs();
            args.FromBytes(request);
            string path;
            if (!_files.TryGetValue(args.FileId, out path))
            {
                return Reply(KFFuncCodes.NegativeAck);
            }
            var content = File.ReadAllBytes(path);
            int offset = args.SequenceNumber * ReadChunk;
            int length = Math.Max(0, Math.Min(ReadChunk, content.Length - offset));
            var reply = BigEndian(args.FileId, 4).Concat(BigEndian(args.SequenceNumber, 2)).Concat(new[] { (byte)length }).ToList();
            reply.AddRange(content.Skip(offset).Take(length));
            return Reply(KFFuncCodes.AckReqFileData, reply.ToArray());
        }

        private byte[] StartWrite(string rtuPath)
        {
            var path = EnsureFolder(rtuPath);
            File.WriteAllBytes(path, new byte[0]);
            uint id = _nextFileId++;
            _files[id] = path;
            return BigEndian(id, 4);
        }

        /// <summary>
        /// [id][seq BE16][n][n bytes], written at seq x 220 (the program's chunk size).
        /// </summary>
        private byte[] WriteData(byte[] request)
        {
            uint id = KFGenericPacket.ToLittleEndUInt32(request, 0);
            ushort sequence = KFGenericPacket.ToLittleEndUInt16(request, 4);
            string path;
            if (_files.TryGetValue(id, out path))
            {
                using (var file = new FileStream(path, FileMode.OpenOrCreate))
                {
                    file.Position = sequence * 220L;
                    file.Write(request, 7, request[6]);
                }
            }
            return BigEndian(id, 4).Concat(BigEndian(sequence, 2)).ToArray();
        }

        /// <summary>
        /// The updater: unpacks the received usr.tgz over the root, then reports completion.
        /// </summary>
        private void Activate()
        {
            var archive = LocalPath("usr/kingfisher/var/usr.tgz");
            var feedback = EnsureFolder("usr/kingfisher/var/update.txt");
            try
            {
                using (var stream = new GZipInputStream(File.OpenRead(archive)))
                using (var tar = TarArchive.CreateInputTarArchive(stream, Encoding.UTF8))
                {
                    tar.ExtractContents(_root);
                }
                File.WriteAllText(feedback, "200 Update complete\n");
                File.WriteAllText(EnsureFolder("tmp/.restarted"), "1");
                Log("update applied from " + archive);
            }
            catch (Exception e)
            {
                File.WriteAllText(feedback, "900 " + e.Message + "\n");
            }
        }

        private static string Ascii(byte[] data)
        {
            return Encoding.ASCII.GetString(data).TrimEnd('\0');
        }

        private string LocalPath(string rtuPath)
        {
            return Path.Combine(_root, rtuPath.Replace('\\', '/').TrimStart('/'));
        }

        private string EnsureFolder(string rtuPath)
        {
            var path = LocalPath(rtuPath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        private static byte[] BigEndian(long value, int length)
        {
            var bytes = new byte[length];
            for (int i = 0; i < length; i++)
            {
                bytes[length - 1 - i] = (byte)(value >> (8 * i));
            }
            return bytes;
        }
    }
}
