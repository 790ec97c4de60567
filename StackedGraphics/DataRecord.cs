/*
 * One sample of the readings: a value for every DataRecordType, 0 until set.
 */
using System;

namespace StackedGraphics
{
    public class DataRecord
    {
        private readonly float[] values = new float[Enum.GetValues(typeof(DataRecordType)).Length];

        public float this[DataRecordType type]
        {
            get
            {
                return values[(int)type];
            }
            set
            {
                values[(int)type] = value;
            }
        }
    }
}
