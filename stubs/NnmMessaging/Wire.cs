// Stand-in for the maker's NnmMessaging library: the message base, the opcodes and the frame
// codec. A frame is opcode (2 bytes), message id (4), payload length (4), then the payload, which
// is the message's public properties as UTF-8 XML (this stand-in's own plain encoding).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace NnmMessaging
{
    public enum NtiOpCodes : short
    {
        NNM_ACK = 1, NNM_NAK, NNM_PING, NNM_PONG, NNM_NTI_INFO_REQ, NNM_NTI_INFO_RESP,
        NNM_LOGIN_REQUEST, NNM_LOGIN_RESPONSE, NNM_FILE_GET, NNM_FILE_DATA, NNM_FILE_PUT,
        NNM_REBOOT_REQUEST, NNM_AIR_LOGGER_CLEAR, NNM_SWITCH_CONTROLLER_REQUEST, NNM_SAC_QUERY_CALL_IS_PERMITTED,

        // reboot, configuration, network, firmware: 20-29
        NNM_XRT_CONFIG_SAVE = 20, NNM_XRT_CONFIG_SAVE_RESP = 21, NNM_FIRMWARE_BLOCK = 22,

        // settings and site control windows: 40-59
        NNM_DATE_TIME_GET = 40, NNM_DATE_TIME_DATA, NNM_DATE_TIME_SET,

        NNM_XRT_CHALLENGE_CONNECT = 100, NNM_XRT_CHALLENGE_REQUEST, NNM_XRT_CHALLENGE_ANSWER,
        NNM_XRT_CHALLENGE_RESPONSE, NNM_XRT_ACCESS_REQUEST, NNM_XRT_ACCESS_RESPONSE,
        NNM_XRT_LOGIN_REQUEST_I18N, NNM_XRT_USER_ROLES_SAVE
    }

    public class NtiMsgId
    {
        public byte[] val = new byte[4];
    }

    public class NtiNetMsg
    {
        private static readonly ConcurrentDictionary<Type, XmlSerializer> serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        protected NtiNetMsg(NtiOpCodes opCode)
        {
            OpCode = (short)opCode;
        }

        [XmlIgnore]
        public short OpCode { get; }

        [XmlIgnore]
        public NtiMsgId MessageId { get; set; } = new NtiMsgId();

        public static XmlSerializer SerializerOf(Type type)
        {
            return serializers.GetOrAdd(type, t => new XmlSerializer(t));
        }

        public static string ToXml(object value)
        {
            using (StringWriter w = new StringWriter())
            {
                SerializerOf(value.GetType()).Serialize(w, value);
                return w.ToString();
            }
        }

        public static T FromXml<T>(string xml)
        {
            using (StringReader r = new StringReader(xml))
            {
                return (T)SerializerOf(typeof(T)).Deserialize(r);
            }
        }

        public byte[] ToFrame()
        {
            byte[] payload = Encoding.UTF8.GetBytes(ToXml(this));
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(OpCode);
            w.Write(MessageId.val, 0, 4);
            w.Write(payload.Length);
            w.Write(payload);
            return ms.ToArray();
        }
    }
}

namespace NnmMessaging.Connections
{
    /// <summary>Turns a received frame into the message class registered for its opcode.</summary>
    public class NtiNetMsgBuilder
    {
        private readonly Dictionary<short, Type> types = new Dictionary<short, Type>();

        public NtiNetMsgBuilder()
        {
            // Every common message of this library; the XRT-only ones (NNM_XRT_*) are added by the
            // XRT builder.
            foreach (Type t in typeof(NtiNetMsg).Assembly.GetTypes())
            {
                if (t.IsSubclassOf(typeof(NtiNetMsg)) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    NtiNetMsg m = (NtiNetMsg)Activator.CreateInstance(t);
                    if (m.OpCode < (short)NtiOpCodes.NNM_XRT_CHALLENGE_CONNECT)
                    {
                        types[m.OpCode] = t;
                    }
                }
            }
        }

        public bool IsI18N { get; set; }

        public void Register(params Type[] msgTypes)
        {
            foreach (Type t in msgTypes)
            {
                types[((NtiNetMsg)Activator.CreateInstance(t)).OpCode] = t;
            }
        }

        /// <summary>Reads one frame; null at the end of the stream.</summary>
        public NtiNetMsg ReadFrame(Stream s)
        {
            byte[] head = ReadExactly(s, 10);
            if (head == null)
            {
                return null;
            }
            short opCode = BitConverter.ToInt16(head, 0);
            byte[] payload = ReadExactly(s, BitConverter.ToInt32(head, 6));
            if (payload == null)
            {
                return null;
            }
            if (!types.TryGetValue(opCode, out Type type))
            {
                throw new InvalidDataException("Unknown opcode " + opCode);
            }
            NtiNetMsg msg = (NtiNetMsg)NtiNetMsg.SerializerOf(type).Deserialize(new StringReader(Encoding.UTF8.GetString(payload)));
            Array.Copy(head, 2, msg.MessageId.val, 0, 4);
            return msg;
        }

        private static byte[] ReadExactly(Stream s, int count)
        {
            byte[] buf = new byte[count];
            int got = 0;
            while (got < count)
            {
                int n = s.Read(buf, got, count - got);
                if (n <= 0)
                {
                    return null;
                }
                got += n;
            }
            return buf;
        }
    }
}
