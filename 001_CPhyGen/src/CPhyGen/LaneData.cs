using System.Collections.Generic;
using System;


namespace CPhyGen
{
    // Equivalent to C pLaneData_t, containing a list 
    // of commands (laneCmds) that reside at byte boundaries.
    public class LaneData
    {
        /// <summary>
        /// When false, every add method returns -103 instead of growing m_data once the request
        /// would reach the end of the buffer.
        /// </summary>
        public bool AutoResize { get; set; }
        private byte[] m_data = new byte[ 100 ];
        private int m_dataInx = 0;
        private int m_checkpointDataInx;
        private int m_checkpointCmdListLength;
        private UInt64 m_stage = 0;
        /// <summary>
        /// Bits are appended at m_stagePos and leave the stage low byte first, so the first bit
        /// written ends up in bit 0 of its byte.
        /// </summary>
        private int m_stagePos = 0;             // Position of bit in stage that adding to m_data[m_dataInx]
        /// <summary>
        /// Returned by PrevState before any bit has been written; a 1-bit value in HS or a 2-bit
        /// value in LP.
        /// </summary>
        private int m_initData = 0;             // Initial HS/LP state
        /// <summary>
        /// Shared with the caller and kept in order of position; FindLaneCmd scans from the end, so
        /// a later entry at a lower position hides an earlier one.
        /// </summary>
        public List<LaneCmd> m_cmdList;
        private int m_lane = 0;

        // 32-bit values defining how to replicate 1 bit into the 32 bits.
        // The high-order bit of the symbol sent during LP is sent first.
        public static uint[] HSDataRepl = { 0x00000000, 0xFFFFFFFF };
        /// <summary>
        /// Index is the 2-bit LP state; for example state 1 replicates to 0x55555555, putting 01
        /// into every 2-bit slot.
        /// </summary>
        public static uint[] LPDataRepl = { 0x00000000, 0x55555555, 0xAAAAAAAA, 0xFFFFFFFF };

        public LaneData( int lane, List<LaneCmd> cmdList, int initData )
        {
            m_lane = lane;
            m_cmdList = cmdList;
            // Default size of 100 bytes with auto-resize on.
            InitLaneData( initData, 100, true );
        }
        public LaneData( int lane, List<LaneCmd> cmdList, int initData, int initSize, bool autoRealloc )
        {
            m_lane = lane;
            m_cmdList = cmdList;
            InitLaneData(initData, initSize, autoRealloc);
        }
        public void InitLaneData( int initData, int initSize, bool autoRealloc )
        {
            // Only grows the buffer, so a re-init keeps any larger buffer; the contents are not
            // cleared, only the index is reset.
            if( m_data == null || m_data.Length < initSize)
            {
                m_data = new byte[ initSize ];
            }
            m_initData = initData;
            m_stage = 0;
            m_stagePos = 0;
            m_dataInx = 0;
            AutoResize  = autoRealloc;
        }

        public void SetInitData( int initData )
        {
            m_initData = initData;
        }

        public int LaneDataMaxLen()
        {
            return m_data.Length;
        }


        /// <summary>
        /// Saves the byte index and command count only; the staging bits are not saved.
        /// </summary>
        public void CheckPoint()
        {
            m_checkpointDataInx = m_dataInx;
            m_checkpointCmdListLength = m_cmdList.Count;
        }
        public void Restore()
        {
            // Any bits in the stage are dropped, so a checkpoint should be taken while aligned to
            // a byte.
            m_dataInx = m_checkpointDataInx;
            int cmdLen = m_cmdList.Count;
            if ( cmdLen > m_checkpointCmdListLength )
            {
                // Commands added after the checkpoint are cut off; commands changed in place by
                // SetCmdFields or SetHSMode keep their new values.
                m_cmdList.RemoveRange( m_checkpointCmdListLength, cmdLen - m_checkpointCmdListLength );
            }
            m_stage = 0;
            m_stagePos = 0;
        }

        // Make sure there are at least bytesReq bytes available in case to write
        public bool CheckMemAvail( int bytesReq )
        {
            int newSize = m_dataInx + bytesReq;
            // Uses >= so that at least one byte stays free beyond the request; with auto-resize
            // the size doubles until it is larger than the need, for example 100 bytes with 150
            // needed grows to 200.
            if( newSize >= m_data.Length )
            {
                if( AutoResize )
                {
                    int newBufSize = 2*m_data.Length;
                    while( newBufSize <= newSize )
                    {
                        newBufSize *= 2;
                    }
                    Array.Resize(ref m_data, newBufSize );
                }
                else
                {
                    return false;
                }
            }
            return true;
        }


        // Are we aligned at a byte?
        public bool IsAligned()
        {
            // True when no partial bits are waiting in the stage.
            return m_stagePos == 0 ? true : false;
        }
        //  Is the next byte to write at bytePos in HS or LP?
        public bool IsInHS()
        {
            return IsInHS(m_dataInx);
        }

        public bool IsInHS( int bytePos )
        {
            // Throws if there is no command at or before bytePos, because cmd is null; the list
            // needs a command at position 0 before any data is added.
            LaneCmd cmd = FindLaneCmd( bytePos );
            // Each bit in m_hsMask is one lane; bit m_lane set means HS for this lane.
            int mask = 1<<m_lane;
            if ( ( cmd.m_hsMask & mask ) != 0 )
            {
                return true;
            }
            return false;
        }
        public int InhCode()
        {
            return InhCode( m_dataInx );
        }
        public int InhCode( int bytePos )
        {
            // Also fails on a null command when nothing is placed at or before bytePos.
            LaneCmd cmd = FindLaneCmd(bytePos);
            return cmd.m_inhCode;
        }

        // Returns the last partial byte in the lane; 
        // needed for alignment in the AXWL.
        public int GetLastPartialByte()
        {
            // Only the low 8 bits of the stage; the unwritten bits are m_stagePos of them.
            return (byte) m_stage;
        }

        // Number of bits into the data stream.
        // Note that there is an unwritten partial byte
        // that could include data bits.
        public int GetBitCnt()
        {
            // For example 3 full bytes plus 5 staged bits gives 29.
            return 8 * m_dataInx + m_stagePos;
        }

        // Current location, in bytes.
        // Does not include number of bits in the stage.
        public int GetBytePos()
        {
            return m_dataInx;
        }

        // Call to get a (byte) value from the data array;
        //    NO BOUNDS CHECKING!
        public byte UnckGetByte( int inx )
        {
            // Can also read bytes past GetBytePos that were left from earlier use.
            return m_data[ inx ];
        }

        // Returns the last laneCmd placed before bytePos,
        //   or null if there are no commands at or before this position.
        public LaneCmd FindLaneCmd( int bytePos )
        {
            for( int inx = m_cmdList.Count -1; inx >= 0; inx-- )
            {
                LaneCmd cmd = m_cmdList[inx];
                // Relies on the list order; the first match from the end is taken as the command
                // in effect.
                if ( cmd.m_pos <= bytePos)
                {
                    return cmd;
                }
            }
            return null;  // no commands at or before bytePos
        }
        public LaneCmd GetLaneCmdFromIndex( int index )
        {
            // A negative index is not rejected and throws.
            if (index < m_cmdList.Count)
            {
                return m_cmdList[index];
            }
            return null;
        }

        // Get the lane cmd at a specific byte position;
        // Returns null if no cmd at specified position
        public LaneCmd GetLaneCmd( int bytePos )
        {
            LaneCmd cmd = FindLaneCmd( bytePos ) ;
            if( cmd == null )
            {
                return null;                // there no command at all
            }
            if( cmd.m_pos == bytePos )
            {
                return cmd;
            }
            return null;       // there is no command at specified pos
        }

        // Add a lane command at the current position.
        public int AddLaneCmd( int hsMask, int inhCode )
        {
            return AddLaneCmd( m_dataInx, hsMask, inhCode );
        }
        public int AddLaneCmd( int hsMask, int inhCode, int cmd, int cmdArg )
        {
            return AddLaneCmd( m_dataInx, hsMask, inhCode, cmd, cmdArg);
        }

        // Add a lane command at the provided specified position
        public int AddLaneCmd( int bytePos, int hsMask, int inhCode )
        {
            return AddLaneCmd( bytePos, hsMask, inhCode, 0, 0 );
        }
        public int AddLaneCmd( int bytePos, int hsMask, int inhCode, int cmd, int cmdArg )
        {
            // Only an exact position match is updated; otherwise a new entry is inserted in order
            // of position, as FindLaneCmd expects.
            LaneCmd c = GetLaneCmd( bytePos );
            if( c == null )     // new command required
            {
                c = new LaneCmd( bytePos, hsMask, inhCode, cmd, cmdArg );
                InsertLaneCmd( c );
            }
            else                // update and replace existing command
            {
                c.SetCmdFields( bytePos, hsMask, inhCode, cmd, cmdArg );
            }
            return 0;
        }

        // Inserts a command keeping the list in order of position.
        private void InsertLaneCmd( LaneCmd c )
        {
            int inx = m_cmdList.Count;
            while( inx > 0 && m_cmdList[inx-1].m_pos > c.m_pos )
            {
                inx--;
            }
            m_cmdList.Insert( inx, c );
        }

        // Get HSMask at current location
        public int GetHSMask()
        {
            return GetHSMask( m_dataInx );
        }
        // Get HSMask at specified location
        public int GetHSMask( int bytePos )
        {
            LaneCmd laneCmd;
            laneCmd = FindLaneCmd( bytePos );
            if( laneCmd == null )
            {
                // With no command, the lane counts as LP here, while IsInHS throws instead.
                return 0 ;
            }
            return laneCmd.m_hsMask;
        }

        // Sets cmd and cmdArg to specific values;
        // if no command at bytePos, creates a new laneCmd
        // that inherits hsMask and inhCode from the prior command.
        public int SetCmdAndArg( int bytePos, int cmd, int cmdArg )
        {
            LaneCmd laneCmd = FindLaneCmd( bytePos );
            if( laneCmd == null )
            {
                return -1;      // No prior command in list
            }
            if( laneCmd.m_pos == bytePos)   // exact match for command
            {
                laneCmd.SetCmdAndArg( cmd, cmdArg ); // update values
            }
            else // add new command because it could be different from prior
            {
                // The new command copies mode and inhibit code so the state in effect at bytePos
                // stays the same.
                laneCmd = new LaneCmd( bytePos, (int) laneCmd.m_hsMask , (int) laneCmd.m_inhCode , cmd, cmdArg);
                InsertLaneCmd( laneCmd );
            }
            return 0;
        }

        // Set the delivery mode to HS or LP for the given byte position.
        // Returns -1 if there is no command at this index.
        public int SetHSMode( int bytePos, int lane, bool inHS )
        {
            // GetLaneCmd only returns exact matches, so the else branch below never runs and a
            // missing command returns -1.
            LaneCmd laneCmd = GetLaneCmd( bytePos );
            if( laneCmd == null )
            {
                return -1;      // No command exists
            }
            int hsMask = (int) laneCmd.m_hsMask;         // mask value at position
            if( inHS )
            {
                hsMask |= ( 1<<lane );      // Set bit for this lane
            }
            else
            {
                hsMask &= ~( 1<<lane );     // Clear bit for this lane
            }
            if( laneCmd.m_pos == bytePos )         // update values if exact match
            {
                laneCmd.m_hsMask = (short) hsMask;
            }
            else    // add a new command; inherit inhcode
            {
                AddLaneCmd( bytePos, hsMask, (int) laneCmd.m_inhCode );
            }
            return 0;
        }

        ///////////////////////////////////////////////////
        // Returns the last or default HS or LP state
        public int PrevState()
        {
            bool isHS = false;
            return PrevState(ref isHS);
        }
        // Returns the last or default HS or LP state
        public int PrevState( ref bool isHS )
        {
            isHS = IsInHS(m_dataInx);
            // Nothing written yet, so the initial state stands in for the last line state.
            if( m_dataInx == 0 && m_stagePos == 0 )
            {
                return m_initData;
            }
            if( m_stagePos > 0 )    // previous state in staging area
            {
                if( isHS )
                {
                    // HS states are 1 bit wide, LP states 2 bits; the most recent state sits just
                    // below m_stagePos.
                    return (int) ( (m_stage >> (m_stagePos - 1) ) & 1 );
                }

                // Assumes at least 2 staged bits while in LP; with one bit the shift count wraps.
                return (int) ( (m_stage >> (m_stagePos - 2 )) & 3 );
            }

            // staging area is empty, previous state is previous byte

            byte state = m_data[m_dataInx - 1];

            if( isHS )
            {
                // With an empty stage the last state is in the top bits of the last full byte,
                // because bits fill from bit 0 upward.
                return ( state >> 7 ) & 1;
            }

            return ( state >> 6 ) & 3;
        }

        // Return the 32-bit value to use for aligning to a 32-bit boundary
        // Returns the 1-bit or 2-bit prior state
        // replicated to 32-bity words
        public uint PrevState32()
        {
            bool isHS = false;
            int lastState = PrevState(ref isHS);
            return ReplState( isHS, lastState );
        }
        // Returns 1-bit or 2-bit state
        // replicated to 32-bity words
        public uint ReplState( bool isHS, int state)
        {
            uint[] replArr;
            if (isHS)
            {
                replArr = HSDataRepl;
                // Masks the state to the width of the mode so it always indexes inside the table.
                state &= 1;
            }
            else
            {
                replArr = LPDataRepl;
                state &= 3;
            }
            return replArr[ state ];
        }

        // Non-public method to flush out complete bytes to the m_data array.
        private void Flush()
        {
            // Moves out every complete byte; fewer than 8 bits remain staged afterwards.
            while (m_stagePos >= 8)
            {
                m_data[(m_dataInx)++] = (byte)(m_stage & 0xff);
                m_stage >>= 8;
                m_stagePos -= 8;
            }
        }

        // Fill partially written CURRENT byte with last state.
        // Returns number of bits filled.
        public int Align()
        {
            if (IsAligned()) // Next bit written is 1<<0 of new byte.
            {
                return 0;
            }

            bool isHS = false;
            int lastState = PrevState( ref isHS );
  
            return Align( lastState );
        }
        //  Like align except sets unfinished bits to the specified
        //  state. Looks complicated because of all the cases of HS and LP.
        public int Align( int data )
        {
            if (IsAligned()) // Next bit written is 1<<0 of new byte.
            {
                return 0;
            }

            // Uses the mode at the current byte, not at the byte where the staged bits started.
            bool InHS = IsInHS();
            uint repl = ReplState(InHS, data);

            // Replicated bits above m_stagePos fill the rest of the byte; only the low byte is
            // stored, so extra high bits are dropped.
            m_stage |= (UInt64)repl << m_stagePos;
            // Writes without CheckMemAvail, so this depends on space that an earlier check left
            // free.
            m_data[(m_dataInx)++] = (byte)(m_stage & 0xff);

            // Returns the number of pad bits, for example 3 when 5 bits were staged.
            int numBits = 8 - m_stagePos;

            m_stage = 0;
            m_stagePos = 0;
            return numBits;
        }

        //  Normally bytes and bits are added to the current bytePos,
        //  and the current bytePos is incrememented as data is added.
        //  This utility function inserts cnt data bytes at
        //  position specified by bytePos.
        //  The current bytePos pointer is incremented by  'cnt'
        //  Returns 0 on success, LDAT_INSUFFICIENT_MEMORY otherwise.
        public int InsertData( int bytePos, byte data, int cnt )
        {
            if( !CheckMemAvail( cnt) )
            {
                return LDAT_INSUFFICIENT_MEMORY;
            }
            // Copies from the top down so the shifted region does not overwrite itself.
            for(  int inx = m_dataInx-1 ; inx >= bytePos; inx-- ) // move data up
            {
                m_data[inx +cnt] = m_data[inx];
            }
            for( int inx = bytePos; inx < bytePos + cnt; inx++ ) // copy in data
            {
                m_data[inx] = data;
            }
            for( int inx = 0; inx < m_cmdList.Count; inx++ )  // update line commands
            {
                // Uses >, so a command exactly at bytePos stays in place and now comes before the
                // inserted bytes.
                if( m_cmdList[inx].m_pos > bytePos )
                {
                    m_cmdList[inx].m_pos += cnt;
                }
            }
            m_dataInx += cnt;
            return 0;
        }

        //  Add one byte of data to current position.
        public int AddDataByte( byte data )
        {
            if( !CheckMemAvail( 1) )
            {
                return LDAT_INSUFFICIENT_MEMORY;    
            }
            return UnckAddDataByte( data );
        }

        //  Add N bytes of data to current position.
        public int AddDataBytes( byte[] data )
        {
            if( !CheckMemAvail( data.Length ) )
            {
                return LDAT_INSUFFICIENT_MEMORY;
            }
            for( int i = 0; i < data.Length; i++ )
            {
                UnckAddDataByte( data[ i] );
            }
            return 0;
        }


        // As ufunction then adds every byteStep byte starting with byteOff
        public int AddDataBytes( byte[] data, int dataLen, int byteOff, int byteStep )
        {
            // Ceiling division; for example dataLen 10, byteOff 1, byteStep 3 gives 3 bytes (1, 4,
            // 7).
            int numBytesToAdd = ( dataLen - byteOff + byteStep - 1 ) / byteStep;
            if( !CheckMemAvail( numBytesToAdd ) )
            {
                return LDAT_INSUFFICIENT_MEMORY;
            }
            // The loop runs to dataLen, adding exactly the bytes that were checked.
            for( int i = byteOff; i < dataLen; i += byteStep )
            {
                UnckAddDataByte( data[ i] );
            }
            return 0;
        }


        // Add bitCnt (less than 9) bits to the staging area;
        // Flush to bytes when staging has a byte.
        public int AddData( int data, int bitCnt )
        {
            // Checks only the bytes completed by this call.
            if( !CheckMemAvail( (m_stagePos + bitCnt)>>3) )
            {
                return LDAT_INSUFFICIENT_MEMORY;
            }
            return UnckAddData( data, bitCnt );
        }

        // Unchecked version of add data byte -- assumes memory has been checked
        public int UnckAddDataByte( byte data )
        {
            if( m_stagePos == 0 )
            {
                m_data[ m_dataInx++ ] = data;
            }
            else
            {
                // With bits staged, the new byte joins them; the oldest 8 bits go out and
                // m_stagePos stays the same.
                m_stage |= ( (UInt64) data << m_stagePos );
                m_data[ m_dataInx++] = (byte) ( m_stage & 0xff );
                m_stage >>= 8;
            }
            return 0;
        }

        // Unchecked version of add data -- assumes memory has been checked
        public int UnckAddData( int data, int bitCnt )
        {
            // Keeps only bitCnt low bits so the extra bits of data do not corrupt the stage.
            data = data & ( ( 1 << bitCnt ) - 1 );
            m_stage |= ( (UInt64) (uint) data << m_stagePos );
            m_stagePos += bitCnt;
            Flush();

            return 0;
        }

        // Add exactly byteCnt bytes, each with value data.
        public int ReplAddByte( byte data, int byteCnt )
        {
            if( !CheckMemAvail( byteCnt ) )
            {
                return LDAT_INSUFFICIENT_MEMORY;
            }
            for( int i = 0; i < byteCnt; i++ )
            {
                UnckAddDataByte( data );
            }
            return 0;
        }

        // Add exactly bitCnt of repeated last state
        public int ReplAddLastState( int bitCnt )
        {
            return ReplAddState( PrevState(), bitCnt );
        }

        // Add exactly bitCnt (1 or 2) of state, replicated every bit
        public int ReplAddState( int state, int bitCnt )
        {
            if( bitCnt <= 0 )
                return 0;
            // Checks only the whole bytes completed; the loop writes up to 32 bits per pass.
            if( !CheckMemAvail( (m_stagePos + bitCnt)>>3) )
            {
                return LDAT_INSUFFICIENT_MEMORY;
            }
            bool isHS = IsInHS();
            uint repl = ReplState( isHS, state );

            // First fill all the complete words

            while( bitCnt > 0 )
            {
                int thisBitCnt = ( bitCnt >= 32 ? 32 : bitCnt );

                // Each pass adds a full 32-bit replicated word; bits beyond thisBitCnt are left in
                // the stage and removed after the loop.
                m_stage |= ( (UInt64) repl << m_stagePos );
                m_stagePos += thisBitCnt;
                bitCnt -= thisBitCnt;
                Flush();
            }
    
            // Clears the stale replicated bits above m_stagePos so later ORs start from zero
            // there.
            m_stage = ( m_stage & ( (UInt64) ( ( 1 << m_stagePos ) - 1 ) ) );

            return 0;
        }
        /// <summary>
        /// Error code returned when the buffer cannot hold the data and AutoResize is off.
        /// </summary>
        const int LDAT_INSUFFICIENT_MEMORY = -103;
    }
}
