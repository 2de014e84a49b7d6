/*
 * Defines the wire message layer. ProtocolAttribute ties a Message subclass to a numeric type id,
 * and FieldAttribute orders fields for automatic coding. Register scans the assembly loaded as
 * Assembly-CSharp and caches each protocol type's attributed fields, sorted by ID. Create picks
 * the registered subclass or a generic Lua-driven Message. AttachBuffer then either reads the
 * 16-byte header (type, length, source IP and an FNV-1a checksum of the body) or writes a
 * placeholder header for an outgoing message. Respond routes to Decode or Encode and then
 * OnRespond, using reflection-based auto coding, Lua calls or virtual overrides, as each message
 * is flagged.
 */
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using uLua;
using CyneTra;
using UT_Utility;

namespace VelleNo
{
    /// <summary>
    /// 自动生成协议对应类
    /// </summary>
    public class ProtocolAttribute : Attribute
    {
        private uint            m_nID;              //类型ID
        /// <summary>
        /// When true, fields marked with FieldAttribute are coded by reflection instead of through
        /// OnEncode and OnDecode.
        /// </summary>
        private bool            m_bAuto;            //使用自动编码

        /// <summary>
        /// 构造
        /// </summary>
        public ProtocolAttribute(uint id, bool bAuto)
        {
            m_nID = id;
            m_bAuto = bAuto;
        }

        /// <summary>
        /// 类型ID
        /// </summary>
        public uint ID { get { return m_nID; } }
        /// <summary>
        /// 使用自动编码
        /// </summary>
        public bool Auto { get { return m_bAuto; } }
    }
    /// <summary>
    /// 自动编码属性
    /// </summary>
    public class FieldAttribute : Attribute
    {
        /// <summary>
        /// Must equal the C# field's own name, since AutoEncode and AutoDecode look the field up
        /// with GetField by this string.
        /// </summary>
        private string          m_strName;              //名称
        /// <summary>
        /// Fields are written and read in ascending ID order, so sender and receiver must give each
        /// field the same ID.
        /// </summary>
        private int             m_nID;                  //顺序ID
        /// <summary>
        /// 构造
        /// </summary>
        public FieldAttribute(string name, int id)
        {
            m_strName = name;
            m_nID = id;
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get { return m_strName; } }
        /// <summary>
        /// 编码顺序
        /// </summary>
        public int ID { get { return m_nID; } }
    }
    /// <summary>
    /// 报文
    /// </summary>
    public class Message : ByteStream
    {
        /// <summary>
        /// Static and shared by all messages; it is filled only by Register, and until then every
        /// type id is treated as unregistered.
        /// </summary>
        private static Dictionary<uint, System.Type>                m_ResgiterTable = new Dictionary<uint, Type>();                      //类型反射表
        /// <summary>
        /// For each type id, the attributed fields sorted by ID, built once at registration so
        /// encoding does not rescan attributes.
        /// </summary>
        private static Dictionary<uint, List<FieldAttribute>>       m_MessageFields = new Dictionary<uint, List<FieldAttribute>>();         //属性排序表
        private static Type                                         fieldType = typeof(FieldAttribute);
        private static BindingFlags                                 bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;   //访问属性与字段
        /// <summary>
        /// Set from the received header, or recomputed by Encode as the total byte count including
        /// the 16-byte header.
        /// </summary>
        private int                                                 m_msgLength;        //报文大小(包括报头)
        private uint                                                m_msgType = 0;      //报文类型
        private uint                                                m_msgFrom;          //报文IP
        private uint                                                m_msgCRC;           //校验码(MsgLength以后数据)
        /// <summary>
        /// Starts true and becomes false only when a received body's checksum matches the header.
        /// </summary>
        private bool                                                m_bDiscard = true;  //校验结果
        private bool                                                m_bAuto;            //自动编解码
        private bool                                                m_bLua;             //Lua控制
        //encoder & decoder
        private Dictionary<Type, encoder> encoders = new Dictionary<Type, encoder>();
        private Dictionary<Type, decoder> decoders = new Dictionary<Type, decoder>();

        private delegate object decoder();
        private delegate void encoder(object obj);

        /// <summary>
        /// 构造
        /// </summary>
        public Message()
        {
        }

        /// <summary>
        /// 报文大小(包括报头)
        /// </summary>
        public int Length { get { return m_msgLength; } }
        /// <summary>
        /// 报文类型
        /// </summary>
        public uint Type { get { return m_msgType; } }
        /// <summary>
        /// 报文IP
        /// </summary>
        public string FromIP
        {
            get
            {
                // The setter packs the four address bytes into a uint with BitConverter and the
                // getter rebuilds the address from it; only the first four address bytes are kept,
                // so only IPv4 text round-trips.
                IPAddress ip = new IPAddress(m_msgFrom);
                return ip.ToString();
            }
            set
            {
                IPAddress ip = IPAddress.Parse(value);
                byte[] ipBytes = ip.GetAddressBytes();
                m_msgFrom = BitConverter.ToUInt32(ipBytes, 0);
            }
        }
        /// <summary>
        /// 校验码(MsgLength以后数据)
        /// </summary>
        public uint CRC { get { return m_msgCRC; } }
        /// <summary>
        /// 丢弃报文
        /// </summary>
        public bool Discard { get { return m_bDiscard; } }
        /// <summary>
        /// 是否自动编解码
        /// </summary>
        public bool AutoCode { set { m_bAuto = value; } }
        /// <summary>
        /// 是否lua控制
        /// </summary>
        public bool LuaCode { set { m_bLua = value; } }
        /// <summary>
        /// 名称
        /// </summary>
        protected string Name { get { return GetType().Name; } }

        /// <summary>
        /// 注册编码类型
        /// </summary>
        public static void Register()
        {
            // Must run before messages are created; otherwise every id misses in FindType and
            // falls back to the generic Lua path.
            System.Reflection.Assembly assembly = System.Reflection.Assembly.Load("Assembly-CSharp");
            foreach (System.Type type in assembly.GetTypes())
            {
                ProtocolAttribute regAttr = Helper.GetAttribute<ProtocolAttribute>(type, false);
                if (regAttr != null)
                {
                    Register(regAttr.ID, type);
                }
            }
        }
        /// <summary>
        /// 注册编码类型
        /// </summary>
        private static void Register(uint msgType, Type type)
        {
            // When two types claim the same id, whichever is met first is kept and later ones are
            // skipped.
            if (!m_ResgiterTable.ContainsKey(msgType))
            {
                m_ResgiterTable.Add(msgType, type);
                FieldInfo[] fields = type.GetFields(bindingFlags);
                List<FieldAttribute> fieldList = new List<FieldAttribute>();
                foreach (FieldInfo field in fields)
                {
                    object[] fieldAttrs = field.GetCustomAttributes(fieldType, false);
                    if (fieldAttrs.Length > 0)
                    {
                        // Only the first FieldAttribute on a field is used.
                        FieldAttribute fieldAttr = fieldAttrs[0] as FieldAttribute;
                        fieldList.Add(fieldAttr);
                    }
                }
                // Sorting by ID fixes the wire order regardless of declaration order; for example,
                // fields with IDs 3, 1 and 2 are coded as 1, 2, 3.
                fieldList.Sort((lhs, rhs) => { return lhs.ID.CompareTo(rhs.ID); }); //根据ID排序
                m_MessageFields.Add(msgType, fieldList);
            }
        }
        /// <summary>
        /// 查找类型
        /// </summary>
        protected static Type FindType(uint msgType)
        {
            // Unregistered ids return null, which sends Create down the Lua or generic path.
            if (m_ResgiterTable.ContainsKey(msgType))
            {
                return m_ResgiterTable[msgType];
            }
            return null;
        }
        /// <summary>
        /// 查找类型
        /// </summary>
        protected static uint FindType<T>() where T : Message, new()
        {
            System.Type type = typeof(T);
            // A linear search over all registered types; it returns 0 when T is not registered.
            foreach (uint msgType in m_ResgiterTable.Keys)
            {
                if (m_ResgiterTable[msgType] == type)
                {
                    return msgType;
                }
            }
            return 0;
        }
        /// <summary>
        /// 创建校验码
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="byteStart">数据起始</param>
        /// <param name="bytecount">数据长度</param>
        /// <param name="offset_basis">偏移基准</param>
        /// <param name="fnv_prime">编码方式</param>
        /// <returns>校验码</returns>
        public static uint GetHash(ref byte[] data, int byteStart, int bytecount, uint offset_basis = 2166136261u, uint fnv_prime = 16777619u)
        {
            // 32-bit FNV-1a: each byte is XORed in and then multiplied by the prime, wrapping on
            // overflow. A null array or an empty range returns the offset basis 2166136261
            // unchanged.
            uint hashcode = offset_basis;
            if (data != null)
            {
                int byteEnd = byteStart + bytecount;
                for (int j = byteStart; j < byteEnd; j++)
                {
                    //Fowler_Noll_Vo function
                    hashcode ^= data[j];
                    hashcode *= fnv_prime;
                }
            }
            return hashcode;
        }

        /// <summary>
        /// 获取包体长度、获取类型
        /// </summary>
        [NoToLua]
        public static void FetchLengthAndType(ref byte[] stream, int start, out int length, out uint type)
        {
            // Header layout: bytes 0 to 3 hold the type and bytes 4 to 7 the total length, decoded
            // with BitConverter in host byte order.
            type = BitConverter.ToUInt32(GetBytes(ref stream, start, 4), 0);             //取报体类型 
            length = BitConverter.ToInt32(GetBytes(ref stream, start + 4, 4), 0);        //取报体长度
        }
        /// <summary>
        /// 创建报文体
        /// </summary>
        /// <param name="msgType">报文类型</param>
        /// <param name="directLua">@deprecated 报文Message已经在LMessage中创建,此时直接交给Lua处理</param>
        /// <param name="dataBuffer">数据缓冲</param>
        public static Message Create(uint msgType, bool directLua, byte[] dataBuffer = null)
        {
            // There are three outcomes. A registered id gets its subclass. An unknown id with
            // directLua asks Lua for the message. Any other unknown id gets a generic Message
            // flagged for both auto and Lua coding.
            Type type = FindType(msgType);
            Message message = null;
            if (type == null)
            {
                #region 寻找不到类型，?AutoCode, ?LuaCode
                if (directLua)
                {
                    // Only a single returned object is accepted; a nil or non-Message result
                    // leaves message null, and null is returned.
                    object[] objs = AppBase.LuaCCall("LMessage", "Create", true, msgType);    //访问无法找到则调用LMessage创建
                    if (objs != null)
                    {
                        if (objs.Length == 1)
                        {
                            message = objs[0] as Message;   //可以找到该类型返回存在，否则返回nil //对应lua
                        }
                    }
                }
                else
                {
                    //当前Message的创建方式
                    message = new Message();
                    message.AutoCode = true;
                    message.LuaCode = true;
                }
                #endregion
            }
            else
            {
                #region 寻找到相应类型
                // The registered type needs a public parameterless constructor for
                // Activator.CreateInstance; its coding mode comes from its ProtocolAttribute, and
                // it is never Lua-driven.
                message = Activator.CreateInstance(type) as Message;
                ProtocolAttribute regAttr = Helper.GetAttribute<ProtocolAttribute>(type, false);
                message.m_bAuto = regAttr.Auto;
                message.m_bLua = false;
                #endregion
            }
            if (message != null)
            {
                message.AttachBuffer(msgType, dataBuffer);
            }
            return message;
        }
        /// <summary>
        /// 创建报文体
        /// </summary>
        /// <param name="dataBuffer">数据缓冲</param>
        public static T Create<T>(byte[] dataBuffer = null) where T : Message, new()
        {
            uint msgType = FindType<T>();
            // If T is unregistered, id 0 gives a generic Message, and the cast to T then returns
            // null unless T is Message itself.
            return Create(msgType, false, dataBuffer) as T;
        }
        /// <summary>
        /// 空消息
        /// </summary>
        public static Message CreateEmpty(uint type)
        {
            // Auto with Lua left false, so the reflection codecs are built, and a null buffer
            // leaves it in write mode with a bare 16-byte header.
            Message message = new Message();
            message.m_bAuto = true;
            message.AttachBuffer(type, null);
            return message;
        }
        /// <summary>
        /// 挂接数据
        /// </summary>
        private void AttachBuffer(uint msgType, byte[] dataBuffer)
        {
            #region 预处理
            // The codec tables are needed only by AutoEncode and AutoDecode, which run locally
            // only for auto messages that are not Lua-driven.
            if (!m_bLua && m_bAuto)
            {
                RegisterCode();
            }
            Create(dataBuffer);
            #endregion
            // In read mode the header is taken from the received bytes; in write mode a
            // placeholder header is written for Encode to overwrite.
            if (isRead)
            {
                #region 报文流里的读取的报文头
                m_msgType = ReadUInt();
                m_msgLength = ReadInt();
                m_msgFrom = ReadUInt();
                m_msgCRC = ReadUInt();
                // The checksum covers everything after the first 16 bytes of the actual buffer;
                // for a 40-byte buffer that is bytes 16 to 39.
                uint checkCRC = GetHash(ref dataBuffer, 16, dataBuffer.Length - 16);
                m_bDiscard = checkCRC != m_msgCRC;
                if (m_bDiscard)
                {
                    Debugger.LogError("报文[{0}]校验失败,即将丢弃!", Name);
                }
                #endregion
            }
            else
            {
                #region 直接赋值报文头
                // Outgoing messages start with length 16, the header alone; Encode later rewrites
                // the length, source and checksum.
                m_bDiscard = true;
                m_msgLength = 16;
                m_msgType = msgType;
                WriteUInt(m_msgType);
                WriteInt(m_msgLength);
                WriteUInt(m_msgFrom);
                WriteUInt(m_msgCRC);
                #endregion
            }
        }
        private void RegisterCode()
        {
            #region decoder
            // Both tables are cleared first because Dictionary.Add throws on a duplicate key if
            // RegisterCode runs again on the same instance.
            decoders.Clear();
            // Each decoder reads the next value from the stream; a field type not listed here,
            // such as an enum or an array other than byte[], is logged as unreadable and skipped.
            decoders.Add(typeof(bool), () => { return ReadBoolean(); });
            decoders.Add(typeof(byte), () => { return ReadByte(); });
            decoders.Add(typeof(sbyte), () => { return ReadSByte(); });
            decoders.Add(typeof(short), () => { return ReadShort(); });
            decoders.Add(typeof(ushort), () => { return ReadUShort(); });
            decoders.Add(typeof(int), () => { return ReadInt(); });
            decoders.Add(typeof(uint), () => { return ReadUInt(); });
            decoders.Add(typeof(long), () => { return ReadLong(); });
            decoders.Add(typeof(ulong), () => { return ReadULong(); });
            decoders.Add(typeof(float), () => { return ReadFloat(); });
            decoders.Add(typeof(double), () => { return ReadDouble(); });
            decoders.Add(typeof(string), () => { return ReadString(); });
            decoders.Add(typeof(byte[]), () => { return ReadBytes(); });
            #endregion
            #region encoder
            encoders.Clear();
            encoders.Add(typeof(bool), (obj) => { WriteBoolean((bool)obj); });
            encoders.Add(typeof(byte), (obj) => { WriteByte((byte)obj); });
            encoders.Add(typeof(sbyte), (obj) => { WriteSByte((sbyte)obj); });
            encoders.Add(typeof(short), (obj) => { WriteShort((short)obj); });
            encoders.Add(typeof(ushort), (obj) => { WriteUShort((ushort)obj); });
            encoders.Add(typeof(int), (obj) => { WriteInt((int)obj); });
            encoders.Add(typeof(uint), (obj) => { WriteUInt((uint)obj); });
            encoders.Add(typeof(long), (obj) => { WriteLong((long)obj); });
            encoders.Add(typeof(ulong), (obj) => { WriteULong((ulong)obj); });
            encoders.Add(typeof(float), (obj) => { WriteFloat((float)obj); });
            encoders.Add(typeof(double), (obj) => { WriteDouble((double)obj); });
            encoders.Add(typeof(string), (obj) => { WriteString((string)obj); });
            encoders.Add(typeof(byte[]), (obj) => { WriteBytes((byte[])obj); });
            #endregion
        }

        #region Metadata
        /// <summary>
        /// 元数据
        /// </summary>
        protected class Metadata
        {
            public string type;
            public string name;
            public object value;
        }
        #endregion
        #region Helper
        /// <summary>
        /// 交给Lua
        /// </summary>
        protected void InvokeLua(string fucName, params object[] args)
        {
            // Lua receives the class name, this message and the function name, followed by the
            // caller's arguments.
            object[] poolArgs = new object[args.Length + 3];
            poolArgs[0] = GetType().Name;
            poolArgs[1] = this;
            poolArgs[2] = fucName;
            for (int i = 0; i < args.Length; ++i)
            {
                poolArgs[i + 3] = args[i];
            }
            //根据类的类型调用Lua，如：LMessage
            AppBase.InvokeLua("InvokeLua", false, poolArgs);
        }
        #endregion

        /// <summary>
        /// 发送
        /// </summary>
        [NoToLua]
        public void Send(Client client)
        {
            if (client != null)
            {
                // Client.IP must already hold an address; before Connect it is null, and
                // IPAddress.Parse throws on null.
                FromIP = client.IP; 
                // Respond(false) encodes the body and header and runs OnRespond before the bytes
                // are taken.
                Respond(false);
                client.Send(ToBytes());
                Close();
            }
        }
        /// <summary>
        /// 自动编码
        /// </summary>
        private void AutoEncode()
        {
            List<FieldAttribute> attrList;
            if (m_MessageFields.TryGetValue(m_msgType, out attrList))
            {
                // The type is fetched from the registry because the field list only holds names; a
                // name that matches no field leaves GetField returning null.
                Type type = m_ResgiterTable[m_msgType];
                foreach (FieldAttribute fieldAttr in attrList)
                {
                    FieldInfo field = type.GetField(fieldAttr.Name, bindingFlags);
                    encoder c;
                    #region Eecode
                    if (encoders.TryGetValue(field.FieldType, out c))   //尝试获取表中编码
                    {
                        object value = field.GetValue(this);
                        // Values are written in ascending ID order straight after the header.
                        c(value);                                       //根据类型来编码
                    }
                    else
                    {
                        Debugger.LogError("当前字段[{0}]无法解析,类型:{1}", fieldAttr.Name, field.FieldType.Name);
                    }
                    #endregion
                }
            }
            else
            {
                Debugger.LogWarning("当前编码报文[{0}]或许为空包", m_msgType);
            }
        }
        /// <summary>
        /// 编码
        /// </summary>
        [NoToLua]
        public void Encode()
        {
            #region 编码报文体
            if (m_bAuto)
            {
                if (m_bLua)
                {
                    InvokeLua("AutoEncode");
                }
                else
                {
                    AutoEncode();
                }
            }
            else if (m_bLua)
            {
                InvokeLua("OnEncode");
            }
            else
            {
                OnEncode();
            }
            #endregion
            #region 报文头部编码
            // The bytes include the placeholder header, so the length counts the header too. With
            // a 24-byte body, m_msgLength is 40 and the checksum covers bytes 16 to 39. Because
            // the four header values are fixed-size, they are rewritten in place at the start
            // without moving the body, and the stream is returned to the end.
            byte[] m_msgFullData = ToBytes();
            m_msgLength = m_msgFullData.Length;
            Seek(0, SeekOrigin.Begin);
            m_msgCRC = GetHash(ref m_msgFullData, 16, m_msgLength - 16);                                     //评估读取长度---判断对方是否有修改过数据
            WriteUInt(m_msgType);
            WriteInt(m_msgLength);
            WriteUInt(m_msgFrom);
            WriteUInt(m_msgCRC);
            Seek(0, SeekOrigin.End);
            #endregion
        }
        /// <summary>
        /// 自动解码
        /// </summary>
        private void AutoDecode()
        {
            List<FieldAttribute> attrList;
            if (m_MessageFields.TryGetValue(m_msgType, out attrList))
            {
                Type type = m_ResgiterTable[m_msgType];
                foreach (FieldAttribute fieldAttr in attrList)
                {
                    FieldInfo field = type.GetField(fieldAttr.Name, bindingFlags);
                    decoder d;
                    #region Decode
                    if (decoders.TryGetValue(field.FieldType, out d))   //尝试获取表中编码
                    {
                        // Values must be read in the same order the sender wrote them; the fields
                        // are sorted by ID, so matching IDs keep both sides aligned.
                        object value = d();
                        field.SetValue(this, value);                    //根据类型来解码
                    }
                    else
                    {
                        Debugger.LogError("当前字段[{0}]无法解析,类型:{1}", fieldAttr.Name, field.FieldType.Name);
                    }
                    #endregion
                }
            }
            else
            {
                Debugger.LogWarning("当前解码报文[{0}]或许为空包", m_msgType);
            }
        }
        /// <summary>
        /// 解码
        /// </summary>
        [NoToLua]
        public void Decode()
        {
            // Uses the same three-way choice as Encode, so a message decodes along the same route
            // it would encode.
            if (m_bAuto)
            {
                if (m_bLua)
                {
                    InvokeLua("AutoDecode");
                }
                else
                {
                    AutoDecode();
                }
            }
            else if (m_bLua)
            {
                InvokeLua("OnDecode");
            }
            else
            {
                OnDecode();
            }
        }
        /// <summary>
        /// 编解码
        /// </summary>
        [NoToLua]
        public void Respond(bool isRecv)
        {
            Message message = this;
            bool visited = false;
            // For a received generic Lua message, Lua builds the concrete message for this type
            // id, and that message gets this one's bytes and is decoded instead. If Lua returns
            // nil, nothing is decoded; if the call fails or returns some other count, this message
            // is used as is.
            if (isRecv && m_bLua)
            {
                object[] objs = AppBase.LuaCCall("LMessage", "Create", true, Type);     //消息分发时去寻找注册类型           //对应LMessage 
                if (objs != null)
                {
                    if (objs.Length == 1)
                    {
                        message = objs[0] as Message;
                        if (message == null)
                        {
                            Debugger.Log("<color=#ff0000>尚未定义协议号为<color=#00ff00>【{0}】</color>的报文</color>", Type);
                        }
                        else
                        {
                            visited = true;
                            message.AttachBuffer(Type, dataBuffer);
                        }
                    }
                }
            }
            if (message != null)
            {
                if (isRecv)
                {
                    message.Decode();
                }
                else
                {
                    message.Encode();
                }
                // This message's Lua flag, not the substitute's, chooses between Lua's OnRespond
                // and the virtual override.
                if (m_bLua)
                {
                    message.InvokeLua("OnRespond", isRecv);     //交给lua处理
                }
                else
                {
                    message.OnRespond(isRecv);
                }
                if (visited)
                {
                    // Only the substitute built here is closed; the original is closed by its
                    // caller, Dispatcher.Dispath or Send.
                    message.Close();
                }
            }
        }
        #region Event
        /// <summary>
        /// 编码
        /// </summary>
        protected virtual void OnEncode()
        {
        }
        /// <summary>
        /// 解码
        /// </summary>
        protected virtual void OnDecode()
        {
        }
        /// <summary>
        /// 响应 接收 
        /// true -- 接收报文, false -- 发送报文
        /// </summary>
        protected virtual void OnRespond(bool isRecv)
        {
        }
        #endregion
    }
}
