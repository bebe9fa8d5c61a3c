/*
 * Wraps the runtime time stamp and quality of a value and provides ready-made attribute sets. Each
 * static property builds a new value on every read, so NowAndGood and NowAndGoodManual carry the
 * UTC time of that read.
 */
using System;
using System.Xml;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
    public struct ValueAttributes
    {
        public RuntimeValueAttributes RuntimeAttributes;

        public ValueAttributes(RuntimeValueAttributes runtime_attrs)
        {
            RuntimeAttributes = runtime_attrs;
        }

        public void SaveToXML(XmlWriter text_writer)
        {
            RuntimeAttributes.SaveToXML(text_writer);
        }
        
        public static ValueAttributes NowAndGood
        { get { return (new ValueAttributes(new RuntimeValueAttributes(DateTime.UtcNow, ValueQuality.Good))); } }
        public static ValueAttributes NowAndGoodManual
        { get { return (new ValueAttributes(new RuntimeValueAttributes(DateTime.UtcNow, (ValueQuality.Good | ValueQuality.Manual)))); } }
        /// <summary>
        /// Pairs the earliest possible time with Bad quality.
        /// </summary>
        public static ValueAttributes MinAndBad
        { get { return (new ValueAttributes(new RuntimeValueAttributes(DateTime.MinValue, ValueQuality.Bad))); } }
    }
}
