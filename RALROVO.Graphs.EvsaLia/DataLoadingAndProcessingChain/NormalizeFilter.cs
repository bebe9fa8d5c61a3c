/*
 * Rescales each analog series whose data point has Normalize set, from the range its values
 * actually span to the data point's MinValue..MaxValue, and records the mapping in each value's
 * label. Series without the flag pass through unchanged.
 */
#region

using System;
using RALROVO.Graphs.EvsaLia.Resources;

#endregion

namespace RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain
{
    public class NormalizeFilter : AbstractFilter
    {
        public override FilterType FilterType
        {
            get
            {
                return DataLoadingAndProcessingChain.FilterType.Filter;
            }
        }

        #region Method Overrides

        public override void DataRequest(DataRequestedEventArgs e)
        {
            base.DataRequest(e);
        }

        protected override void OnProcessData(ProcessDataEventArgs e)
        {
            foreach (DataPointWithValues<double> dataPointWithValues in e.ObtainedData.AnalogData)
            {
                // On cancel the data is not passed on to the next stage.
                if (CancelPending)
                {
                    return;
                }
                if (dataPointWithValues.DataPoint.Normalize)
                {
                    NormalizeAnalogValues(dataPointWithValues);
                }

            }
            base.OnProcessData(e);
        }

        #endregion

        #region Normalization

        /// <summary>
        /// Finds the observed min and max, then maps linearly. Example: values from 10 to 30 with
        /// MinValue 0 and MaxValue 100 map 20 to (20 - 10) * 100 / 20 + 0 = 50. An empty series
        /// leaves the extremes at their start values, and the mapping loop changes nothing.
        /// </summary>
        private void NormalizeAnalogValues(DataPointWithValues<double> dataPointWithDoubleValues)
        {
            double minDataValue = double.MaxValue;
            double maxDataValue = double.MinValue;
            foreach (DataPointValue<double> dataPointValue in dataPointWithDoubleValues.Values)
            {
                if (CancelPending)
                {
                    return;
                }
                if (minDataValue > dataPointValue.Value)
                {
                    minDataValue = dataPointValue.Value;
                }
                if (maxDataValue < dataPointValue.Value)
                {
                    maxDataValue = dataPointValue.Value;
                }
            }
            // When all values are equal, the low end becomes 0 so the range is not zero wide. A
            // constant v other than 0 then maps to MaxValue, and a constant 0, with the high end
            // set to 1, maps to MinValue.
            if (minDataValue == maxDataValue)
            {
                minDataValue = 0;
                if (maxDataValue == 0)
                {
                    maxDataValue = 1;
                }
            }
            double minMaxDelta = maxDataValue - minDataValue;
            double minMaxDeltaRc = dataPointWithDoubleValues.DataPoint.MaxValue -
                                   dataPointWithDoubleValues.DataPoint.MinValue;
            foreach (DataPointValue<double> dataPointValue in dataPointWithDoubleValues.Values)
            {
                if (CancelPending)
                {
                    return;
                }
                double value = dataPointValue.Value;
                dataPointValue.Value = ((value - minDataValue)*minMaxDeltaRc)/minMaxDelta +
                                       dataPointWithDoubleValues.DataPoint.MinValue;
                // The label is prefixed with the localized normalization text, the new value and
                // the mapping (old value [observed range] -> new value [target range]), keeping
                // any earlier label below.
                dataPointValue.Label = RALROVO.Graphs.EvsaLia.Resources.NormalizeFilter.Normalization + "\n" + dataPointValue.Value +
                                       "\n(" + value + " [" + minDataValue + ", " +
                                       maxDataValue + "] -> " + dataPointValue.Value + " [" + dataPointWithDoubleValues.DataPoint.MinValue + ", " +
                                       dataPointWithDoubleValues.DataPoint.MaxValue + "])\n" + dataPointValue.Label;
            }
        }

        #endregion

    }
}
