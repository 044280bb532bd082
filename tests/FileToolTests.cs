/*
 * Tests FileTool and EncodingManager against real files in a folder that belongs to each test.
 * xUnit creates a new instance for every test, so the TempFolder constructor makes a fresh folder
 * and Dispose deletes it afterwards. Write puts bytes in place, and the tests then compare the
 * files on disk, the returned flags and, for failures, the text that the error log gained.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using Xunit;
using ZALLEVIO.File;

namespace ZALLEVIO.Tests
{
    public class FileToolTests : TempFolder
    {
        /// <summary>
        /// Writes the bytes into the test's folder, replacing any file of the same name, and
        /// returns the full path.
        /// </summary>
        private string Write(string name, byte[] data)
        {
            string path = Path.Combine(temp, name);
            System.IO.File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>
        /// Assert.Same compares references, so all four overloads must return the exact shared
        /// Encoding instances and not just equal encodings.
        /// </summary>
        private static void AssertEncoding(Encoding expected, string path)
        {
            Assert.Same(expected, EncodingManager.GetType(path));
            Assert.Same(expected, FileTool.GetEncodingType(path));
            Assert.Same(expected, EncodingManager.GetType(System.IO.File.OpenRead(path)));
            Assert.Same(expected, FileTool.GetEncodingType(System.IO.File.OpenRead(path)));
        }

        [Fact]
        public void GetEncodingTypeTellsUtf8AndUtf16MarksAndFallsBackOnCutSequence()
        {
            AssertEncoding(Encoding.UTF8, Write("utf8.txt", Encoding.UTF8.GetBytes("名字,city")));
            // FF FE at the start marks UTF-16 little-endian whatever bytes follow.
            AssertEncoding(Encoding.Unicode, Write("le.txt", new byte[] { 0xFF, 0xFE, 0x41, 0x00 }));
            AssertEncoding(Encoding.Unicode, Write("le2.txt", new byte[] { 0xFF, 0xFE, 0x0D, 0x54 }));
            // FE FF marks UTF-16 big-endian.
            AssertEncoding(Encoding.BigEndianUnicode, Write("be.txt", new byte[] { 0xFE, 0xFF, 0x54, 0x0D }));

            // "café" in a single-byte code page ends on a lead byte.
            AssertEncoding(Encoding.Default, Write("cut.txt", new byte[] { 0x63, 0x61, 0x66, 0xE9 }));
        }

        [Fact]
        public void CreateFileMakesTheFolderAndLogsAFailedWrite()
        {
            // The folder does not exist yet, so the first call must create it and the second call
            // must write into it.
            string dir = Path.Combine(temp, "new");
            Assert.True(FileTool.CreateFile(new byte[] { 1, 2, 3 }, dir, "a.bin"));
            Assert.True(FileTool.CreateFile(new byte[] { 4 }, dir, "b.bin"));
            Assert.Equal(new byte[] { 1, 2, 3 }, System.IO.File.ReadAllBytes(Path.Combine(dir, "a.bin")));
            Assert.Equal(new byte[] { 4 }, System.IO.File.ReadAllBytes(Path.Combine(dir, "b.bin")));

            // A folder with the target file's name makes the write fail, so the call returns false
            // and logs an entry that contains the path.
            string taken = Path.Combine(dir, "taken");
            Directory.CreateDirectory(taken);
            bool result = true;
            string logged = LoggedBy(() => result = FileTool.CreateFile(new byte[] { 1 }, dir, "taken"));
            Assert.False(result);
            Assert.Contains(taken, logged);
        }

        [Fact]
        public void WriteDataToFileReplacesNullCells()
        {
            DataTable table = new DataTable();
            table.Columns.Add("a");
            table.Columns.Add("b");
            table.Rows.Add("1", DBNull.Value);
            table.Rows.Add("x", "y");
            // The sub folder is missing, so WriteDataToFile must create it; the first line holds
            // the column names.
            string path = Path.Combine(temp, "sub", "out.txt");

            Assert.True(FileTool.WriteDataToFile(table, path, "|", "-"));
            Assert.Equal(new[] { "a|b", "1|-", "x|y" }, System.IO.File.ReadAllLines(path));
            // Writing again replaces the file, and a null replacement writes the literal text null
            // for DBNull.
            Assert.True(FileTool.WriteDataToFile(table, path, "|", null));
            Assert.Equal("1|null", System.IO.File.ReadAllLines(path)[1]);
            Assert.False(FileTool.WriteDataToFile(null, path, "|", "-"));
        }

        [Fact]
        public void ReadTextFileWithAndWithoutTitleRow()
        {
            // The second line has an empty middle field, which must be kept as "" rather than
            // dropped.
            string path = Write("in.txt", Encoding.UTF8.GetBytes("名字,city,age\nv1,,30\n"));

            DataTable titled = FileTool.ReadTextFile(path, ",", true);
            Assert.Equal("名字", titled.Columns[0].ColumnName);
            Assert.Equal("city", titled.Columns[1].ColumnName);
            Assert.Single(titled.Rows);
            Assert.Equal(new object[] { "v1", "", "30" }, titled.Rows[0].ItemArray);

            // With no title row, columns are named item_ plus their index, and the first line
            // becomes a data row, giving 2 rows.
            DataTable plain = FileTool.ReadTextFile(path, ",", false);
            Assert.Equal("item_0", plain.Columns[0].ColumnName);
            Assert.Equal("item_2", plain.Columns[2].ColumnName);
            Assert.Equal(2, plain.Rows.Count);
            Assert.Equal(new object[] { "名字", "city", "age" }, plain.Rows[0].ItemArray);

            // An empty file gives a table with no columns.
            Assert.Empty(FileTool.ReadTextFile(Write("empty.txt", new byte[0]), ",", true).Columns);
        }

        [Fact]
        public void GetLastFileOrdersByWriteTimeFiltersAndCounts()
        {
            // c.log keeps the current time, so it is newest; the other two are set back one and
            // two hours.
            string older = Write("a.txt", new byte[0]);
            string newer = Write("b.txt", new byte[0]);
            string newest = Write("c.log", new byte[0]);
            System.IO.File.SetLastWriteTime(older, DateTime.Now.AddHours(-2));
            System.IO.File.SetLastWriteTime(newer, DateTime.Now.AddHours(-1));

            // Results run newest first; the pattern drops c.log, and a count of 5 still returns
            // only the 2 matches.
            Assert.Equal(new[] { newer, older }, FileTool.GetLastFile(temp, "*.txt", 5));
            Assert.Equal(new[] { newest }, FileTool.GetLastFile(temp, "*", 1));
        }

        [Fact]
        public void MoveFileMovesIntoANewFolderOrReturnsFalse()
        {
            // The destination folder does not exist and is created; the file keeps its name inside
            // it.
            string source = Write("m.txt", new byte[] { 7, 8 });
            string dest = Path.Combine(temp, "moved");

            Assert.True(FileTool.MoveFile(source, dest));
            Assert.False(System.IO.File.Exists(source));
            Assert.Equal(new byte[] { 7, 8 }, System.IO.File.ReadAllBytes(Path.Combine(dest, "m.txt")));
            // The source is gone after the first move, so a second move returns false.
            Assert.False(FileTool.MoveFile(source, dest));
        }

        [Fact]
        public void CreateDirectoryMakesTheParentFolderOnly()
        {
            // The last segment counts as a file name: only d1 and d2 are created, and no file.
            string path = Path.Combine(temp, "d1", "d2", "f.txt");
            Assert.True(FileTool.CreateDirectory(path));
            Assert.True(Directory.Exists(Path.Combine(temp, "d1", "d2")));
            Assert.False(System.IO.File.Exists(path));

            string file = Write("file.txt", new byte[0]);
            // An existing file in the middle of the path blocks folder creation, so the call
            // returns false.
            Assert.False(FileTool.CreateDirectory(Path.Combine(file, "sub", "f.txt")));
        }
    }
}
