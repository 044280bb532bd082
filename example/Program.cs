/*
 * Example: reads the delimited text file named on the command line, its first row as titles, and
 * prints it as JSON. Usage: Example.exe FILE SEPARATOR
 */
using System;
using System.Data;
using ZALLEVIO.File;
using ZALLEVIO.Tool;

namespace ZALLEVIO.Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            DataTable table = FileTool.ReadTextFile(args[0], args[1], true);
            Console.WriteLine(DataConvert.DataTableToJson(table));
        }
    }
}
