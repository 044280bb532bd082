/*
 * Guesses a file's text encoding by reading the whole file into memory and testing its bytes. The
 * path overload opens the file and hands the stream to the stream overload. That overload first
 * runs the UTF-8 sequence check, then looks for byte-order marks, and falls back to
 * Encoding.Default when nothing matches.
 */
using System;
using System.Text;
using System.IO;

namespace ZALLEVIO.File
{
    /// <summary>
    /// 编码管理类
    /// </summary>
    public class EncodingManager
    {
        public static Encoding GetType(string filePath)
        {
            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            Encoding encoding = EncodingManager.GetType(fileStream);
            fileStream.Close();
            return encoding;
        }
        public static Encoding GetType(FileStream fs)
        {
            Encoding encoding = Encoding.Default;
            BinaryReader binaryReader = new BinaryReader(fs, Encoding.Default);
            int length;
            // A file longer than int.MaxValue fails this parse and leaves length at 0, so no
            // bytes are read and the empty array is reported as UTF-8.
            int.TryParse(fs.Length.ToString(), out length);
            byte[] arrByteData = binaryReader.ReadBytes(length);
            // Plain ASCII data passes the UTF-8 sequence check, so it also comes back as UTF-8.
            if (EncodingManager.IsUTF8Bytes(arrByteData) || (arrByteData.Length >= 3 && arrByteData[0] == 0xEF && arrByteData[1] == 0xBB && arrByteData[2] == 0xBF))
            {
                encoding = Encoding.UTF8;
            }
            else if (arrByteData.Length >= 2 && arrByteData[0] == 0xFE && arrByteData[1] == 0xFF)
            {
                encoding = Encoding.BigEndianUnicode;
            }
            else if (arrByteData.Length >= 2 && arrByteData[0] == 0xFF && arrByteData[1] == 0xFE)
            {
                encoding = Encoding.Unicode;
            }
            binaryReader.Close();
            return encoding;
        }
        private static bool IsUTF8Bytes(byte[] arrByteData)
        {
            int charByteCounter = 1;
            byte curByte;
            for (int i = 0; i < arrByteData.Length; i++)
            {
                curByte = arrByteData[i];
                if (charByteCounter == 1)
                {
                    if (curByte >= 0x80)
                    {
                        // Counts the leading 1 bits of a lead byte; for example 0xE4 (1110xxxx)
                        // gives charByteCounter 3, so two continuation bytes of the form 10xxxxxx
                        // must follow.
                        while (((curByte <<= 1) & 0x80) != 0)
                        {
                            charByteCounter++;
                        }
                        if (charByteCounter == 1 || charByteCounter > 6)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    if ((curByte & 0xC0) != 0x80)
                    {
                        return false;
                    }
                    charByteCounter--;
                }
            }
            // Data that ends partway through a multi-byte sequence is not UTF-8.
            if (charByteCounter > 1)
            {
                return false;
            }
            return true;
        }
    }
}
