/*
 * Converts loosely typed values, such as database cells, strings and boxed objects, into typed
 * numbers, dates and strings, and moves data between DataTable, JSON, XML and typed lists. The
 * scalar converters share one pattern: null or DBNull returns false at once, otherwise the text of
 * obj.ToString() is parsed, and the result goes into the ref argument only on success. The
 * ToXxxToString helpers call the matching scalar converter and then format its value. The
 * collection converters use reflection to map public properties and fields to table columns and
 * back. No state is shared between calls.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data;

using System.Collections;
using System.Web.Script.Serialization;
using System.Reflection;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
namespace ZALLEVIO.Tool
{
    public class DataConvert
    {
        /// <summary>
        /// Fixed date patterns for the date helpers; in Format_yyyy_MM_dd_HH_00 the trailing "00"
        /// is not a format specifier and is copied literally, so 14:37 prints as "14:00".
        /// </summary>
        public const string Format_yyyyMMddHHmmss  = "yyyyMMddHHmmss";
        public const string Format_yyyy_MM_dd_HH_mm_ss = "yyyy-MM-dd HH:mm:ss";
        public const string Format_yyyy_MM_dd = "yyyy-MM-dd";
        public const string Format_yyyy_MM_dd_HH_00 = "yyyy-MM-dd HH:00";
        public static bool ToInt16(object obj, ref Int16 result)
        {
            bool success = false;

            if (obj == null || Convert.IsDBNull(obj))
            {
                return success;
            }
            string value = obj.ToString();
            Int16 int16Value = 0;

            // Int16.TryParse rejects decimals and out-of-range text, so those cases fall through
            // to the double path below.
            success = Int16.TryParse(value, out int16Value);

            if (!success)
            {
                double doubleValue = 0d;
                // The double path accepts text such as "12.5" or "1e3"; Convert.ToInt16 then
                // rounds half to even, so "12.5" gives 12 and "13.5" gives 14.
                success = double.TryParse(value, out doubleValue);
                if (success)
                {
                    try
                    {
                        // Text such as "40000" parses as a double but throws OverflowException
                        // here, which turns into a false return; result keeps the caller's value
                        // whenever the call fails.
                        result = Convert.ToInt16(doubleValue);
                    }
                    catch (OverflowException)
                    {
                        success = false;
                    }
                }

            }
            else
            {
                result = int16Value;
            }
            return success;
        }
        public static bool ToInt32(object obj, ref Int32 result)
        {
            bool success = false;

            if (obj == null || Convert.IsDBNull(obj))
            {
                return success;
            }
            string value = obj.ToString();
            Int32 intValue = 0;

            success = Int32.TryParse(value, out intValue);

            if (!success)
            {
                double doubleValue = 0d;
                success = double.TryParse(value, out doubleValue);
                if (success)
                {
                    try
                    {
                        // Same fallback as ToInt16: "7.6" yields 8, and a value beyond Int32 range
                        // makes the call return false.
                        result = Convert.ToInt32(doubleValue);
                    }
                    catch (OverflowException)
                    {
                        success = false;
                    }
                }

            }
            else
            {
                result = intValue;
            }
            return success;
        }

        public static bool ToInt64(object obj, ref Int64 result)
        {
            bool success = false;
            // Unlike the Int16 and Int32 versions, result is overwritten before any check, so
            // every failed call leaves -9999 in it rather than the caller's value.
            result = -9999;
            if (obj == null || Convert.IsDBNull(obj))
            {
                return success;
            }
            string value = obj.ToString();
            Int64 longValue = 0;

            success = Int64.TryParse(value, out longValue);

            if (!success)
            {
                double doubleValue = 0d;
                success = double.TryParse(value, out doubleValue);
                if (success)
                {
                    try
                    {
                        // Rounds like the other integer converters; a double beyond Int64 range
                        // throws OverflowException and is reported as failure.
                        result = Convert.ToInt64(doubleValue);
                    }
                    catch (OverflowException)
                    {
                        success = false;
                    }
                }

            }
            else
            {
                result = longValue;
            }
            return success;
        }


        public static bool ToDateTime(object obj, string format, ref System.DateTime time)
        {
            // Wraps the single format in an array so both overloads share one parsing path.
            return ToDateTime(obj, new string[] { format }, ref time);
        }

        private static bool ToDateTime(object obj, string[] arrFormat, ref System.DateTime time)
        {
            
            bool success = false;

            if (obj == null || Convert.IsDBNull(obj))
            {
                return success;
            }
            // The exact-format attempt uses zh-CN date symbols, independent of the thread culture.
            DateTimeFormatInfo dtfi = new CultureInfo("zh-CN", false).DateTimeFormat;
            string value = obj.ToString();
            DateTime dt = new DateTime();
            success = DateTime.TryParseExact(value, arrFormat, dtfi, DateTimeStyles.None, out dt);
            if (success)
            {
                time = dt;
            }
            else
            {
                // If no exact format matches, a free-form parse with the current culture is tried,
                // so "2/3/2020"-style text can still succeed even though it matches none of the
                // given formats.
                if (DateTime.TryParse(value, out dt))
                {
                    success = true;
                    time = dt;
                }
            }
            
            return success;

        }


        public static bool ToString(object obj, ref string result)
        {
            bool success = false;

            if (obj == null || Convert.IsDBNull(obj))
            {
                return success;
            }


            // Any non-null, non-DBNull object succeeds, with its ToString text as the result.
            result = obj.ToString();
            success = true;
            return success;
        }


        public static bool ToDouble(object obj, int unit, ref double result)
        {
            bool success = false;

            if (obj == null || Convert.IsDBNull(obj))
            {
                return success;
            }
            string value = obj.ToString();
            double doubleValue = 0d;

            // The value is parsed first and then rounded by formatting to the wanted number of
            // decimals and parsing back; for unit 2, "3.14159" formats as "3.14" and is re-parsed
            // to 3.14.
            success = double.TryParse(value, out doubleValue);

            if (success)
            {
                result = doubleValue;
                string format = GetDoubleFormat(unit);
                // GetDoubleFormat always returns a non-empty string, so this branch never changes
                // the format.
                if (format == null)
                {
                    format = string.Empty;
                }
                value = result.ToString(format);
                success = double.TryParse(value, out doubleValue);
                if (success)
                {
                    result = doubleValue;
                }
                
            }
            return success;
        }


        public static bool Int16ToString(object obj, ref string result)
        {
            bool success = false;

            if (obj == null || Convert.IsDBNull(obj))
            {
                return success;
            }
            Int16 value = 0;

            // Normalizes the input through the numeric converter, so text like "7.6" comes back as
            // the canonical "8".
            success = ToInt16(obj, ref value);
            if (success)
            {

                result = value.ToString();

            }
            return success;
        }

        public static bool Int32ToString(object obj, ref string result)
        {
            bool success = false;

            if (obj == null || Convert.IsDBNull(obj))
            {
                return success;
            }
            Int32 value = 0;

            success = ToInt32(obj, ref value);
            if (success)
            {

                result = value.ToString();

            }
            return success;
        }

        public static bool Int64ToString(object obj, ref string result)
        {
            bool success = false;

            if (obj == null || Convert.IsDBNull(obj))
            {
                return success;
            }
            Int64 value = 0;

            success = ToInt64(obj, ref value);
            if (success)
            {

                result = value.ToString();

            }
            return success;
        }

        public static bool DoubleToString(object obj, int unit, ref  string result)
        {
            bool success = false;

            if (obj == null || Convert.IsDBNull(obj))
            {
                return success;
            }
            Double value = 0d;

            success = ToDouble(obj, unit, ref value);
            if (success)
            {
                string format = GetDoubleFormat(unit);
                result = value.ToString(format);
           
            }
            return success;
        }

        public static bool DateTimeToString(object obj, string format, ref string result)
        {
            bool success = false;

            if (obj == null || Convert.IsDBNull(obj))
            {
                return success;
            }

            System.DateTime value = new DateTime();
           
            // The caller's format is used for parsing the input as well as for the output text.
            success = ToDateTime(obj, format, ref value);
            if (success)
            {
                // A null or empty format only changes the output pattern here, to yyyy-MM-dd
                // HH:mm:ss.
                if (string.IsNullOrEmpty(format))
                {
                    format = Format_yyyy_MM_dd_HH_mm_ss;
                }
                result = value.ToString(format);
            }
            return success;
        }

        public static System.Data.DataTable JsonToDataTable(string json)
        {
            DataTable dataTable = new DataTable();  //实例化
            try
            {
                JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
                javaScriptSerializer.MaxJsonLength = Int32.MaxValue; //取得最大数值
                // Expects a JSON array of objects; each object is read as a string-keyed
                // dictionary.
                ArrayList arrayList = javaScriptSerializer.Deserialize<ArrayList>(json);
                if (arrayList.Count > 0)
                {
                    foreach (Dictionary<string, object> dictionary in arrayList)
                    {
                        // An object with no keys ends the conversion, returning only the rows
                        // built so far.
                        if (dictionary.Keys.Count == 0)
                        {
                            return dataTable;
                        }
                        // Columns come from the keys of the first object, all typed as string;
                        // later objects are expected to use the same keys.
                        if (dataTable.Columns.Count == 0)
                        {
                            foreach (string key in dictionary.Keys)
                            {
                                dataTable.Columns.Add(key, typeof(string));
                            }
                        }
                        DataRow dataRow = dataTable.NewRow();
                        foreach (string key in dictionary.Keys)
                        {
                            // A key that has no column, or an array element that is not an object,
                            // throws and is handled by the catch below.
                            dataRow[key] = dictionary[key];
                        }
                        dataTable.Rows.Add(dataRow);
                    }
                }
            }
            catch (Exception e)
            {
                
                // Any failure, including null or malformed JSON, is logged and the table is
                // returned as far as it was filled.
                LogFile.AddErrorLog(e);
            }
            return dataTable;
        }
        /// <summary>
        /// DataTable转换为Json格式
        /// </summary>
        /// <param name="table">DataTable</param>
        public static string DataTableToJson(DataTable table)
        {
            JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
            javaScriptSerializer.MaxJsonLength = Int32.MaxValue; //取得最大数值
            ArrayList arrayList = new ArrayList();
            foreach (DataRow dataRow in table.Rows)
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                foreach (DataColumn dataColumn in table.Columns)
                {
                    // Every cell becomes its ToString text, so DBNull becomes an empty string and
                    // all JSON values are strings.
                    dictionary.Add(dataColumn.ColumnName, dataRow[dataColumn.ColumnName].ToString());
                }
                arrayList.Add(dictionary);
            }
            return javaScriptSerializer.Serialize(arrayList); //返回一个json字符串
        }
        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                // A null object gives an empty string rather than the JSON literal null.
                return string.Empty;
            }

            string jsonText = JsonConvert.SerializeObject(obj);

            return jsonText;
        }
        public static T JsonToObject<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                // Any deserialization error yields default(T), so callers cannot tell bad JSON
                // from a JSON null.
                return default(T);
            }
        }


        /// <summary>
        /// 将集合类转换成DataTable
        /// </summary>
        /// <param name="list"></param>
        public static DataTable ToDataTable<T>(IList<T> list)
        {
            // Null property names select every public property and field as a column.
            DataTable dtResult = ToDataTable<T>(list,null,null);
            return dtResult;
        }


        /// <summary>
        /// 将集合类转换成DataTable
        /// </summary>
        /// <param name="arrPropertyName">生成表列的属性名</param>
        public static DataTable ToDataTable<T>(IList<T> list, string[] arrPropertyName)
        {
            DataTable dtResult = ToDataTable<T>(list, arrPropertyName, null);
            return dtResult;
        }



        /// <param name="arrPropertyName">生成表列的属性名</param>
        /// <param name="arrTableColumnName">Table列的名字</param>
        public static DataTable ToDataTable<T>(IList<T> list, string[] arrPropertyName, string[] arrTableColumnName)
        {
            List<string> lstProperty = new List<string>();
            if (arrPropertyName != null)
            {
                lstProperty.AddRange(arrPropertyName);
            }


            //创建属性的集合    
            DataTable dtTable = new DataTable();
            //把所有的public属性加入到集合 并添加DataTable的列
            if (list.Count > 0)
            {
                var firstItem = list[0];
                // The schema follows the runtime type of the first item, not T, so every item is
                // read with these same PropertyInfo and FieldInfo objects.
                PropertyInfo[] arrPropertyInfo = firstItem.GetType().GetProperties();


                foreach (PropertyInfo pi in arrPropertyInfo)
                {
                    // Float columns are stored as Decimal, and Nullable<X> becomes a column of X,
                    // because DataTable columns cannot be nullable value types.
                    Type colType = (pi.PropertyType == typeof(float) ? typeof(Decimal) : Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType);
                    // Columns keep reflection order, not the order of arrPropertyName; an empty
                    // arrPropertyName selects nothing, and the table is returned empty below.
                    if (arrPropertyName == null)
                    {
                        dtTable.Columns.Add(pi.Name, colType);
                    }
                    else
                    {
                        if (lstProperty.Contains(pi.Name))
                        {
                            dtTable.Columns.Add(pi.Name, colType);
                        }
                    }
                        

                }
                // Only public instance fields declared directly on the item's type are added,
                // after all properties.
                FieldInfo[] arrFieldInfo = list[0].GetType().GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance |
                    BindingFlags.Public);
                foreach (FieldInfo fi in arrFieldInfo)
                {
                    Type colType = (fi.FieldType == typeof(float) ? typeof(Decimal) : Nullable.GetUnderlyingType(fi.FieldType) ?? fi.FieldType);
                    if (arrPropertyName == null)
                    {
                        dtTable.Columns.Add(fi.Name, colType);
                    }
                    else
                    {
                        if (lstProperty.Contains(fi.Name))
                        {
                            dtTable.Columns.Add(fi.Name, colType);
                        }
                    }
                }

                if (dtTable.Columns.Count == 0)
                {
                    return dtTable;
                }


                //写入DataTable的记录
                for (int i = 0; i < list.Count; i++)
                {
                    List<object> lstValue = new List<object>();
                    //根据指定的属性获取属性值
                    foreach (PropertyInfo propertyInfo in arrPropertyInfo)
                    {
                        // Values are collected with the same filter and order as the columns
                        // above, so each value array lines up with the columns by position.
                        if (lstProperty.Count == 0)
                        {
                            lstValue.Add(propertyInfo.GetValue(list[i], null));
                        }
                        else
                        {
                            if (lstProperty.Contains(propertyInfo.Name))
                            {
                                lstValue.Add(propertyInfo.GetValue(list[i], null));
                            }
                        }
                        
                        
                    }
                    foreach (FieldInfo fieldInfo in arrFieldInfo)
                    {
                        if (lstProperty.Count == 0)
                        {
                            lstValue.Add(fieldInfo.GetValue(list[i]));
                        }
                        else
                        {
                            if (lstProperty.Contains(fieldInfo.Name))
                            {
                                lstValue.Add(fieldInfo.GetValue(list[i]));
                            }
                        }
                        
                        
                    }
                    dtTable.Rows.Add(lstValue.ToArray());
                }
            }
            if (arrTableColumnName != null)
            {
                // Renaming happens only when both name arrays have equal length and every listed
                // name became a column.
                if (arrPropertyName.Length == arrTableColumnName.Length)
                {
                    if (dtTable.Columns.Count == arrTableColumnName.Length)
                    {
                        for (int i = 0; i < dtTable.Columns.Count; i++)
                        {
                            // Columns are found by property name, so pairs go by array index, not
                            // column position: with names {"B","A"} and new names {"Bee","Ay"},
                            // column B becomes Bee even if A comes first.
                            dtTable.Columns[arrPropertyName[i]].ColumnName = arrTableColumnName[i];
                        }
                    }
                }
            }
            return dtTable;
        }

        /// <summary>
        /// 将DataTable转换成泛类型集合List
        /// </summary>
        /// <param name="table">DataTable</param>
        /// <returns>泛类型集合</returns>
        public static IList<T> ToList<T>(DataTable table)
        {
            // A null or empty table gives an empty list rather than null.
            if (table == null || table.Rows.Count == 0)
            {
                return new List<T>();
            }
            IList<T> list = new List<T>();

            T value = default(T);
            foreach (DataRow row in table.Rows)
            {
                // T must have a public parameterless constructor, and each row gets a fresh
                // instance.
                value = Activator.CreateInstance<T>();
               


                foreach (DataColumn column in row.Table.Columns)
                {
                    object propvalue = row[column.ColumnName];
                    // Columns match properties by exact, case-sensitive name; columns without a
                    // matching writable property are skipped.
                    PropertyInfo prop = value.GetType().GetProperty(column.ColumnName);
               
                    if (prop != null)
                    {
                        
                        if (prop.CanWrite)
                        {
                            // Null and DBNull cells leave the property at whatever the constructor
                            // set.
                            if (propvalue != null && !Convert.IsDBNull(propvalue))
                            {
                                // A value already of the property type is assigned as-is;
                                // otherwise it is converted to the underlying type, so an Int64
                                // cell of 5 fills an int? property with 5, and a failed conversion
                                // throws to the caller.
                                prop.SetValue(value, prop.PropertyType.IsInstanceOfType(propvalue) ? propvalue : Convert.ChangeType(propvalue, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType), null);
                            }
                            
                        }                       
                    }
                }
                
                list.Add(value);
                
            }
            return list;

        }
        public static DataTable ToDataTable(DataRow[] arrRow)
        {
            if (arrRow == null || arrRow.Length == 0)
            {
                return new DataTable();
            }
            // Clone copies only the schema of the first row's table, so all rows are expected to
            // fit that schema.
            DataTable dtResult = arrRow[0].Table.Clone();

            for (int i = 0; i < arrRow.Length; i++)
            {
                // LoadDataRow adds each row as Unchanged; if the cloned schema has a primary key,
                // a row with a matching key updates the existing row instead of adding one.
                dtResult.LoadDataRow(arrRow[i].ItemArray, true);
            }
            return dtResult;
        }

        public static string ToXml(DataTable table)
        {
            // DataTable XML serialization fails when TableName is empty, so a fixed default name
            // is set; this changes the caller's table.
            if (string.IsNullOrEmpty(table.TableName))
            {
                table.TableName = "结果集";
            }
            StringBuilder sb = new StringBuilder();
            XmlWriter writer = XmlWriter.Create(sb);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(DataTable));
            xmlSerializer.Serialize(writer, table);
            // Closing the writer flushes the XML into the builder before it is read.
            writer.Close();         
            return sb.ToString();
        }
        private static string GetDoubleFormat(int unit)
        {
            string decimalsFormat = string.Empty;

            // A unit of zero or less rounds to whole numbers; otherwise unit zeros follow the
            // point, so unit 3 gives "0.000".
            if (unit <= 0)
            {
                decimalsFormat = "0";
            }
            else
            {
                decimalsFormat = decimalsFormat.PadLeft(unit, '0');
                decimalsFormat = "0." + decimalsFormat;
            }

            return decimalsFormat;
        }


        /// <summary>
        /// Unlike the other members this is an instance method, so it needs a DataConvert object.
        /// </summary>
        public string ConvertSubscriptNumber(int num)
        {
            StringBuilder res = new StringBuilder();
            char c;
            string numText = num.ToString();
            for (int i = 0; i < numText.Length; i++)
            {
                c = numText[i];
                // Digits map by offset onto the Unicode subscript digits starting at U+2080 and
                // the minus sign onto U+208B, so -12 becomes "₋₁₂".
                res.Append(c == '-' ? '\u208B' : (char)(c - '0' + '\u2080'));
            }
            return res.ToString();
        }
    }
}
