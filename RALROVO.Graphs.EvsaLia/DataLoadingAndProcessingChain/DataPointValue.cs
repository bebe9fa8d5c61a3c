/*
 * Holds one timestamped sample of a series with a display label and an index, all settable so
 * filters can rewrite samples in place.
 */
#region

using System;

#endregion

namespace RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain
{
    public class DataPointValue<T>
    {
        private DateTime m_TimeStamp;
        private T m_Value;
        private string m_Label;
        /// <summary>
        /// Passed through unchanged; DataLoader sets it to -1 and DigitalAnalogFilter copies it
        /// onto the samples it builds.
        /// </summary>
        private int m_TimeStampIndex;

        public DateTime TimeStamp
        {
            get { return m_TimeStamp; }
            set { m_TimeStamp = value; }
        }

        public T Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public string Label
        {
            get { return m_Label; }
            set { m_Label = value; }
        }

        public int TimeStampIndex
        {
            get { return m_TimeStampIndex; }
            set { m_TimeStampIndex = value; }
        }

        public DataPointValue(DateTime timeStamp, T value, string label, int timeStampIndex)
        {
            TimeStamp = timeStamp;
            Label = label;
            Value = value;
            TimeStampIndex = timeStampIndex;
        }

        /// <summary>
        /// Shows the timestamp and value only; the label and index are left out.
        /// </summary>
        public override string ToString()
        {
            return TimeStamp + " : " + Value;
        }
    }
}
