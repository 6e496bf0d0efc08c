/*
 * Provides string helpers for capitalizing the first letter, splitting camel case into words,
 * rendering text as a C# string literal, Base64 encoding over UTF-8 bytes, and cutting text into
 * fixed-size chunks. The Safe variants catch every exception and return null instead.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace Selvedex.Core
{
    public static class StringExtensions
    {
        /// <summary>
        /// Throws on an empty string, because s[0] does not exist; upper-casing uses the current
        /// culture.
        /// </summary>
        public static string CapitalizeFirstLetter(this string s) => s[0].ToString().ToUpper() + s.Substring(1);

        /// <summary>
        /// Example: "WorkGroupInfo" becomes "Work Group Info", because each capital gets a space
        /// before it and Trim removes the leading one. Consecutive capitals are split too, so "ID"
        /// becomes "I D".
        /// </summary>
        public static string SpacedWordsFromCamelCase(this string s) => Regex.Replace(s, "([A-Z])", " $1", RegexOptions.None).Trim();

        //https://stackoverflow.com/questions/10829711/how-to-convert-text-to-string-literal-esp-double-quotes-and-backslashes
        public static string ToLiteral(this string s)
        {
            // The C# CodeDom provider writes the string as a quoted literal, so quotes,
            // backslashes and control characters come back escaped.
            using (var writer = new StringWriter())
            {
                using (var provider = CodeDomProvider.CreateProvider("CSharp"))
                {
                    provider.GenerateCodeFromExpression(new System.CodeDom.CodePrimitiveExpression(s), writer, null);
                    return writer.ToString();
                }
            }
        }

        //https://stackoverflow.com/a/20569380
        public static string EncodeToBase64(string str)
            => str == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(str));

        /// <summary>
        /// Returns null both for null input and for any failure.
        /// </summary>
        public static string SafeEncodeToBase64(string str)
        {
            try
            {
                return EncodeToBase64(str);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Throws FormatException when the input is not valid Base64; invalid UTF-8 byte sequences
        /// are replaced with U+FFFD instead of raising an error.
        /// </summary>
        public static string DecodeFromBase64(string encoded)
            => encoded == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(encoded));

        public static string SafeDecodeFromBase64(string encoded)
        {
            try
            {
                return DecodeFromBase64(encoded);
            }
            catch
            {
                return null;
            }
        }

        //Helper for splitting strings larger than the 1024 limit:
        //https://stackoverflow.com/a/10826099
        public static IEnumerable<string> ToChunks(this string str, int chunkSize)
        {
            // Example: a 10-character string with chunkSize 4 gives ceil(2.5) = 3 chunks of 4, 4
            // and 2 characters, and an empty string gives none. The chunks are built only when the
            // result is enumerated.
            int totalChunks = (int)Math.Ceiling((float)str.Length / chunkSize);

            return Enumerable.Range(0, totalChunks).
                      Select(index =>
                      {
                          int buffer = index * chunkSize;
                          // The last chunk is cut to the characters that remain so that Substring
                          // stays in range.
                          int safeSize =
                              (buffer + chunkSize) > str.Length ? (str.Length - buffer) : chunkSize;

                          return str.Substring(index * chunkSize, safeSize);
                      }
                      );
        }
    }
}
