/*
 * Holds one parsed localization table as a two-dimensional string array indexed [column, row].
 * Column 0 holds the lookup key and each later column holds one language's text. Get_Text finds a
 * row by exact key match and returns the cell in the requested column. The two static Get_RawText
 * overloads flatten a table back into text, with ';' between fields and a newline between rows.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SELTAVEL
{
    public class LocalizationFile
    {
        private string fileName;
        /// <summary>
        /// Indexed [column, row], so GetLength(0) is the column count and GetLength(1) is the row
        /// count.
        /// </summary>
        private string[,] localization;

        public string FileName => fileName;
        public string[,] Localization => localization;

        public LocalizationFile()
        {
            // An empty 0 by 0 table makes Get_Text find no rows and return false, rather than
            // failing on a null array.
            localization = new string[0, 0];
        }
        
        public LocalizationFile(string fileName, string[,] localization)
        {
            this.fileName = fileName;
            this.localization = localization;
        }

        public bool Get_Text(int columnIndex, string key, out string text)
        {
            int fileColumns = localization.GetLength(0);
            int fileRows = localization.GetLength(1);
            if (columnIndex >= fileColumns)
            {
                Debug.LogError($"Column index is too high: {columnIndex} >= {fileColumns}");
                text = null;
                return false;
            }
                        
            for (int r = 0; r < fileRows; r++)
            {
                // Rows are scanned from the top, so when a key is duplicated the first matching
                // row wins.
                if (localization[0, r] != key)
                {
                    continue;
                }
                text = localization[columnIndex, r];
                return true;
            }

            text = null;
            return false;
        }
        
        public static string Get_RawText(string[,] array)
        {
            if (array == null)
            {
                return string.Empty;
            }
        
            int rowsCount = array.GetLength(1);
            int columnsCount = array.GetLength(0);
        
            string text = "";
            for (int r = 0; r < rowsCount; r++)
            {
                for (int c = 0; c < columnsCount; c++)
                {
                    // Example: a 2 by 2 table with rows (key, en) and (hi, hello) yields "key;en",
                    // a newline, then "hi;hello", with no trailing separator after the last field
                    // or row.
                    text += array[c, r];
                    if (c < columnsCount - 1)
                    {
                        text += ";";
                    }
                }
                if (r < rowsCount - 1)
                {
                    text += "\n";
                }
            }
        
            return text;
        }
        
        public static string Get_RawText(List<string[]> rows)
        {
            if (rows.Get_IsEmptyCollection())
            {
                return string.Empty;
            }
            int rowsCount = rows.Count;
            // The first row fixes the column count. Shorter later rows are padded with empty
            // fields, and cells past that count in longer rows are dropped.
            int columnsCount = rows.First().Length;
        
            string text = "";
            for (int r = 0; r < rowsCount; r++)
            {
                for (int c = 0; c < columnsCount; c++)
                {
                    if (c < rows[r].Length)
                    {
                        text += rows[r][c];
                    }
                    if (c < columnsCount - 1)
                    {
                        text += ";";
                    }
                }
                if (r < rowsCount - 1)
                {
                    text += "\n";
                }
            }
        
            return text;
        }
    }
}
