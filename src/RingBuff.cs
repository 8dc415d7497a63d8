/*
 * A byte FIFO over a fixed array with wrapping indices. FIFO_Write copies bytes in at next_in,
 * FIFO_Read copies out from next_out until it reaches a count or empties, and FIFO_GetSize reports
 * the bytes held. Equal indices mean empty.
 */
namespace RF_Setting_E22_
{
    class RingBuff
    {
        public ushort next_in;
        public ushort next_out;
        private byte[] FIFOBuf;   //FIFO
        private ushort FIFOBufMax;

        public RingBuff(ushort bufmax)
        {
            next_in = 0;
            next_out = 0;
            FIFOBufMax = bufmax;
            FIFOBuf = new byte[FIFOBufMax];
        }
        //获取缓存大小
        public ushort FIFO_GetSize()
        {
            // Example with size 100: next_in 5 and next_out 90 give 5 + 100 − 90 = 15 buffered
            // bytes after wrapping.
            if (next_in < next_out)
                return (ushort)(next_in + FIFOBufMax - next_out);
            else
                return (ushort)(next_in - next_out);
        }
        // 从缓冲中读取指定长度的数据
        public ushort FIFO_Read(ref byte[] outbuf, ushort len)
        {
            ushort i = 0;
            for (i = 0; i < len; i++)
            {
                if (next_out != next_in)
                {
                    outbuf[i] = FIFOBuf[next_out++];
                    if (next_out >= FIFOBufMax)
                        next_out = 0;
                }
                else //读取完毕
                {
                    break;
                }
            }
            // The count actually copied, which is less than len when the buffer ran empty.
            return (i);
        }

        // 向缓冲中写入指定长度的数据
        public void FIFO_Write(byte[] inbuf, ushort len)
        {
            ushort i = 0;
            for (i = 0; i < len; i++)
            {
                FIFOBuf[next_in++] = inbuf[i];
                if (next_in >= FIFOBufMax)
                    next_in = 0;
            }
        }
        public void FIFO_Discard_All()
        {
            // Empties the buffer by moving the write index onto the read index; the stored bytes
            // are not cleared.
            next_in = next_out;
        }
    }
}
