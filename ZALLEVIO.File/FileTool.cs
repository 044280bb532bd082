/*
 * Static helpers for file work in desktop and web hosts: detecting a text encoding, writing a byte
 * array to disk, exporting and importing delimited text through a DataTable, picking the most
 * recently written files, moving files and creating folders. ReadTextFile relies on
 * EncodingManager to choose how to decode. The writers create any missing directory before opening
 * the target, then report failures through LogFile.AddErrorLog and a false return. Each method
 * opens and closes its own streams, so no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using System.Web;


namespace ZALLEVIO.File
{
    /// <summary>
    /// 文件工具静态类
    /// </summary>
    public class FileTool
    {
        /// <summary>
        ///  判断文件的编码类型
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public static Encoding GetEncodingType(string filePath)
        {
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            Encoding encoding = GetEncodingType(fs);
            fs.Close();
            return encoding;
        }

        /// <summary>
        ///  判断文件的编码类型
        /// </summary>
        /// <param name="fs">文件流</param>
        public static Encoding GetEncodingType(FileStream fs)
        {
            Encoding reVal = Encoding.Default;

            BinaryReader r = new BinaryReader(fs, Encoding.Default);
            int length;
            // A length over int.MaxValue fails to parse and leaves length at 0, so nothing is read
            // and the result is UTF-8.
            int.TryParse(fs.Length.ToString(), out length);
            byte[] arrByte = r.ReadBytes(length);
            // The UTF-8 check runs before the byte-order mark tests, so any valid UTF-8 sequence,
            // plain ASCII included, returns UTF8. Only data that fails the check reaches the
            // UTF-16 mark tests.
            if (IsUTF8Bytes(arrByte) || (arrByte.Length >= 3 && arrByte[0] == 0xEF && arrByte[1] == 0xBB && arrByte[2] == 0xBF))
            {
                reVal = Encoding.UTF8;
            }
            else if (arrByte.Length >= 2 && arrByte[0] == 0xFE && arrByte[1] == 0xFF)
            {
                reVal = Encoding.BigEndianUnicode;
            }
            else if (arrByte.Length >= 2 && arrByte[0] == 0xFF && arrByte[1] == 0xFE)
            {
                reVal = Encoding.Unicode;
            }
            r.Close();
            return reVal;
        }

        /// <summary>
        /// 判断给定的字节数组是否为UTF-8编码
        /// </summary>
        /// <param name="arrByte">字节数组</param>
        /// <returns>是否为UTF-8编码</returns>
        private static bool IsUTF8Bytes(byte[] arrByte)
        {
            int charByteCounter = 1;  //计算当前正分析的字符应还有的字节数
            byte curByte; //当前分析的字节.
            for (int i = 0; i < arrByte.Length; i++)
            {
                curByte = arrByte[i];
                if (charByteCounter == 1)
                {
                    if (curByte >= 0x80)
                    {
                        // Each shift moves the next bit into the top position; for a lead byte
                        // 0xF0 (11110xxx) the loop counts to 4, so three continuation bytes are
                        // expected.
                        while (((curByte <<= 1) & 0x80) != 0)
                        {
                            charByteCounter++;
                        }
                        //标记位首位若为非0 则至少以2个1开始 如:110XXXXX...........1111110X
                        if (charByteCounter == 1 || charByteCounter > 6)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    //若是UTF-8 此时第一位必须为1
                    if ((curByte & 0xC0) != 0x80)
                    {
                        return false;
                    }
                    charByteCounter--;
                }
            }
            // Reaching the end while continuation bytes are still owed means the last sequence is
            // cut short, so the data is not UTF-8.
            if (charByteCounter > 1)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="arrByte">文件二进制</param>
        /// <param name="saveDir">文件保存路径</param>
        /// <param name="fileName">文件名</param>
        public static bool CreateFile(byte[] arrByte, string saveDir, string fileName)
        {

            bool isSuccess = true;
            MemoryStream memoryStream = new MemoryStream(arrByte);
            // A path starting with "~" is resolved with Server.MapPath, which needs a current HTTP
            // request; other paths are used as given.
            if (!string.IsNullOrEmpty(saveDir) && saveDir.StartsWith("~"))
            {
                saveDir = HttpContext.Current.Server.MapPath(saveDir);
            }
            // Directory creation sits outside the try block, so its exceptions reach the caller
            // instead of producing a false result.
            if (!Directory.Exists(saveDir))
            {
                Directory.CreateDirectory(saveDir);
            }
            string filepath = saveDir + @"\" + fileName;
            FileStream fileoutput = null;
            try
            {
                // FileMode.Create overwrites any existing file of the same name.
                fileoutput = new FileStream(filepath, FileMode.Create);
                memoryStream.WriteTo(fileoutput);
            }
            catch (Exception ex)
            {
                LogFile.AddErrorLog(ex);
                isSuccess = false;
            }
            finally
            {
                // The memory stream and the output file are closed whether or not the write
                // succeeded.
                memoryStream.Close();
                if (fileoutput != null)
                {
                    fileoutput.Close();
                }
                memoryStream = null;
                fileoutput = null;
            }
            return isSuccess;
        }
        /// <summary>
        /// 将数据保存到文件中
        /// </summary>
        /// <param name="table">数据</param>
        /// <param name="filePath">保存路径</param>
        /// <param name="separator">数据间的分隔符</param>
        /// <param name="replaceNullValue">替换空值字符</param>
        public static bool WriteDataToFile(System.Data.DataTable table, string filePath, string separator, string replaceNullValue)
        {
            bool result = false;
            if (table == null)
            {
                return result;
            }

            // Cells holding null or DBNull are written as this text, so the literal "null" appears
            // when no replacement is given.
            if (string.IsNullOrEmpty(replaceNullValue))
            {
                replaceNullValue = "null";
            }

            try
            {
                //新建文件 
                if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(filePath))))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(filePath)));
                }

                FileStream fs = new FileStream(filePath, FileMode.Create);

                //获取StreamWriter 
                StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);

                StringBuilder value = new StringBuilder();
                //写入标题
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    value.Append(table.Columns[i].ColumnName + separator);
                }

                // Only the one separator after the last field is cut, so trailing empty fields stay.
                sw.WriteLine(value.ToString(0, Math.Max(0, value.Length - separator.Length)));

                //写入数据  
                foreach (DataRow r in table.Rows)
                {
                    // Setting Length to zero empties the builder so it can be reused for each row.
                    value.Length = 0;
                    foreach (DataColumn c in table.Columns)
                    {
                        if (r[c] == null || Convert.IsDBNull(r[c]))
                        {
                            value.Append(replaceNullValue).Append(separator);
                        }
                        else
                        {
                            value.Append(r[c].ToString()).Append(separator);
                        }

                    }
                    sw.WriteLine(value.ToString(0, Math.Max(0, value.Length - separator.Length)));
                }
                //关闭StreamWriter 
                sw.Close();

                //关闭文件流  
                fs.Close();
                result = true;
            }
            catch (Exception ex)
            {
                LogFile.AddErrorLog(ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// 获取目录中文件
        /// </summary>
        /// <param name="dir">目录</param>
        /// <param name="filter">过滤器</param>
        /// <param name="count">数量</param>
        public static string[] GetLastFile(string dir, string filter, int count)

        {//Linq get last modify file
            // Each path is paired with a FileInfo so the list can be ordered by LastWriteTime,
            // newest first. Take(count) then keeps at most count paths, and none when count is 0
            // or less.
            IEnumerable<string> files = Directory.GetFiles(dir, filter).Select(f => new { f, fi = new FileInfo(f) }).OrderByDescending(f => f.fi.LastWriteTime).Select(f => f.fi.FullName).Take(count);
            return files.ToArray();

        }

        /// <summary>
        /// Reads a delimited text file into a table whose columns are all strings. The encoding
        /// comes from EncodingManager.GetType, which opens the file separately. Empty fields are
        /// kept, so each value stays in its column. A line with more fields than the table has
        /// columns makes Rows.Add throw.
        /// </summary>
        public static DataTable ReadTextFile(string filePath, string separator, bool isFirstRowTitle)
        {
            DataTable dtResult = new DataTable();

            string readLine = null;
            string[] allLine = null;
            string[] separatorArr = new string[] { separator };

            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs, EncodingManager.GetType(filePath));
            // An empty file gives an empty table.
            readLine = sr.ReadLine();
            if (readLine == null)
            {
                sr.Close();
                return dtResult;
            }
            if (isFirstRowTitle)
            {
                // Header fields become the column names, and a repeated name makes Columns.Add
                // throw.
                allLine = readLine.Split(separatorArr, StringSplitOptions.None);
                foreach (var cell in allLine)
                {
                    dtResult.Columns.Add(cell, typeof(string));
                }
            }
            else
            {
                allLine = readLine.Split(separatorArr, StringSplitOptions.None);
                for (int i = 0; i < allLine.Length; i++)
                {
                    // Columns are named item_0, item_1 and so on, one for each field of the first
                    // line.
                    dtResult.Columns.Add("item_" + i.ToString(), typeof(string));
                }
                sr.Close();
                // The file is reopened so that the first line, used here only to size the columns,
                // is read again as a data row.
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(fs, EncodingManager.GetType(filePath));
            }

            while ((readLine = sr.ReadLine()) != null)
            {
                allLine = readLine.Split(separatorArr, StringSplitOptions.None);
                dtResult.Rows.Add(allLine);
            }
            sr.Close();
            return dtResult;

        }
        /// <summary>
        /// 转移文件
        /// </summary>
        /// <param name="sourceFilePath">原始路径</param>
        /// <param name="destFileDir">目标路径</param>
        public static bool MoveFile(string sourceFilePath, string destFileDir)
        {
            bool result = false;
            FileInfo fi = new FileInfo(sourceFilePath);
            if (fi.Exists)
            {
                if (!System.IO.Directory.Exists(destFileDir))
                {
                    System.IO.Directory.CreateDirectory(destFileDir);
                }
                // Trimming a trailing backslash keeps the joined path from doubling the separator;
                // for example "D:\out\" plus "a.txt" gives "D:\out\a.txt".
                destFileDir = destFileDir.TrimEnd('\\');
                string destFilePath = destFileDir + @"\" + Path.GetFileName(sourceFilePath);
                // The file is copied with overwrite rather than moved. The source is deleted only
                // after the copy exists and has the same length; otherwise false is returned and
                // the source stays in place.
                System.IO.File.Copy(sourceFilePath, destFilePath, true);
                FileInfo desfi = new FileInfo(destFilePath);
                if (desfi.Exists && desfi.Length == fi.Length)
                {
                    result = true;
                    fi.Delete();
                }
            }
            return result;
        }
        /// <summary>
        /// 创建目录
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public static bool CreateDirectory(string filePath)
        {
            // Only the parent folder of filePath is created; the file itself is not touched.
            bool isSuccess = true;
            try
            {
                if (!Directory.Exists(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(filePath))))
                {
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(filePath)));
                }
            }
            catch (Exception ex)
            {
                LogFile.AddErrorLog(ex);
                isSuccess = false;
            }
            return isSuccess;
        }
    }
}
