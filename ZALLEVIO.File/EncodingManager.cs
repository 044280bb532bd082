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
            int num;
            // A file longer than int.MaxValue fails this parse and leaves num at 0, so no bytes
            // are read and the empty array is reported as UTF-8.
            int.TryParse(fs.Length.ToString(), out num);
            byte[] arrByteData = binaryReader.ReadBytes(num);
            // Plain ASCII data passes the UTF-8 sequence check, so it also comes back as UTF-8.
            if (EncodingManager.IsUTF8Bytes(arrByteData) || (arrByteData.Length >= 3 && arrByteData[0] == 239 && arrByteData[1] == 187 && arrByteData[2] == 191))
            {
                encoding = Encoding.UTF8;
            }
            else if (arrByteData.Length >= 2 && arrByteData[0] == 254 && arrByteData[1] == 255)
            {
                encoding = Encoding.BigEndianUnicode;
            }
            else if (arrByteData.Length >= 2 && arrByteData[0] == 255 && arrByteData[1] == 254)
            {
                encoding = Encoding.Unicode;
            }
            binaryReader.Close();
            return encoding;
        }
        private static bool IsUTF8Bytes(byte[] arrByteData)
        {
            int num = 1;
            byte b;
            for (int i = 0; i < arrByteData.Length; i++)
            {
                b = arrByteData[i];
                if (num == 1)
                {
                    if (b >= 128)
                    {
                        // Counts the leading 1 bits of a lead byte; for example 0xE4 (1110xxxx)
                        // gives num 3, so two continuation bytes of the form 10xxxxxx must follow.
                        while (((b = (byte)(b << 1)) & 0x80) != 0)
                        {
                            num++;
                        }
                        if (num == 1 || num > 6)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    if ((b & 192) != 128)
                    {
                        return false;
                    }
                    num--;
                }
            }
            // Data that ends partway through a multi-byte sequence is not UTF-8.
            if (num > 1)
            {
                return false;
            }
            return true;
        }
    }
}
