/*
 * Binary reader and writer subclasses that add variable-length integer formats for the protocol
 * codec. Each reader method undoes the matching writer method. One pair splits a long into two
 * 28-bit halves, another exposes the base class's 7-bit int publicly, and a third is a signed
 * 64-bit form whose last byte carries an end flag and a sign bit. Values must be read in the order
 * they were written, each with the matching method.
 */
using UnityEngine;
using System;
using System.IO;

namespace Net3
{
//---------------------------------------------------------------------------------
// TestBinaryReader
// 功能：增加属性，为了和xlua兼容
//---------------------------------------------------------------------------------
public class TestBinaryReaderEx : BinaryReader{
    public TestBinaryReaderEx(Stream input, System.Text.Encoding encoding)
            : base( input, encoding )
        {
        }

        /** 读取被writeLongAs2int写入的数据 */
        public long readLongBy2int()
        {
            // The high half comes first, as writeLongAs2int wrote it, and each half goes back
            // through the base 7-bit decoding.
            long firstNum = Read7BitInt();
            long secondNum = Read7BitInt();
            long result = (firstNum << 28) | secondNum;
            return result;
        }

        /**
         * 读取7bit形式的int，符号位需要客户端自己处理
         */
        public int Read7BitInt()
        {
            // Exposes the protected base method; the range checks exist only on the writer side.
            return Read7BitEncodedInt();
        }

        public Int64 Read7BitInt64()
        {
            Int64 num = 0;
            int pos = 0;
            // Each byte before the last has bit 7 clear and adds 7 value bits at pos*7; the last
            // byte has bit 7 set. Example: bytes 0x64 0x80 give 100 from the first byte, then a
            // final byte with sign 0 and no more value bits.
            while(true)
            {
                byte b = ReadByte();
                // 检查是不是负数，负数需要反码
                if( (b & 0x80)!=0 || pos == 7)
                {
                    bool negative = false;
                    // The eighth byte has no room for an end flag: bit 7 is the sign and the low 7
                    // bits are value.
                    if(pos==7)
                    {
                        if((b & 0x80)!=0)
                        {
                            negative = true;
                        }
                        b = (byte)(b & 0x7F);
                    }else
                    {
                        if((b & 0x40)!=0)
                        {
                            negative = true;
                        }
                        b = (byte)(b & 0x3F);
                    }
                    num |= (Int64)b<<((pos*7)%64);
                    if(negative)
                    {
                        // Negatives were written as ~num, so inverting restores them: -1 arrives
                        // as 0xC0 (value 0, sign set), and ~0 is -1.
                        num = ~num;
                    }
                    break;
                }
                num |= (Int64)b << ((pos * 7)%64);
                pos++;
            }
            return num;
        }

}

//---------------------------------------------------------------------------------
// BinaryWriterEx
// 功能：增加属性，为了和xlua兼容
//---------------------------------------------------------------------------------
public class BinaryWriterEx : BinaryWriter{
    public BinaryWriterEx(Stream input, System.Text.Encoding encoding)
            : base( input, encoding )
        {
        }

        /**
         * 写int64，符号需要客户端自己设置
         */
        public void writeLongAs2int(long num)
        {
            // The bits above the low 28 go first and the low 28 bits second; readLongBy2int shifts
            // the first back by 28 and ORs in the second.
            Write7BitEncodedInt((int)(num >> 28));
            Write7BitEncodedInt((int)(num & 0x0FFFFFFF));
        }

        /**
         * 写7bit种形式的int
         */
        public void Write7BitInt(int num)
        {
            if (num < 0)
            {
                throw new System.Exception("7bitint value can't be a negative:"+num);
            }
            // 268435455 is 2^28-1, so the encoded int never needs more than four 7-bit bytes.
            if (num > 268435455)
            {
                throw new System.Exception("7bitint max:268435455, num too large:"+num);
            }
            Write7BitEncodedInt(num);
        }
        /// <summary>
        /// Example: 5 writes one byte 0x85; -1 becomes ~(-1)=0 and writes 0xC0. A 7-bit group is
        /// written until the rest fits in 6 bits, or the eighth byte, always the last, is reached.
        /// </summary>
        public void Write7BitInt64(Int64 num)
        {
            // 72057594037927935 is 2^56-1; ~num of a negative must fit in the same 56 bits.
            if (num > 72057594037927935 || num < -72057594037927936)
            {
                throw new System.Exception("7bitint64 max:72057594037927935, num too large:"+num);
            }
            byte signbit = 0x80;
            if(num<0)
            {
                signbit |= 0x40;
                num = ~num;
            }
            bool bOver = false;
            int pos = 0;
            byte b = 0;
            while(!bOver)
            {
                pos ++;
                // The final byte holds 6 value bits plus the 0x40 sign and the 0x80 end flag. On
                // the eighth byte the value may use 7 bits.
                if((num & ~0x3F)==0 || pos==8)
                {
                    b = (byte)num;
                    bOver = true;
                    if(pos==8)
                    {
                        // The shift moves the sign from 0x40 to 0x80 and drops the end flag,
                        // because the byte cast keeps only the low 8 bits: 0xC0 becomes 0x80 and
                        // 0x80 becomes 0.
                        signbit <<= 1;
                    }
                    b |= signbit;
                }else
                {
                    b = (byte)((num & 0x7F));
                    num >>= 7;
                }
                Write(b);
            }
        }

    
    }
}
