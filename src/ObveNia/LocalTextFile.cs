/*
 * Reads or writes a whole text file as UTF-8; Write replaces any existing content.
 */
using System;
using System.IO;
using System.Text;

namespace ObveNia
{
    public class LocalTextFile
    {
        public static String Read(String path)
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }

        public static void Write(String path, String text)
        {
            File.WriteAllText(path, text, Encoding.UTF8);
        }
    }
}
