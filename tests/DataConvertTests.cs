/*
 * Checks DataConvert through its public results only: each test feeds fixed inputs and compares
 * the output values, the values written through ref parameters and the boolean success flags. Item
 * mixes three properties (a reference type, a float and a nullable int) with one public field, so
 * the reflection-based conversions meet each of these kinds. The bad-JSON case reads the shared
 * error log through TempFolder.LoggedBy, so it expects the log under the base directory to be
 * writable. The other tests touch no files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Xunit;
using ZALLEVIO.Tool;

namespace ZALLEVIO.Tests
{
    public class DataConvertTests
    {
        public class Item
        {
            public string Name { get; set; }
            public float Price { get; set; }
            public int? Stock { get; set; }
            public int Count;
        }

        [Fact]
        public void ToIntegersRoundDecimalTextAndRejectNonNumbers()
        {
            // Each target starts at 0, so a passing assert proves the call wrote the value.
            short s = 0;
            int i = 0;
            long l = 0;
            Assert.True(DataConvert.ToInt16("12", ref s));
            Assert.Equal(12, s);
            // Decimal text is accepted and rounded: 12.6 becomes 13, -7.6 becomes -8, and
            // 9000000000.7 becomes 9000000001, which needs the 64-bit version.
            Assert.True(DataConvert.ToInt16("12.6", ref s));
            Assert.Equal(13, s);
            Assert.True(DataConvert.ToInt32("-7.6", ref i));
            Assert.Equal(-8, i);
            Assert.True(DataConvert.ToInt64("9000000000.7", ref l));
            Assert.Equal(9000000001L, l);

            // Each of these inputs must fail for all three widths.
            foreach (object bad in new object[] { null, DBNull.Value, "abc", "1e20" })
            {
                Assert.False(DataConvert.ToInt16(bad, ref s));
                Assert.False(DataConvert.ToInt32(bad, ref i));
                Assert.False(DataConvert.ToInt64(bad, ref l));
                // After a failed call the long target is expected to hold -9999 rather than keep
                // its old value; the short and int targets are not checked here.
                Assert.Equal(-9999L, l);
            }
        }

        [Fact]
        public void ToDateTimeAndDateTimeToString()
        {
            DateTime time = DateTime.MinValue;
            Assert.True(DataConvert.ToDateTime("20261218093005", DataConvert.Format_yyyyMMddHHmmss, ref time));
            Assert.Equal(new DateTime(2026, 12, 18, 9, 30, 5), time);

            string s = "old";
            // With a null format the text comes back unchanged, in the same yyyy-MM-dd HH:mm:ss
            // layout.
            Assert.True(DataConvert.DateTimeToString("2026-12-18 07:08:09", null, ref s));
            Assert.Equal("2026-12-18 07:08:09", s);
            Assert.True(DataConvert.DateTimeToString("2026-12-18 07:08:09", DataConvert.Format_yyyy_MM_dd, ref s));
            Assert.Equal("2026-12-18", s);
            // A failed parse leaves the ref string as the previous call set it, hence the expected
            // "2026-12-18".
            Assert.False(DataConvert.DateTimeToString("not a date", null, ref s));
            Assert.Equal("2026-12-18", s);
        }

        [Fact]
        public void NumbersToStringAndDecimals()
        {
            double d = 0;
            // 3.14159 cut to 2 decimals gives 3.14.
            Assert.True(DataConvert.ToDouble("3.14159", 2, ref d));
            Assert.Equal(3.14, d);
            Assert.False(DataConvert.ToDouble("x", 2, ref d));

            string s = null;
            Assert.True(DataConvert.DoubleToString("1.5", 3, ref s));
            Assert.Equal("1.500", s);
            // Zero decimals rounds 2.6 up to "3"; Int16ToString likewise turns "7.6" into "8", and
            // Int32ToString trims the spaces around " 42 ".
            Assert.True(DataConvert.DoubleToString("2.6", 0, ref s));
            Assert.Equal("3", s);
            Assert.True(DataConvert.Int16ToString("7.6", ref s));
            Assert.Equal("8", s);
            Assert.True(DataConvert.Int32ToString(" 42 ", ref s));
            Assert.Equal("42", s);
            Assert.True(DataConvert.Int64ToString(9000000000L, ref s));
            Assert.Equal("9000000000", s);
            Assert.False(DataConvert.Int32ToString("x", ref s));
            Assert.True(DataConvert.ToString(12.5m, ref s));
            Assert.Equal("12.5", s);
            // DBNull counts as no value and returns false.
            Assert.False(DataConvert.ToString(DBNull.Value, ref s));
        }

        [Fact]
        public void JsonToDataTableAndBackLogsBadJson()
        {
            string json = "[{\"a\":\"1\",\"b\":\"x\"},{\"a\":\"2\",\"b\":\"y\"}]";
            DataTable table = DataConvert.JsonToDataTable(json);
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("y", table.Rows[1]["b"]);
            // Converting back must reproduce the input string exactly, so key order and string
            // quoting have to survive the round trip.
            Assert.Equal(json, DataConvert.DataTableToJson(table));

            DataTable bad = null;
            // Malformed JSON must not throw; the call returns a table with no columns and logs an
            // entry naming the method.
            string logged = TempFolder.LoggedBy(() => bad = DataConvert.JsonToDataTable("{oops"));
            Assert.Empty(bad.Columns);
            Assert.Contains("DataConvert.JsonToDataTable", logged);
        }

        [Fact]
        public void ToJsonAndJsonToObject()
        {
            // Stock stays null, and Count is a field, so the round trip shows that fields are
            // carried as well as properties.
            string json = DataConvert.ToJson(new Item { Name = "a", Price = 1.5f, Count = 2 });
            Item item = DataConvert.JsonToObject<Item>(json);
            Assert.Equal("a", item.Name);
            Assert.Equal(1.5f, item.Price);
            Assert.Equal(2, item.Count);

            // Null serializes to the empty string, and bad JSON deserializes to null.
            Assert.Equal("", DataConvert.ToJson(null));
            Assert.Null(DataConvert.JsonToObject<Item>("{oops"));
        }

        [Fact]
        public void ToDataTableToListAndRows()
        {
            List<Item> list = new List<Item>
            {
                new Item { Name = "a", Price = 1.5f, Stock = 5, Count = 1 },
                new Item { Name = "b", Price = 2f, Count = 3 },
            };

            DataTable all = DataConvert.ToDataTable(list);
            // Columns follow the order properties first, then the field; the float Price becomes a
            // decimal column and the int? Stock an int column.
            Assert.Equal(new[] { "Name", "Price", "Stock", "Count" }, new[] { all.Columns[0].ColumnName, all.Columns[1].ColumnName, all.Columns[2].ColumnName, all.Columns[3].ColumnName });
            Assert.Equal(typeof(decimal), all.Columns["Price"].DataType);
            Assert.Equal(typeof(int), all.Columns["Stock"].DataType);
            Assert.Equal(new object[] { "a", 1.5m, 5, 1 }, all.Rows[0].ItemArray);
            // The null Stock of the second item is stored as DBNull.
            Assert.Equal(new object[] { "b", 2m, DBNull.Value, 3 }, all.Rows[1].ItemArray);

            DataTable chosen = DataConvert.ToDataTable(list, new[] { "Name", "Count" });
            Assert.Equal(new object[] { "a", 1 }, chosen.Rows[0].ItemArray);
            // The second array gives the output column names in the same order as the first, so
            // "Count" is stored under 数量.
            DataTable renamed = DataConvert.ToDataTable(list, new[] { "Count", "Name" }, new[] { "数量", "名称" });
            Assert.Equal(3, renamed.Rows[1]["数量"]);

            // The table holds only Name and Count, so ToList fills just those members.
            IList<Item> items = DataConvert.ToList<Item>(chosen);
            Assert.Equal("b", items[1].Name);
            Assert.Empty(DataConvert.ToList<Item>(null));

            // Select returns only item "b" (Count 3), yet the new table keeps all four columns of
            // the source.
            DataTable picked = DataConvert.ToDataTable(all.Select("Count > 1"));
            Assert.Single(picked.Rows);
            Assert.Equal(4, picked.Columns.Count);
            Assert.Equal("b", picked.Rows[0]["Name"]);
            // The cast picks the DataRow[] overload; null yields an empty table.
            Assert.Empty(DataConvert.ToDataTable((DataRow[])null).Columns);
        }

        [Fact]
        public void ToXmlNamesAnUnnamedTable()
        {
            DataTable table = new DataTable();
            table.Columns.Add("v");
            table.Rows.Add("hello");
            string xml = DataConvert.ToXml(table);
            // ToXml names the passed table itself when it has no name, so the change is visible
            // after the call.
            Assert.Equal("结果集", table.TableName);
            Assert.Contains("<v>hello</v>", xml);
        }

        [Fact]
        public void ConvertSubscriptNumber()
        {
            // Each digit of 2026 maps to its subscript character.
            Assert.Equal("₂₀₂₆", new DataConvert().ConvertSubscriptNumber(2026));
        }
    }
}
