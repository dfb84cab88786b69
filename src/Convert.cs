/*
 * Copies an ArrayList of strings into a string array in the same order, and gives an empty array
 * for null.
 */
using System;
using System.Collections;

namespace Zentevo.Tools
{
    public class Convert
    {
        public static string[] ToStringArray(ArrayList arrayList)
        {
            if (arrayList == null) return new string[0];

            string[] result = new string[arrayList.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = (string)arrayList[i];

            return result;
        }
    }
}
