/*
 * Turns every digital series into an analog one before passing the data on. Each distinct string
 * value gets an integer code from the data point's DigitalAnalogDictionary, and the series is
 * drawn as steps. The new series are appended to AnalogData and DigitalData is cleared, so later
 * stages see analog data only.
 */
#region

using System.Collections.Generic;
using RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain;
using RALROVO.Graphs.EvsaLia.JalmeDorExportDataModel;

#endregion


namespace RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain
{
    public class DigitalAnalogFilter : AbstractFilter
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
            ConvertDigitalDataToAnalog(e.ObtainedData);
            base.OnProcessData(e);
        }

        #endregion

        #region Normalization

        private void ConvertDigitalDataToAnalog(ObtainedData obtainedData)
        {
            #region conversion

            foreach (DataPointWithValues<string> dataPointWithValues in obtainedData.DigitalData)
            {
                if (CancelPending)
                {
                    return;
                }
                DataPointWithValues<double> tempDataAnalog = new DataPointWithValues<double>(dataPointWithValues.Guid, dataPointWithValues.DataPoint);
                // The dictionary belongs to the exported data point and is extended in place, so
                // codes given to new strings stay fixed for later requests.
                Dictionary<string, int> valuesDictionary = tempDataAnalog.DataPoint.RcExportedDataPoint.DigitalAnalogDictionary;
                    int valuesAnalog = 0;
                    // The next free code is one above the largest existing one, or 0 for an empty
                    // dictionary. Example: {A: 0, B: 3} gives 4.
                    foreach (KeyValuePair<string, int> keyValuePair in valuesDictionary)
                    {
                        if (keyValuePair.Value >= valuesAnalog)
                        {
                            valuesAnalog = keyValuePair.Value + 1;
                        }
                    }
                double previousValue = 0;
                foreach (DataPointValue<string> tempDataDigital in dataPointWithValues.Values)
                {
                    if (CancelPending)
                    {
                        return;
                    }
                    double tempValue = 0;
                    if (valuesDictionary.ContainsKey(tempDataDigital.Value) == false)
                    {
                        valuesDictionary.Add(tempDataDigital.Value, valuesAnalog);
                        valuesAnalog++;
                    }
                    tempValue = valuesDictionary[tempDataDigital.Value];
                    // On a change, an extra sample with the previous code at the same instant
                    // makes a vertical step. Example: with OFF = 0 and ON = 1, the samples ON at
                    // t1, ON at t2 and OFF at t3 give (t1,0), (t1,1), (t2,1), (t3,1), (t3,0);
                    // because previousValue starts at 0, the first step rises from 0.
                    if (previousValue != tempValue)
                    {
                        tempDataAnalog.Values.Add(new DataPointValue<double>(tempDataDigital.TimeStamp, previousValue, tempDataDigital.Value, tempDataDigital.TimeStampIndex));
                    }
                    tempDataAnalog.Values.Add(new DataPointValue<double>(tempDataDigital.TimeStamp, tempValue, tempDataDigital.Value, tempDataDigital.TimeStampIndex));
                    previousValue = tempValue;
                }
                obtainedData.AnalogData.Add(tempDataAnalog);
            }
            // An early return on cancel skips this, leaving the digital series in place next to
            // any analog ones already added.
            obtainedData.DigitalData.Clear();

            #endregion
        }

        #endregion

    }

}
