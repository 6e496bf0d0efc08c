/*
 * Extension and helper methods for reshaping strings: capitalising, spacing out camel case, making
 * an escaped C# literal, converting to and from UTF-8 Base64, and splitting into fixed-size
 * chunks. The Safe Base64 variants wrap the plain ones and turn any exception into null. The plain
 * ones return null only for null input.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Selvedex.ModLib
{
	/// <summary>
	/// Useful extension methods for working with strings in my mods.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// Only the first character is upper-cased, e.g. "mechanic" becomes "Mechanic"; an empty
		/// string throws, because s[0] is read unguarded.
		/// </summary>
		public static string CapitalizeFirstLetter(this string s)
		{
			// https://stackoverflow.com/a/1563055
			return s[0].ToString().ToUpper() + s.Substring(1);
		}
		/// <summary>
		/// A space goes before each capital and Trim drops the leading one, e.g. "LicensePlate"
		/// becomes "License Plate".
		/// </summary>
		public static string SpacedWordsFromCamelCase(this string s)
		{
			// https://stackoverflow.com/a/4322351
			return Regex.Replace(s, "([A-Z])", " $1").Trim();
		}
		public static string ToLiteral(this string s)
		{
			// Convert a string literal (with backslashes and all) into a verbatim string.
			// https://stackoverflow.com/a/17538754
			using (var writer = new StringWriter())
			using (var provider = CodeDomProvider.CreateProvider("CSharp"))
			{
				// The C# code provider writes the string as a quoted literal with escape
				// sequences, e.g. a tab comes out as \t.
				provider.GenerateCodeFromExpression(new CodePrimitiveExpression(s), writer, null);
				return writer.ToString();
			}
		}

		public static string SafeEncodeToBase64(string str)
		{
			try { return EncodeToBase64(str); }
			catch { return null; }
		}
		public static string EncodeToBase64(string str)
		{
			if (str is null) return null;
			byte[] bytes = Encoding.UTF8.GetBytes(str);
			return Convert.ToBase64String(bytes);
		}
		public static string SafeDecodeFromBase64(string encoded)
		{
			try { return DecodeFromBase64(encoded); } catch { return null; }
		}
		public static string DecodeFromBase64(string encoded)
		{
			if (encoded is null) return null;
			// Input that is not valid Base64 throws here; SafeDecodeFromBase64 turns that into
			// null.
			byte[] bytes = Convert.FromBase64String(encoded);
			return Encoding.UTF8.GetString(bytes);
		}

		/// <summary>Takes a string and returns chunks.</summary>
		/// <see cref="https://stackoverflow.com/a/23641818"/>
		public static IEnumerable<string> ToChunks(this string str, int chunkSize)
		{
			// Rounding up keeps a partial last chunk, e.g. length 10 and size 4 give ceil(2.5) = 3
			// chunks.
			int numberOfChunks = (int)Math.Ceiling(str.Length / (float)chunkSize);
			return Enumerable.Range(0, numberOfChunks).Select(index => {
				int start = index * chunkSize;
				// "end" is a length, not an index. In that example the third chunk starts at 8 and
				// takes the remaining 2 characters.
				int end = (start + chunkSize > str.Length) ? str.Length - start : chunkSize;
				return str.Substring(start, end);
			});
		}
	}
}
