/*
 * Holds a start and end time and a demo flag, with a "start,end,0|1" text form and a compact
 * binary form. Both readers merge rather than overwrite, keeping the larger time and OR-ing the
 * flag, so loading several sources keeps the maximum.
 */
using System;
using System.IO;

namespace TheBridge.Storage
{
    internal class StartAndEndTime
    {
        public long EndTime;
        public bool ForDemo;
        public long StartTime;

        public StartAndEndTime()
        {
            Reset();
        }

        public long MaxTime => Math.Max(StartTime, EndTime);

        public void Reset()
        {
            StartTime = 0;
            EndTime = 0;
            ForDemo = false;
        }

        public override string ToString()
        {
            return StartTime + "," + EndTime + (ForDemo ? ",1" : ",0");
        }

        public void ToBinaryBuffer(BinaryWriter binaryWriter)
        {
            // Zero stays zero; other times become a 32-bit count of 25000000-unit steps past a
            // fixed offset, so reading back rounds down, e.g. offset+50000001 is written as 2 and
            // read as offset+50000000.
            binaryWriter.Write(StartTime == 0 ? 0 : (int) ((StartTime - 634925952000000000L)/25000000L));
            binaryWriter.Write(EndTime == 0 ? 0 : (int) ((EndTime - 634925952000000000L)/25000000L));
            binaryWriter.Write((byte) (ForDemo ? 1 : 0));
        }

        public void FromBinaryBuffer(BinaryReader binaryReader)
        {
            var s = (long) binaryReader.ReadInt32();
            StartTime = Math.Max(StartTime, s == 0L ? 0L : s*25000000L + 634925952000000000L);
            s = binaryReader.ReadInt32();
            EndTime = Math.Max(EndTime, s == 0L ? 0L : s*25000000L + 634925952000000000L);
            ForDemo |= binaryReader.ReadByte() == 1;
        }

        public void FromString(string input)
        {
            // Input without exactly three fields is ignored; an unparsable number becomes 0, which
            // never lowers a non-negative stored time.
            string[] array = input.Split(',');
            if (array.Length == 3)
            {
                long longHelper;
                long.TryParse(array[0], out longHelper);
                long longHelper2;
                long.TryParse(array[1], out longHelper2);
                ForDemo |= array[2].Equals("1");
                StartTime = Math.Max(StartTime, longHelper);
                EndTime = Math.Max(EndTime, longHelper2);
            }
        }
    }
}
