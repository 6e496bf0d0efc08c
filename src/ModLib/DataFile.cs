using GTA.Math;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Selvedex.ModLib
{
	/// <summary>
	/// An INI-style text file of [Section] lines and key=value lines, used for the settings file
	/// and for every save file. Sections and keys keep the order they were added in and are
	/// looked up ignoring case. Values are stored trimmed. Numbers are written and read with the
	/// culture the caller passes; bools, strings and enums (by name) need none.
	/// </summary>
	public sealed class DataFile
	{
		private const string colorHexFormat = "X8"; // eight hex digits of the ARGB value, alpha first

		private sealed class Section
		{
			public readonly string Name;
			public readonly List<string> Keys = new List<string>();
			public readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			public Section(string name)
			{
				Name = name;
			}
		}

		private readonly string path;
		private readonly List<Section> sections = new List<Section>();
		private readonly Dictionary<string, Section> sectionsByName = new Dictionary<string, Section>(StringComparer.OrdinalIgnoreCase);

		private DataFile(string path)
		{
			this.path = path;
		}

		#region File

		/// <summary>
		/// Reads the file at path. A missing file gives an empty DataFile bound to path.
		/// Keys found before the first [Section] line go to a section with an empty name.
		/// </summary>
		public static DataFile Load(string path)
		{
			var file = new DataFile(path);
			if (!File.Exists(path))
				return file;

			Section current = null;
			foreach (string rawLine in File.ReadAllLines(path, Encoding.UTF8))
			{
				string line = rawLine.Trim();
				// Blank lines and comment lines are skipped.
				if (line.Length == 0 || line[0] == ';' || line[0] == '#')
					continue;
				if (line[0] == '[' && line[line.Length - 1] == ']')
				{
					current = file.GetOrAddSection(line.Substring(1, line.Length - 2).Trim());
					continue;
				}
				int equals = line.IndexOf('=');
				if (equals <= 0)
					continue;
				if (current == null)
					current = file.GetOrAddSection("");
				// A repeated key keeps its first place and takes the later value.
				file.Store(current, line.Substring(0, equals).Trim(), line.Substring(equals + 1));
			}
			return file;
		}

		/// <summary>
		/// An empty DataFile bound to path; nothing is read, so Save replaces whatever the file held.
		/// </summary>
		public static DataFile CreateNew(string path) => new DataFile(path);

		/// <summary>
		/// Writes every section to the bound path, creating its folder. Throws when the write fails.
		/// </summary>
		public void Save()
		{
			string folder = Path.GetDirectoryName(Path.GetFullPath(path));
			if (!string.IsNullOrEmpty(folder))
				Directory.CreateDirectory(folder);

			var lines = new List<string>();
			// Keys without a section are written first, before any [Section] line, so they load back
			// the same way.
			foreach (Section section in sections.OrderBy(s => s.Name.Length != 0))
			{
				if (section.Name.Length != 0)
				{
					if (lines.Count != 0)
						lines.Add("");
					lines.Add("[" + section.Name + "]");
				}
				foreach (string key in section.Keys)
					lines.Add(key + "=" + section.Values[key]);
			}
			File.WriteAllLines(path, lines, new UTF8Encoding(false));
		}

		#endregion

		#region Sections and keys

		public bool ContainsSection(string section) => sectionsByName.ContainsKey(section);

		public bool ContainsKey(string section, string key) => FindText(section, key) != null;

		public string[] GetAllSectionNames() => sections.Select(s => s.Name).ToArray();

		/// <summary>
		/// The keys of section in file order; empty when the section is missing.
		/// </summary>
		public string[] GetAllKeyNames(string section) =>
			sectionsByName.TryGetValue(section, out Section found) ? found.Keys.ToArray() : new string[0];

		/// <summary>
		/// Returns false when there was no such key.
		/// </summary>
		public bool RemoveKey(string section, string key)
		{
			if (!sectionsByName.TryGetValue(section, out Section found) || !found.Values.Remove(key))
				return false;
			found.Keys.RemoveAt(found.Keys.FindIndex(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase)));
			return true;
		}

		#endregion

		#region Values

		/// <summary>
		/// For bools, strings and enums. A missing key or text that does not parse gives defaultValue.
		/// </summary>
		public T GetValue<T>(string section, string key, T defaultValue) =>
			GetValue(section, key, defaultValue, CultureInfo.InvariantCulture);

		/// <summary>
		/// Numbers are parsed with culture. A missing key or text that does not parse gives defaultValue.
		/// </summary>
		public T GetValue<T>(string section, string key, T defaultValue, CultureInfo culture)
		{
			string text = FindText(section, key);
			if (text == null)
				return defaultValue;
			object value = Parse(text, typeof(T), culture);
			return value == null ? defaultValue : (T)value;
		}

		/// <summary>
		/// For bools, strings and enums; enums are written by name.
		/// </summary>
		public void SetValue<T>(string section, string key, T value) =>
			SetValue(section, key, value, CultureInfo.InvariantCulture);

		/// <summary>
		/// Numbers are written with culture; float and double keep every digit ("R").
		/// </summary>
		public void SetValue<T>(string section, string key, T value, CultureInfo culture) =>
			Store(GetOrAddSection(section), key, Format(value, culture));

		/// <summary>
		/// Stored as eight hex digits of the ARGB value, e.g. FFFF0000 for opaque red.
		/// </summary>
		public Color GetColor(string section, string key, Color defaultValue)
		{
			if (int.TryParse(FindText(section, key), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int argb))
				return Color.FromArgb(argb);
			return defaultValue;
		}

		public void SetColor(string section, string key, Color value) =>
			SetValue(section, key, value.ToArgb().ToString(colorHexFormat, CultureInfo.InvariantCulture));

		/// <summary>
		/// Stored as "X/Y/Z" (see <see cref="Vector3Format"/>).
		/// </summary>
		public Vector3 GetVector3(string section, string key, Vector3 defaultValue, CultureInfo culture) =>
			Vector3Format.TryParse(FindText(section, key), culture, out Vector3 value) ? value : defaultValue;

		public void SetVector3(string section, string key, Vector3 value, CultureInfo culture) =>
			SetValue(section, key, Vector3Format.ToString(value, culture));

		/// <summary>
		/// Stored as "height/width/length" (see <see cref="Size3"/>).
		/// </summary>
		public Size3 GetSize3(string section, string key, Size3 defaultValue, CultureInfo culture) =>
			Size3.TryParse(FindText(section, key), culture, out Size3 value) ? value : defaultValue;

		public void SetSize3(string section, string key, Size3 value, CultureInfo culture) =>
			SetValue(section, key, value.ToString(culture));

		/// <summary>
		/// Joins the chunks baseKey0, baseKey1, … (index written with culture) until a missing or
		/// blank one and decodes them from Base64 (UTF-8). Nothing stored, or text that is not
		/// valid Base64, gives defaultValue.
		/// </summary>
		public string GetChunkedBase64String(string section, string baseKey, string defaultValue, CultureInfo culture)
		{
			var encoded = new StringBuilder();
			for (int i = 0; ; i++)
			{
				string chunk = FindText(section, baseKey + i.ToString(culture));
				if (string.IsNullOrEmpty(chunk))
					break;
				encoded.Append(chunk);
			}
			if (encoded.Length == 0)
				return defaultValue;
			return Core.StringExtensions.SafeDecodeFromBase64(encoded.ToString()) ?? defaultValue;
		}

		/// <summary>
		/// Encodes data (UTF-8) to Base64 and stores it in chunks of chunkSize characters under
		/// baseKey0, baseKey1, … (index written with culture). Empty data, or data that fails to
		/// encode, leaves chunk 0 blank. Chunks left over from a longer earlier value are removed.
		/// </summary>
		public void SetChunkedBase64String(string section, string baseKey, string data, CultureInfo culture, int chunkSize = 128)
		{
			string encoded = string.IsNullOrEmpty(data) ? null : Core.StringExtensions.SafeEncodeToBase64(data);
			string[] chunks = encoded == null ? new[] { "" } : Core.StringExtensions.ToChunks(encoded, chunkSize).ToArray();
			for (int i = 0; i < chunks.Length; i++)
				SetValue(section, baseKey + i.ToString(culture), chunks[i]);
			for (int i = chunks.Length; RemoveKey(section, baseKey + i.ToString(culture)); i++)
			{
			}
		}

		#endregion

		#region Helpers

		private Section GetOrAddSection(string name)
		{
			if (!sectionsByName.TryGetValue(name, out Section section))
			{
				section = new Section(name);
				sections.Add(section);
				sectionsByName.Add(name, section);
			}
			return section;
		}

		private void Store(Section section, string key, string value)
		{
			if (!section.Values.ContainsKey(key))
				section.Keys.Add(key);
			section.Values[key] = value.Trim();
		}

		/// <summary>
		/// The stored text, or null when the section or key is missing.
		/// </summary>
		private string FindText(string section, string key)
		{
			if (sectionsByName.TryGetValue(section, out Section found) && found.Values.TryGetValue(key, out string text))
				return text;
			return null;
		}

		private static string Format<T>(T value, CultureInfo culture)
		{
			switch (value)
			{
				case null:
					return "";
				case float f:
					return f.ToString("R", culture);
				case double d:
					return d.ToString("R", culture);
				case Enum e:
					return e.ToString();
				case IFormattable formattable:
					return formattable.ToString(null, culture);
				default:
					return value.ToString();
			}
		}

		/// <summary>
		/// The text converted to type, or null when it does not parse.
		/// </summary>
		private static object Parse(string text, Type type, CultureInfo culture)
		{
			if (type == typeof(string))
				return text;
			if (type.IsEnum)
			{
				try
				{
					return Enum.Parse(type, text, true);
				}
				catch (ArgumentException)
				{
					return null;
				}
				catch (OverflowException)
				{
					return null;
				}
			}
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean:
					return bool.TryParse(text, out bool b) ? b : (object)null;
				case TypeCode.Byte:
					return byte.TryParse(text, NumberParsing.Int, culture, out byte u8) ? u8 : (object)null;
				case TypeCode.SByte:
					return sbyte.TryParse(text, NumberParsing.Int, culture, out sbyte i8) ? i8 : (object)null;
				case TypeCode.Int32:
					return int.TryParse(text, NumberParsing.Int, culture, out int i32) ? i32 : (object)null;
				case TypeCode.UInt32:
					return uint.TryParse(text, NumberParsing.Int, culture, out uint u32) ? u32 : (object)null;
				case TypeCode.Single:
					return float.TryParse(text, NumberParsing.Float, culture, out float f) ? f : (object)null;
				case TypeCode.Double:
					return double.TryParse(text, NumberParsing.Float, culture, out double d) ? d : (object)null;
				default:
					throw new NotSupportedException("DataFile cannot read values of type " + type.Name);
			}
		}

		#endregion
	}
}
