using System;
using System.Linq;

namespace BelriTia 
{
    /// <summary>
    /// Helpers for reading and writing a bit field given by its shift from the least significant
    /// bit and its length in bits.
    /// </summary>
    public class FieldOp
    {
        /// <summary>
        /// A length of 0 or less, or more than 64, gives an empty mask, so set and get operations
        /// do nothing and get returns 0. C# masks a 64-bit shift count to 6 bits, so fieldShift
        /// values of 64 or more wrap around. For example, shift 4 and length 3 give 0x70.
        /// </summary>
        public static Int64 BuildFieldMask(int fieldShift, int fieldLen)
        {
            Int64 fieldMask;

            if (fieldLen <= 0 || fieldLen > 64)
                fieldMask = 0;
            else if (fieldLen == 64)
                fieldMask = -1;  // if don't do this, we overrun CPU shift operation below
            else
                fieldMask = (1L << fieldLen) - 1;  // Build field shift mask
            // Make it the right size if the field doesn't start at LLSB
            fieldMask = (Int64)(fieldMask << fieldShift);

            return fieldMask;
        }

        public static Int64 SetBitFieldRes(Int64 val, Int64 fieldVal, int fieldShift, int fieldLen)
        {
            Int64 fieldMask = BuildFieldMask(fieldShift, fieldLen);

            // Clear the field and set new value
            return (val & ~fieldMask) | ((fieldVal << fieldShift) & fieldMask);
        }


        public static UInt32 SetBitFieldRes(UInt32 val, UInt32 fieldVal, int fieldShift, int fieldLen)
        {
            // The mask is truncated to 32 bits, so any part of a field beyond bit 31 is dropped.
            UInt32 fieldMask = (UInt32)BuildFieldMask(fieldShift, fieldLen);

            // Clear the field and set new value
            return (val & ~fieldMask) | ((fieldVal << fieldShift) & fieldMask);
        }

        public static void SetBitField(ref UInt32 val, UInt32 fieldVal, int fieldShift, int fieldLen)
        {
            val = SetBitFieldRes(val, fieldVal, fieldShift, fieldLen);
        }

        public static Int64 GetBitFieldRes(Int64 val, int fieldShift, int fieldLen)
        {
            Int64 fieldMask = BuildFieldMask(fieldShift, fieldLen);

            // Mask the parameter and shift it down
            return (Int64)((UInt64)(val & fieldMask) >> fieldShift);
        }


        public static UInt32 GetBitFieldRes(UInt32 val, int fieldShift, int fieldLen)
        {
            UInt32 fieldMask = (UInt32)BuildFieldMask(fieldShift, fieldLen);

            // Mask the parameter and shift it down
            return (val & fieldMask) >> fieldShift;
        }

        public static void GetBitField(UInt32 val, ref UInt32 fieldVal, int fieldShift, int fieldLen)
        {
            fieldVal = GetBitFieldRes(val, fieldShift, fieldLen);
        }



        // Bitfield masks are relevant to the LLSB bit.  fieldShift is the number of bits to shift fieldMask to the left to position it where it should in the result.
        // OR specified value into specified bitfield
        public static Int64 OrBitFieldRes(Int64 val, Int64 fieldVal, int fieldShift, int fieldLen)
        {
            Int64 fieldMask = BuildFieldMask(fieldShift, fieldLen);

            // Or the fields and return result
            return val | ((fieldVal << fieldShift) & fieldMask);
        }

        // OR specified value into specified bitfield
        public static UInt32 OrBitFieldRes(UInt32 val, UInt32 fieldVal, int fieldShift, int fieldLen)
        {
            UInt32 fieldMask = (UInt32)BuildFieldMask(fieldShift, fieldLen);

            // Or the fields and return result
            return val | ((fieldVal << fieldShift) & fieldMask);
        }

        // OR specified value into specified bitfield
        public static void OrBitField(ref UInt32 val, UInt32 fieldVal, int fieldShift, int fieldLen)
        {
            val = OrBitFieldRes(val, fieldVal, fieldShift, fieldLen);
        }


        // Strip specified value from specified bitfield
        public static Int64 AndNotBitFieldRes(Int64 val, Int64 fieldVal, int fieldShift, int fieldLen)
        {
            Int64 fieldMask = BuildFieldMask(fieldShift, fieldLen);

            // Clear the field bits and return result
            return val & ~((fieldVal << fieldShift) & fieldMask);
        }

        // Strip specified value from specified bitfield
        public static UInt32 AndNotBitFieldRes(UInt32 val, UInt32 fieldVal, int fieldShift, int fieldLen)
        {
            UInt32 fieldMask = (UInt32)BuildFieldMask(fieldShift, fieldLen);

            // Clear the field bits and return result
            return val & ~((fieldVal << fieldShift) & fieldMask);
        }

        public static void AndNotBitField(ref UInt32 val, UInt32 fieldVal, int fieldShift, int fieldLen)
        {
            val = AndNotBitFieldRes(val, fieldVal, fieldShift, fieldLen);
        }
    }
}
