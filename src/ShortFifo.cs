/*
 * A circular buffer of short samples with a single write pointer and two independent read
 * pointers, A and B. Both readers consume the same stream at their own pace. Every pointer starts
 * at fifoSize - 1 and is incremented before use, so the first write lands at index 0 and a read
 * pointer marks the last slot consumed. Equal write and read pointers mean empty, so each reader
 * gets an overflow flag for when the writer lands on its pointer. Nothing here takes SyncRoot;
 * callers must lock it themselves.
 */
using System;

namespace LongChat
{
    public class ShortFifo
    {
        public int fifoSize;      // must be integer
        public object SyncRoot;
        int writePointer;
        public int readPointerA;
        int readPointerB;
        public short[] Fifo;   // old I data
        public bool overFlowA;  // needed to tell AGC that incoming samples may be too large and causing corruption of data.  Perhaps need to increase AGC attack speed.
        public bool overFlowB;


        public ShortFifo(int fifoSize)
        {
            SyncRoot = new object();
            this.fifoSize = fifoSize;
            Fifo = new short[fifoSize];
            Reset();
        }

        /// <summary>
        /// Zeroes the stored samples only; pointers and flags are left as they are.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < fifoSize; i++)
            {
                Fifo[i] = 0;
            }
        }

        public void Reset()
        {
            writePointer = readPointerA = readPointerB = fifoSize - 1;
            overFlowA=overFlowB = false;
        }

        /// <summary>
        /// With fifoSize 8, write at 1 and read at 6 gives 1 + 8 - 6 = 3 unread. A full lap of
        /// writes reads as 0, which is why overFlowA exists.
        /// </summary>
        public int UnreadADataLength()
        {
            if (writePointer == readPointerA)
                return 0;
            else if (writePointer > readPointerA)
                return writePointer - readPointerA;
            else
            {
                return writePointer + fifoSize - readPointerA;
            }
        }

        /// <summary>
        /// Skips one sample for reader A without returning it.
        /// </summary>
        public void IncrementAPointer()
        {
            readPointerA += 1;
            readPointerA %= fifoSize;
        }

        public bool AReady()
        {
            if (writePointer == readPointerA)
                return false;
            else
                return true;
        }

        public bool BReady()
        {
            if (writePointer == readPointerB)
                return false;
            else
                return true;
        }

        public short ReadA()
        {
            readPointerA++;
            readPointerA %= fifoSize;
            return (Fifo[readPointerA]);
        }

        public short ReadB()
        {
            readPointerB++;
            readPointerB %= fifoSize;
            return (Fifo[readPointerB]);
        }

        /// <summary>
        /// Drops everything reader A has not yet read by jumping to the writer.
        /// </summary>
        public void ResetA()
        {
            readPointerA = writePointer;
            overFlowA = false;
        }

        public void ResetB()
        {
            readPointerB = writePointer;
            overFlowB = false;
        }

        public void Write(Int16 fifoData)
        {
            writePointer += 1;
            this.writePointer %= fifoSize;
            Fifo[writePointer] = fifoData;

            // Landing on a read pointer means that reader's unread data wrapped and was
            // overwritten.
            if (writePointer == readPointerA)
                overFlowA = true;

            if (writePointer == readPointerB)
                overFlowB = true;
        }
    }
}
