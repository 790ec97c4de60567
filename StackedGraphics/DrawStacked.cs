/*
 * A history of samples, oldest first. DeviceService appends to dataRecords and keeps it bounded;
 * the pages read it through GetValues.
 */
using System.Collections.Generic;

namespace StackedGraphics
{
    public class DrawStacked
    {
        public List<DataRecord> dataRecords = new List<DataRecord>();

        /// <summary>
        /// The last count values of type, taken every step records and returned oldest first.
        /// A shorter history gives fewer values, and an empty one gives an empty array.
        /// </summary>
        public float[] GetValues(DataRecordType type, int count, int step)
        {
            var records = dataRecords.ToArray();
            var values = new List<float>();
            for (int i = records.Length - 1; i >= 0 && values.Count < count; i -= step)
            {
                values.Add(records[i][type]);
            }
            values.Reverse();
            return values.ToArray();
        }
    }
}
