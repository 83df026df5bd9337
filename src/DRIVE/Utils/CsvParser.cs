/*
 * Reads a file line by line into a dictionary, splitting each line on a comma followed by a double
 * quote into a key and a value.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;


namespace DRIVE.Utils
{
    public static class CsvParser
    {
        private const string Delimiter = ",\"";

        public static Dictionary<string, string> Parse(string filePath)
        {
            Dictionary<string, string> parsedData = new();
            using StreamReader streamReader = new(filePath);
            while (!streamReader.EndOfStream)
            {
                var fileContents = streamReader.ReadLine();
                if (fileContents == null)
                    return parsedData;

                var separatedValues = fileContents.Split(Delimiter);
                try
                {
                    // Example: "a","b" gives the key "a" with its quotes kept and the value b. A
                    // repeated key overwrites the earlier one, and a line without the delimiter
                    // throws here and is logged.
                    parsedData[separatedValues[0]] = separatedValues[1].Replace(@"""", "");
                }
                catch
                {
                    Debug.LogError(separatedValues[0]);
                    if (separatedValues.Length > 1)
                        Debug.LogError(separatedValues[1]);
                }
            }
            streamReader.Close();
            return parsedData;
        }
    }
}
