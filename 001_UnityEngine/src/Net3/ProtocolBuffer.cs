/*
 * A schema-driven binary codec that turns Hashtable and ArrayList trees into bytes and back.
 * onInit parses JSON into packages, messages and fields and registers each message by id and full
 * name in the shared singleton. afterLoadPackages then links parent messages and user-typed fields
 * by id. encode writes the message id, then the body: parent fields first, required fields in
 * order and, when optionals exist, a presence bitmask followed by the optionals found. decode
 * reads a body in the same order, so both sides must share the same loaded schema.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Text;

namespace Net3{
#region base define
/// <summary>
/// Key kinds for a field's container levels. The codecs treat TYPE_REPEATED as an array and any
/// other nonzero value as a hash; TYPE_INT_HASH keys are written as 7-bit int64 and other keys as
/// strings.
/// </summary>
public class PB_KeyType
{
    public const int TYPE_NONE = 0;
    public const int TYPE_INT_HASH = 1; // hashtable 的 key是 int类型
    public const int TYPE_STR_HASH = 2; // hashtable 的 key是 string类型
    public const int TYPE_REPEATED = 3; // 是一个数组
}

/// <summary>
/// One schema field. m_id is also its 1-based slot when the value collection is a list, and
/// afterLoadPackages fills m_userMsg from m_userMsgId.
/// </summary>
public class PB_Field
{
    public PB_Message m_msg;
    public int m_id;
    public string m_name;
    public bool m_isOptional = false;
    public int m_keyType1 = 0; // 0-不是array或hashtable 2.1-表示1层是Array 2.2-表示1层hash  3.1-表示两层Array 3.2-表示2层Hash 3.3-表示1层Array 2层Hash 3.4-表示1层Hash 2层Array
    public int m_keyType2 = 0; // 0.0-不是array或hashtable 3.1-2层array 3.2-2层hash  3.3-1层array 2层hash 3.4-1层hash 2层array
    public PB_FieldType m_type;
    public int m_userMsgId;// 只有类型是type_user的才会有
    public PB_Message m_userMsg;
    public PB_Field(PB_Message msg, int id, string name, bool isoptional, int keytype1, int keytype2, PB_FieldType xtype, int userMsgId)
    {
        m_msg = msg;
        m_id = id;
        m_name = name;
        m_isOptional = isoptional;
        m_keyType1 = keytype1;
        m_keyType2 = keytype2;
        m_type = xtype;
        m_userMsgId = userMsgId;
    }
}

// 消息
public class PB_Message
{
    const int MAX_FIELD_NUM = 255;
    PB_MessagePkg m_pkg = null;
    int m_parentId = 0;
    PB_Message m_parent = null;
    int m_id = 0;
    string m_name;
    string m_fullName;
    bool m_isArrayList;
    List<PB_Field> m_fields = new List<PB_Field>(); // 成员 数量最大256个
    List<PB_Field> m_requiredFields = new List<PB_Field>();
    List<PB_Field> m_optionalFields = new List<PB_Field>();
    int m_optionalNum = 0;
    public PB_Message(PB_MessagePkg pkg, int parentId, int id, string name, bool isArr)
    {
        m_pkg = pkg;
        m_parentId = parentId;
        m_id = id;
        m_name = name;
        m_isArrayList = isArr;
        // Names starting with "C2" keep the bare name as their full name; others get the package
        // prefix, so package "login" with message "Req" gives "login.Req".
        if (m_name.IndexOf("C2") == 0)
        {
            m_fullName = m_name;
        }else{
            m_fullName = pkg.m_name + "." + m_name;
        }
    }
    /// <summary>
    /// Fields keep load order, and that order is the wire order. An optional's index in
    /// m_optionalFields is its bit in the presence mask.
    /// </summary>
    public void addFiled(PB_Field pb_field)
    {


        m_fields.Add(pb_field);
        if (pb_field.m_isOptional)
        {
            m_optionalNum++;
            m_optionalFields.Add(pb_field);
        }
        else
        {
            m_requiredFields.Add(pb_field);
        }
    }
    /// <summary>
    /// Follows the m_parent links, which are set only by afterLoadPackages.
    /// </summary>
    public PB_Message getRoot()
    {
        if (m_parent == null)
        {
            return this;
        }
        return m_parent.getRoot();
    }
    public int getId()
    {
        return m_id;
    }
    public int getParentId()
    {
        return m_parentId;
    }
    public void setParent(PB_Message parent)
    {
        m_parent = parent;
    }
    public PB_Message getParent()
    {
        return m_parent;
    }
    public PB_MessagePkg getPackage()
    {
        return m_pkg;
    }
    public string getName()
    {
        return m_name;
    }
    public string getFullName()
    {
        return m_fullName;
    }
    public bool isArrayList()
    {
        return m_isArrayList;
    }
    public List<PB_Field> getFields()
    {
        return m_fields;
    }
    public List<PB_Field> getRequiredFields()
    {
        return m_requiredFields;
    }
    public List<PB_Field> getOptionalFields()
    {
        return m_optionalFields;
    }
    public int getOptionalNum()
    {
        return m_optionalNum;
    }
    public int getMaskSize()
    {
        // One bit per optional field, rounded up to whole bytes: 9 optionals give 1 + 1 = 2 bytes,
        // and 0 give 0.
        int size = m_optionalNum>>3;
        if((m_optionalNum&7)!=0)
        {
            size ++;
        }
        return size;
    }
}

// 消息包，一个文件一个包
public class PB_MessagePkg
{
    string m_filePath;
    public string m_name;
    Dictionary<string, PB_Message> m_name2msg = new Dictionary<string, PB_Message>();
    public PB_MessagePkg(string path, string name)
    {
        m_filePath = path;
        m_name = name;
    }
    public string getFilePath()
    {
        return m_filePath;
    }
    public string getName()
    {
        return m_name;
    }
    public void addMessage(PB_Message msg)
    {
        // A message with the same name replaces the earlier one in this package.
        m_name2msg[msg.getName()] = msg;
    }
    public PB_Message getMessage(string msgName)
    {
        PB_Message msg = null;
        if (m_name2msg.TryGetValue(msgName, out msg))
        {
            return msg;
        }
        return null;
    }
}
#endregion

//--------------------------------------------------------------
// TestProtocolBuffer
// 功能：协议的解析和构建
//
//---------------------------------------------------------------------------
public class TestProtocolBuffer{
    #region variable
    /// <summary>
    /// The single shared registry, filled by onInit and returned by instance().
    /// </summary>
    static TestProtocolBuffer _self = new TestProtocolBuffer();
    public static int VERSION = 0;// 协议编译器的版本号
    Dictionary<string, PB_MessagePkg> m_name2pkg = new Dictionary<string, PB_MessagePkg>();
    Dictionary<string, PB_Message> m_fullname2msg = new Dictionary<string, PB_Message>();// 消息完整名字到消息对象
    List<PB_Message> m_id2msg = new List<PB_Message>(); // 消息ID到消息对象
    #endregion

    public TestProtocolBuffer(){
        // Slot 0 stays null, so id 0 never resolves to a message and a parent id of 0 means no
        // parent.
        m_id2msg.Add(null);
    }
    void encodeValue(BinaryWriterEx pack, PB_Field field, object obj, int depth)
    {

        // A null value throws here, before any type is checked.
        string strvalue = obj.ToString();
        switch (field.m_type)
        {
            case PB_FieldType.type_bool:
                pack.Write(bool.Parse(strvalue));
                break;
            case PB_FieldType.type_int8:
                // Written as a char in the writer's UTF-8 encoding: -1 becomes char 0xFFFF, and
                // decodeValue's cast to short turns it back into -1.
                pack.Write((char)int.Parse(strvalue));
                break;
            case PB_FieldType.type_uint8:
                pack.Write(byte.Parse(strvalue));
                break;
            case PB_FieldType.type_uint:
                // Write7BitInt throws for negative values and for values above 268435455.
                pack.Write7BitInt(int.Parse(strvalue));
                break;
            case PB_FieldType.type_int:
                pack.Write7BitInt64(int.Parse(strvalue));
                break;
            case PB_FieldType.type_long:
                pack.Write7BitInt64(long.Parse(strvalue));
                break;
            case PB_FieldType.type_float00:
                // Stored as hundredths: "1.25" writes 125 and decodes as 1.25f. The cast
                // truncates, so "1.255" also writes 125.
                pack.Write7BitInt64((long)(decimal.Parse(strvalue, System.Globalization.NumberStyles.Float)*100));
                break;
            case PB_FieldType.type_string:
                pack.Write(strvalue);
                break;
            case PB_FieldType.type_bytes:
                // A 7-bit length prefix, then the raw bytes; decodeValue reads the same pair.
                pack.Write7BitInt((obj as byte[]).Length);
                pack.Write(obj as byte[]);
                break;
            case PB_FieldType.type_user:
                // Nested messages are written without an id, and field.m_userMsg must already have
                // been resolved by afterLoadPackages.
                encodeMessage(pack, field.m_userMsg, obj as ICollection, depth + 1);
                break;
            case PB_FieldType.type_int16:
                pack.Write(short.Parse(strvalue));
                break;
            case PB_FieldType.type_uint16:
                pack.Write(ushort.Parse(strvalue));
                break;
            case PB_FieldType.type_int32:
                pack.Write(int.Parse(strvalue));
                break;
            case PB_FieldType.type_uint32:
                pack.Write(uint.Parse(strvalue));
                break;
            case PB_FieldType.type_int64:
                pack.Write(long.Parse(strvalue));
                break;
            case PB_FieldType.type_uint64:
                pack.Write(ulong.Parse(strvalue));
                break;
            case PB_FieldType.type_float:
                pack.Write(float.Parse(strvalue));
                break;
            case PB_FieldType.type_double:
                pack.Write(double.Parse(strvalue));
                break;
            default:
                // Nothing is written for an unknown type, and decodeValue likewise reads nothing
                // for it.
                Log.LogError("depth={0}, msg={1},keyname={2}, field type={3}, not support!", depth, field.m_msg.getName(), field.m_name, field.m_type);
                break;
        }
    }
    object decodeValue(TestBinaryReaderEx pack, PB_Field field)
    {
        switch (field.m_type)
        {
            case PB_FieldType.type_bool:
                return pack.ReadBoolean();
            case PB_FieldType.type_int8:
                return (int)(short)pack.ReadChar();
            case PB_FieldType.type_uint8:
                return (int)pack.ReadByte();
            case PB_FieldType.type_uint:
                return pack.Read7BitInt();
            case PB_FieldType.type_int:
                // type_int was written as a 7-bit int64, so the value read is narrowed back to
                // int.
                return (int)pack.Read7BitInt64();
            case PB_FieldType.type_long:
                return (long)pack.Read7BitInt64();
            case PB_FieldType.type_float00:
                return (float)pack.Read7BitInt64()/100.0f;
            case PB_FieldType.type_string:
                return pack.ReadString();
            case PB_FieldType.type_bytes:
                return pack.ReadBytes(pack.Read7BitInt());
            case PB_FieldType.type_user:
                // Gives a Hashtable or an ArrayList, depending on the kind of the nested message's
                // root ancestor.
                return decodeMessage(pack, field.m_userMsg, 0);
            case PB_FieldType.type_int16:
                return pack.ReadInt16();
            case PB_FieldType.type_uint16:
                return pack.ReadUInt16();
            case PB_FieldType.type_int32:
                return pack.ReadInt32();
            case PB_FieldType.type_uint32:
                return pack.ReadUInt32();
            case PB_FieldType.type_int64:
                return pack.ReadInt64();
            case PB_FieldType.type_uint64:
                return pack.ReadUInt64();
            case PB_FieldType.type_float:
                return pack.ReadSingle();
            case PB_FieldType.type_double:
                return pack.ReadDouble();
            default:
                Log.LogError("msg={0},keyname={1}, field type={2}, not support!", field.m_msg.getName(), field.m_name, field.m_type);
                break;
        }
        return null;
    }
    void encodeArray(BinaryWriterEx pack, PB_Field field, IList list, int depth, int keydepth)
    {
        if (list == null)
        {
            string keyname = field.m_name;
            Log.LogError("depth={0}, msg={1}, keyname={2}, obj={3}, field is repeated, but not a ArrayList", depth, field.m_msg.getName(), keyname, list);
            return;
        }
        int num = list.Count;
        // The count is a 7-bit int, so arrays with more than 268435455 elements throw.
        pack.Write7BitInt(num);

        foreach (object obj in list)
        {
            // Only the first level can nest. At keydepth 1 with a second key type, each element is
            // itself an array or hash; deeper levels and fields without m_keyType2 hold plain
            // values.
            if (keydepth == 1 && field.m_keyType2 == PB_KeyType.TYPE_REPEATED)
            {
                encodeArray(pack, field, obj as IList, depth + 1, keydepth + 1);
            }
            else if (keydepth == 1 && field.m_keyType2 > PB_KeyType.TYPE_NONE)
            {
                encodeHash(pack, field, obj as IDictionary, depth + 1, keydepth + 1);
            }
            else
            {
                encodeValue(pack, field, obj, depth);
            }
        }
    }
    ArrayList decodeArray(TestBinaryReaderEx pack, PB_Field field, int keydepth)
    {
        object obj;
        int num = pack.Read7BitInt();
        long remaining = pack.BaseStream.Length - pack.BaseStream.Position;
        // Capacity is capped by the bytes left, so a corrupt count cannot preallocate a huge list.
        // A count of 1000000 with 20 bytes left starts at capacity 20, and reading past the end
        // throws, which decode catches.
        ArrayList list = new ArrayList((int)Math.Min((long)num, remaining));
        for (int i = 0; i < num; i++)
        {
            if (keydepth == 1 && field.m_keyType2 == PB_KeyType.TYPE_REPEATED)
            {
                obj = decodeArray(pack, field, keydepth + 1);
            }
            else if (keydepth == 1 && field.m_keyType2 > PB_KeyType.TYPE_NONE)
            {
                obj = decodeHash(pack, field, keydepth + 1);
            }
            else
            {
                obj = decodeValue(pack, field);
            }
            list.Add(obj);
        }
        return list;
    }
    void encodeHash(BinaryWriterEx pack, PB_Field field, IDictionary ht, int depth, int keydepth)
    {
        string keyname = field.m_name;
        if (ht == null)
        {
            Log.LogError("depth={0}, msg={1}, keyname={2}, field is inthash, but not a Hashtable", depth, field.m_msg.getName(), keyname);
            return;
        }
        // The first level uses m_keyType1 and the nested level m_keyType2 to choose between int
        // and string keys.
        int keytype = (keydepth==1) ? field.m_keyType1 : field.m_keyType2;
        long k = 0;
        short hashSize = (short)ht.Count;
        // The count takes 2 bytes and decodeHash reads it as ushort: 40000 is written as short
        // -25536 and reads back as 40000, while counts over 65535 keep only their low 16 bits.
        pack.Write(hashSize);
        foreach (DictionaryEntry field2 in ht)
        {
            // 不管是数组或inthash的key，全转为long
            if (keytype == PB_KeyType.TYPE_INT_HASH)
            {
                if (!long.TryParse(field2.Key.ToString(), out k))
                {
                    Log.LogError("depth={0}, msg={1}, keyname={2}, field is inthash, but found a key={3} not int", depth, field.m_msg.getName(), keyname, field2.Key);
                    // The count is already written, so the encode cannot go on without this entry.
                    throw new InvalidDataException("int hash key not int: " + field2.Key);
                }
                pack.Write7BitInt64(k);
            }
            else
            {
                // Keys that are not int-hash keys are written as their ToString text.
                pack.Write(field2.Key.ToString());
            }
            if (keydepth == 1 && field.m_keyType2 == PB_KeyType.TYPE_REPEATED)
            {
                encodeArray(pack, field, field2.Value as IList, depth + 1, keydepth + 1);
            }
            else if (keydepth == 1 && field.m_keyType2 > PB_KeyType.TYPE_NONE)
            {
                encodeHash(pack, field, field2.Value as IDictionary, depth + 1, keydepth + 1);
            }
            else
            {
                encodeValue(pack, field, field2.Value, depth);
            }
        }
    }
    Hashtable decodeHash(TestBinaryReaderEx pack, PB_Field field, int keydepth)
    {
        object obj7;
        object obj8;
        int keytype = (keydepth == 1) ? field.m_keyType1 : field.m_keyType2;
        ushort num = (ushort)pack.ReadUInt16();
        Hashtable hashtable = new Hashtable();
        for (int i = 0; i < num; i++)
        {
            if (keytype == PB_KeyType.TYPE_INT_HASH)
            {
                // Int-hash keys come back as boxed long, not int, whatever type they were encoded
                // from.
                obj7 = pack.Read7BitInt64();
            }
            else
            {
                obj7 = pack.ReadString();
            }
            if (keydepth == 1 && field.m_keyType2 == PB_KeyType.TYPE_REPEATED)
            {
                obj8 = decodeArray(pack, field, keydepth + 1);
            }
            else if (keydepth == 1 && field.m_keyType2 > PB_KeyType.TYPE_NONE)
            {
                obj8 = decodeHash(pack, field, keydepth + 1);
            }
            else
            {
                obj8 = decodeValue(pack, field);
            }
            // A repeated key overwrites the earlier value.
            hashtable[obj7] = obj8;
        }
        return hashtable;
    }
    bool encodeField(BinaryWriterEx pack, PB_Field field, ICollection icl, int depth)
    {
        // The value collection is either a dictionary keyed by field name or a list indexed by
        // field id.
        IDictionary dict = icl as IDictionary;
        IList arr = icl as IList;
        object obj;
        bool is_inddict = false;
        string keyname = field.m_name;
        if (dict != null)
        {
            is_inddict = dict.Contains(keyname);
        }
        else if (arr != null)
        {
            // List slots are 1-based by field id: id 3 is present when the list has at least 3
            // items, and its value is arr[2].
            is_inddict = field.m_id <= arr.Count;
        }
        if (!is_inddict)
        {
            if (!field.m_isOptional)
            {
                Log.LogError("depth={0}, msg={1}, keyname={2}, id={3}, field is required, but not found!", depth, field.m_msg.getName(), keyname, field.m_id);
            }
            // A missing field writes nothing. For an optional, the caller leaves its mask bit
            // clear; for a required field, the log is the only trace.
            return false;
        }

        if (dict != null)
        {
            obj = dict[keyname];
        }
        else
        {
            obj = arr[field.m_id-1];
        }

        // m_keyType1 chooses the outer shape: an array, a hash or a single value.
        if (field.m_keyType1 == PB_KeyType.TYPE_REPEATED)
        {
            encodeArray(pack, field, obj as IList, depth + 1, 1);
        }
        else if (field.m_keyType1 > PB_KeyType.TYPE_NONE)
        {
            encodeHash(pack, field, obj as IDictionary, depth + 1, 1);
        }
        else
        {
            encodeValue(pack, field, obj, depth);
        }
        return true;
    }
    void decodeField(TestBinaryReaderEx pack, PB_Field field, ICollection ht)
    {
        object obj;
        if (field.m_keyType1 == PB_KeyType.TYPE_REPEATED)
        {
            obj = decodeArray(pack, field, 1);
        }
        else if (field.m_keyType1 > PB_KeyType.TYPE_NONE)
        {
            obj = decodeHash(pack, field, 1);
        }
        else
        {
            obj = decodeValue(pack, field);
        }

        // A Hashtable target stores the value by field name, while a list target appends it, so
        // list positions follow decode order.
        if (ht is Hashtable)
        {
            (ht as Hashtable)[field.m_name] = obj;
        }else
        {
            (ht as IList).Add(obj);
        }
    }
    void encodeMessage(BinaryWriterEx pack, PB_Message msg, ICollection ht, int depth)
    {
        // Past 100 levels of nesting, this logs and writes nothing for the message.
        if (depth > 100)
        {
            Log.LogError("depth={0}, msg={1}, depth too lager!", depth, msg.getName());
            return;
        }
        if (msg.getParent() != null)
        {
            // Parent fields come first and are read from the same collection, matching
            // decodeMessage's order.
            encodeMessage(pack, msg.getParent(), ht, depth + 1);
        }
        List< PB_Field> required = msg.getRequiredFields();
        int size = required.Count;
        if (msg.isArrayList())
        {
            // Array-list messages write how many leading required fields follow, capped at the
            // number of required fields.
            size = ht.Count;
            if ( size > required.Count)
            {
                Log.LogError("encode Array Msg = {0} Field Size = {1} too large then {2}", msg.getName(), size, required.Count);
                size = required.Count;
            }
            pack.Write7BitInt(size);
        }
        for (int i = 0; i < size; i++)
        {
            // The result is ignored for required fields, so a missing one is logged and skipped.
            encodeField(pack, required[i], ht, depth);
        }
        if(msg.getOptionalNum()>0)
        {
            int mask_size = msg.getMaskSize();
            // The writer's stream must be a MemoryStream, because the mask is patched in place
            // afterwards.
            MemoryStream stream = pack.BaseStream as MemoryStream;
            long pos = stream.Position;
            byte[] bytes = new byte[mask_size];
            bytes.Initialize();
            // Placeholder mask, overwritten once it is known which optionals were present.
            pack.Write(bytes);
            List<PB_Field> optionals = msg.getOptionalFields();
            for(int i=0; i<optionals.Count; i++)
            {
                if(encodeField(pack, optionals[i], ht, depth))
                {
                    // Optional i sets bit i&7 of byte i>>3, so index 10 sets bit 2 of byte 1.
                    bytes[i>>3] |= (byte)(1 << (i&7));
                }
            }
            long cur = stream.Position;
            long offset = cur - pos;
            // Seeks back to the mask, rewrites it, then seeks forward to the end. With the mask at
            // 10 and the end at 25, offset is 15, the rewrite leaves the position at 12, and
            // seeking 13 returns to 25.
            stream.Seek(-offset,  SeekOrigin.Current);
            pack.Write(bytes);
            stream.Seek(offset - mask_size, SeekOrigin.Current);
        }
        
    }
    ICollection decodeMessage(TestBinaryReaderEx pack, PB_Message msg, int sonChildNum)
    {
        ICollection list = null;
        int num = msg.getFields().Count;
        if (msg.getParent() != null)
        {
            // The root ancestor creates the collection, and each level adds its own fields to it,
            // parents first.
            list = decodeMessage(pack, msg.getParent(),num+1);
        }
        else{
            if (msg.isArrayList())
            {
                list = new ArrayList();
            }
            else
            {
                list = new Hashtable();
            }
        }
        List<PB_Field> required = msg.getRequiredFields();
        int size = required.Count;
        if (msg.isArrayList())
        {
            // A count above the number of required fields in the schema throws, and decode catches
            // it.
            size = pack.Read7BitInt();
            if (size > required.Count )
            {
                Log.LogError("decode Array Msg = {0} Field Size = {1} too large then {2}", msg.getName(), size, required.Count);
                throw new InvalidDataException("array message field size out of range: " + size);
            }
        }
        for(int i=0; i< size; i++)
        {
            decodeField(pack, required[i], list);
        }
        if(msg.getOptionalNum()>0)
        {
            int mask_size = msg.getMaskSize();
            long offset = pack.BaseStream.Position;
            // Reads the mask straight from the underlying buffer. decode builds the stream from
            // index 0 with a visible buffer, so Position is also the buffer index.
            byte[] bytes = ((MemoryStream)pack.BaseStream).GetBuffer();
            // Skips past the mask; the optionals that are present follow it in index order.
            pack.BaseStream.Seek(mask_size, SeekOrigin.Current);
                
            List<PB_Field> optionals = msg.getOptionalFields();
            for(int i=0; i< optionals.Count; i++)
            {
                PB_Field f = optionals[i];
                if((bytes[offset + (i>>3)] & (byte)(1 << (i&7) ) )>0 )
                {
                    decodeField(pack, f, list);
                }
            }
        }
        return list;
    }


        /**
        * 把message解码成一个hashtable或arrayList
        * msg是解码用的消息
        * @param buff 序列化的包，有可能是一个大包的其中一段，剩下的数据还没有读出
        * @param offset 传入的offset表示buff的起始索引位置，传出的offset表示解码后，读了多少。如果解析buff错误，将offset返回成buff的长度
        */
   public Hashtable decode(PB_Message msg, byte[] buff, ref int offset)
    {
        int now = offset;
        // The last argument makes GetBuffer usable, which decodeMessage needs to read the optional
        // mask.
        MemoryStream stream = new MemoryStream(buff, 0, buff.Length, false, true);
        stream.Seek(offset, SeekOrigin.Begin);
        TestBinaryReaderEx pack = new TestBinaryReaderEx( stream, Encoding.UTF8);

        Hashtable ht = null;
        try
        {
            // A root message of the array-list kind yields an ArrayList, which this cast turns
            // into null.
            ht = decodeMessage(pack, msg, 0) as Hashtable;
            // offset becomes the absolute position after this message, ready for decoding the next
            // one from the same buffer.
            offset = (int)stream.Position;
        }
        catch (Exception e)
        {
            Log.LogError("bytes={0}", string.Join(",", Array.ConvertAll<byte, string>(buff, Convert.ToString)));
            Log.LogError("ProtoBuffer decode fail, message name={0}, stream from={1}, now={2}, len={3}, error={4}, \n {5}", msg.getName(), now, stream.Position, stream.Length, e.Message, e.StackTrace);
            // On failure the whole buffer is logged and offset jumps to its end, so a caller's
            // loop stops.
            offset = buff.Length;
        }
        return ht;
    }
    public void encode(PB_Message msg, Hashtable ht, BinaryWriterEx writer)
    {
        // The id is written before the body, while decode expects to start at the body.
        writer.Write7BitInt(msg.getId()); // msg id
        encodeMessage(writer, msg, ht, 0);
    }

    #region 消息包加载
    // onInit从lua层加载消息包进来
    public static void onInit(string text)
    {
        // The JSON root holds a "time" version and a "packages" list; each call adds to the
        // existing registry.
        Hashtable ht = MiniJSON.JsonDecode(text) as Hashtable;
        VERSION = (int)ht["time"];
        _self.loadPackages(ht["packages"] as ArrayList);
    }
    public static TestProtocolBuffer instance()
    {
        return _self;
    }
    void onLoadFiled(PB_Message msg, PB_Field field)
    {
        msg.addFiled(field);
    }
    void onLoadMessage(PB_MessagePkg pkg, PB_Message msg)
    {
        // Pads the list with nulls so that each index equals a message id. A later message with
        // the same id or full name replaces the earlier one.
        for (int i = m_id2msg.Count; i <= msg.getId(); i++)
        {
            m_id2msg.Add(null);
        }
        m_id2msg[msg.getId()] = msg;
        m_fullname2msg[msg.getFullName()] = msg;
        pkg.addMessage(msg);
    }
    void onLoadPackage(PB_MessagePkg pkg)
    {
        m_name2pkg[pkg.getName()] = pkg;
    }
    void loadFiled(PB_Message msg, ArrayList arr)
    {
        // Field rows are positional: id, name, optional flag, two key types, type, and an optional
        // user message id.
        int id = (int)arr[0];
        string name = arr[1] as string;
        bool isOptional = (int)arr[2] > 0;
        int keyType1 = (int)arr[3];
        int keyType2 = (int)arr[4];
        // The type goes through text and double, so any numeric type the JSON parser boxes ends up
        // as the enum's int value.
        PB_FieldType type = (PB_FieldType)((int)(double.Parse(arr[5].ToString())));
        int userMsgId = (arr.Count > 6) ? (int)arr[6] : 0;
        PB_Field field = new PB_Field(msg, id, name, isOptional, keyType1, keyType2, type, userMsgId);
        onLoadFiled(msg, field);
    }
    void loadMessage(PB_MessagePkg pkg, Hashtable ht)
    {
        string name = ht["m_name"] as string;
        int id = (int)ht["m_id"];
        // A missing m_parent means no parent, and the mere presence of m_array makes the message a
        // list.
        int parentId = (ht.ContainsKey("m_parent")) ? (int)ht["m_parent"] : 0;
        bool isArr = ht.ContainsKey("m_array");
        PB_Message msg = new PB_Message(pkg, parentId, id, name, isArr);
        ArrayList arr = ht["m_fields"] as ArrayList;
        foreach (object obj in arr)
        {
            loadFiled(msg, obj as ArrayList);
        }
        onLoadMessage(pkg, msg);
    }
    void loadPackage(Hashtable ht)
    {
        string name = ht["m_name"] as string;
        string filePath = ht["m_filePath"] as string;
        PB_MessagePkg pkg = new PB_MessagePkg(filePath, name);
        ArrayList arr = ht["m_msgs"] as ArrayList;

        foreach (object obj in arr)
        {
            loadMessage(pkg, obj as Hashtable);
        }
        onLoadPackage(pkg);
    }

    /// <summary>
    /// Runs after all packages are loaded, so parent and user-message ids can refer to messages in
    /// any package.
    /// </summary>
    void afterLoadPackages()
    {
        PB_Message parent, parent2;
        for (int i = 1; i < m_id2msg.Count; ++i)
        {
            parent = m_id2msg[i];
            if (parent == null)
            {
                continue;
            }
            // 设置它的父msg
            if (parent.getParentId() > 0)
            {
                parent.setParent(getMessageById(parent.getParentId()));
            }

            // 设置它的成员类型为一个PB_Message
            List<PB_Field> fields = parent.getFields();
            for (int j = 0; j < fields.Count; ++j)
            {
                PB_Field field = fields[j];
                if (field.m_userMsgId > 0 || field.m_type == PB_FieldType.type_user)
                {
                    // An unresolved id leaves m_userMsg null and is only logged; encoding or
                    // decoding that field then throws a NullReferenceException.
                    field.m_userMsg = getMessageById(field.m_userMsgId);
                    if (field.m_userMsg == null)
                    {
                        Log.LogError("field name={0}, msgid={1}, field_type={2}", field.m_name, field.m_userMsgId, field.m_type);
                    }
                }
            }

        }
        for (int i = 1; i < m_id2msg.Count; ++i)
        {
            parent = m_id2msg[i];                        // parent是根
            if (parent == null)
            {
                continue;
            }
            for (parent2 = parent.getParent(); parent2 != null; parent2 = parent2.getParent())
            {
                parent = parent.getParent();                // 得到树的根
                parent2 = parent2.getParent();                // -以parent为根的树
                if (parent2 == null)
                {
                    break;
                }
            }
        }
    }
    
    public PB_Message getMessageById(int msgId)
    {
        // Ids at or past the end of the list give null, and a negative id throws.
        if (msgId < m_id2msg.Count)
        {
            return m_id2msg[msgId];
        }
        return null;
    }
    public PB_Message getMessageByName(string fullname)
    {
        PB_Message msg = null;
        if (m_fullname2msg.TryGetValue(fullname, out msg))
        {
            return msg;
        }
        return null;
    }
    public void loadPackages(ArrayList arr)
    {
        foreach (object obj in arr)
        {
            loadPackage(obj as Hashtable);
        }
        // Linking needs every package in this batch to be loaded first.
        afterLoadPackages();
    }
    #endregion
}

}
