using System;
using System.IO;
using System.Xml;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Data {
    /// <summary>
    /// 
    ///   Структура, хранящая элемент ТПГ: период и значения.
    /// 
    /// </summary>
    public struct TPGItem : IComparable {

        // Время начала.
        public TimeSpan Start;
        // Время конца.
        public TimeSpan End;

        // Значения для каждого типа данных.
        public bool BoolValue;
        public Int64 Int64Value;
        public double DoubleValue;
        public string StringValue;

        // "Уникальный" номер .
        public int ID;

        // Нулевое значение.
        public static readonly TPGItem Zero = new TPGItem(TimeSpan.Zero, TimeSpan.Zero, false, 0, 0, String.Empty, 0);

            
        /// <summary>
        /// 
        ///   Конструктор.
        /// 
        /// </summary>
        /// <param name="start">Время начала</param>
        /// <param name="end">Время конца</param>
        /// <param name="bool_val">Булево значение</param>
        /// <param name="int64_val">Цело-численное значение</param>
        /// <param name="double_val">Дробное значение</param>
        /// <param name="string_val">Строковое значение</param>
        /// <param name="ID_val">Номер элемента</param>
        public TPGItem(TimeSpan start, TimeSpan end,
                       bool bool_val, Int64 int64_val, double double_val, String string_val,
                       int ID_val) {
            Start = start;
            End = end;
            BoolValue = bool_val;
            Int64Value = int64_val;
            DoubleValue = double_val;
            StringValue = string_val;
            ID = ID_val;
        }

        
        /// <summary>
        /// 
        ///   Параметр для оценки равенства двух элементов.
        ///   Возвращает true, если все поля со значениями
        ///   двг элементов равны.
        ///   Начало периода влияет на результат работы.
        /// 
        /// </summary>
        public static bool operator ==(TPGItem i1, TPGItem i2) {
            // Equality checks the four values and Start only; End and ID are ignored, so items
            // differing only in those compare equal.
            return (i1.Int64Value == i2.Int64Value)
                && (i1.BoolValue == i2.BoolValue)
                && (i1.DoubleValue == i2.DoubleValue)
                && (i1.StringValue == i2.StringValue)
                && (i1.Start == i2.Start)
                ;
        }
        public static bool operator !=(TPGItem i1, TPGItem i2) {
            return !(i1 == i2);
        }

        
        /// <summary>
        /// 
        ///   Конвертирует XML-узел в структуру TPGItem.
        /// 
        /// </summary>
        /// <param name="item_node">XML-узел</param>
        /// <returns>Структура TPGItem</returns>
        public static TPGItem LoadFromXML(XmlNode item_node) {
            TPGItem i = new TPGItem();
            // Elements are matched by name in any order; unknown ones are skipped, and missing
            // ones keep their defaults, so StringValue stays null.
            foreach (XmlNode tpg_item_conf_node in item_node) {
                switch (tpg_item_conf_node.Name) {
                    case "Start":
                        i.Start = new TimeSpan(XmlConvert.ToInt64(tpg_item_conf_node.InnerText));
                        break;
                    case "End":
                        i.End = new TimeSpan(XmlConvert.ToInt64(tpg_item_conf_node.InnerText));
                        break;
                    case "Bool":
                        // Lowered first because XmlConvert.ToBoolean accepts only lowercase
                        // "true"/"false" (or "1"/"0").
                        i.BoolValue = XmlConvert.ToBoolean(tpg_item_conf_node.InnerText.ToLower());
                        break;
                    case "Double":
                        i.DoubleValue = XmlConvert.ToDouble(tpg_item_conf_node.InnerText);
                        break;
                    case "Int64":
                        i.Int64Value = XmlConvert.ToInt64(tpg_item_conf_node.InnerText);
                        break;
                    case "String":
                        i.StringValue = tpg_item_conf_node.InnerText;
                        break;
                    case "ID":
                        i.ID = XmlConvert.ToInt32(tpg_item_conf_node.InnerText);
                        break;
                }
            }
            return i;
        }

        public static int GetBackwardCompatibilityID(TPGItem tpgItem) {
            // Example: true, 5 and 2.5 give 1 + 5 + 2500 = 2506; the double is multiplied by 1000
            // and truncated toward zero.
            return ((tpgItem.BoolValue) ? 1 : 0) + (int)tpgItem.Int64Value + (int)(tpgItem.DoubleValue * 1000);
        }

        
        /// <summary>
        /// 
        ///   Записывает поля структуры в XML-документ.
        /// 
        /// </summary>
        /// <param name="writer">
        ///   Поток, в который записывается документ.
        /// </param>
        public void SaveToXML(XmlWriter writer) {
            // Times are written as ticks so LoadFromXML can rebuild them with new TimeSpan(long).
            writer.WriteElementString("Start", XmlConvert.ToString(Start.Ticks));
            writer.WriteElementString("End", XmlConvert.ToString(End.Ticks));

            writer.WriteElementString("Bool", XmlConvert.ToString(BoolValue));
            writer.WriteElementString("Double", XmlConvert.ToString(DoubleValue));
            writer.WriteElementString("Int64", XmlConvert.ToString(Int64Value));
            // No flag records null here, unlike the binary form.
            writer.WriteElementString("String", StringValue);
            writer.WriteElementString("ID", XmlConvert.ToString(ID));
        }

        
        /// <summary>
        /// 
        ///   Загружает элемент из средства чтения.
        /// 
        /// </summary>
        /// <param name="reader">Средство чтения</param>
        public void Read(BinaryReader reader) {
            // Fields must be read in exactly the order Write emits them: Start, End, Bool, Double,
            // Int64, string flag, string, ID.
            Start = new TimeSpan(reader.ReadInt64());
            End = new TimeSpan(reader.ReadInt64());

            BoolValue = reader.ReadBoolean();
            DoubleValue = reader.ReadDouble();
            Int64Value = reader.ReadInt64();
            // The flag keeps null apart from an empty string across the round trip.
            bool hasValue = reader.ReadBoolean();
            if (hasValue) {
                StringValue = reader.ReadString();
            }
            else {
                StringValue = null;
            }
            ID = reader.ReadInt32();
        }

        
        /// <summary>
        /// 
        ///   Записывает элемент в средство записи.
        /// 
        /// </summary>
        /// <param name="writer">Средство записи</param>
        public void Write(BinaryWriter writer) {
            // This method changes the struct in place, so calling it on a copy, such as a list
            // element, leaves the stored item unchanged.
            writer.Write(Start.Ticks);
            writer.Write(End.Ticks);

            writer.Write(BoolValue);
            writer.Write(DoubleValue);
            writer.Write(Int64Value);
            writer.Write(StringValue != null);
            if (StringValue != null) {
                writer.Write(StringValue);
            }

            writer.Write(ID);
        }
         

        ////////////////////////////////////////
        //  Общие методы для типов.
        ////////////////////////////////////////
        
        /// <summary>
        /// 
        ///   Сравнить.
        /// 
        /// </summary>
        /// <param name="obj">Сравниваемый объект.</param>
        /// <returns>Результат сравнения</returns>
        public int CompareTo(object obj) {
            if (obj is TPGItem) {
                // Orders by Start alone, so items with equal Start compare as 0 whatever their
                // values. Any non-TPGItem argument, null included, gives -1.
                return Start.Ticks.CompareTo(((TPGItem)obj).Start.Ticks);
            }
            return -1;
        }

        
        /// <summary>
        /// 
        ///   Возвращает строковое представление структуры.
        /// 
        /// </summary>
        /// <returns>Строковое представление структуры.</returns>
        public override string ToString() {
            // Shows Start and the values only; End and ID are omitted.
            return "TPG Item: " + Start + " - " + BoolValue + "/" + DoubleValue + "/" + Int64Value + "/" + StringValue;
        }
    }
}
