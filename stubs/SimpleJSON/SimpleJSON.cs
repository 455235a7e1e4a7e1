// Stand-in for SimpleJSON: a JSON parser and writer. Values are kept as strings (and written quoted);
// a missing key, a JSON null or unparsable input reads as a node that equals null, with Value "" and AsInt 0.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONNode
	{
		string value;

		internal JSONNode(string value)
		{
			this.value = value;
		}

		public virtual JSONNode this[string key] { get { return new JSONNull(); } }

		public virtual JSONNode this[int index] { get { return new JSONNull(); } }

		public virtual int Count { get { return 0; } }

		public string Value { get { return value ?? ""; } }

		public int AsInt
		{
			get
			{
				int v;
				return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
			}
		}

		/// <summary>
		/// SimpleJSON gives null when the node is not an array, and AsObject likewise gives null
		/// when it is not an object; this stub gives a new empty one instead, so a foreach over a
		/// missing list runs zero times where SimpleJSON's null would throw.
		/// </summary>
		public JSONArray AsArray { get { return this as JSONArray ?? new JSONArray(); } }

		public JSONClass AsObject { get { return this as JSONClass ?? new JSONClass(); } }

		public override string ToString()
		{
			return Quote(value);
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null)
				return (object)a == null || a is JSONNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object o)
		{
			return this == o;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		internal static string Quote(string s)
		{
			StringBuilder b = new StringBuilder("\"");
			foreach (char c in s)
			{
				if (c == '"' || c == '\\')
					b.Append('\\').Append(c);
				else if (c == '\n')
					b.Append("\\n");
				else if (c == '\r')
					b.Append("\\r");
				else if (c == '\t')
					b.Append("\\t");
				else if (c < ' ')
					b.Append("\\u").Append(((int)c).ToString("x4"));
				else
					b.Append(c);
			}
			return b.Append('"').ToString();
		}
	}

	class JSONNull : JSONNode
	{
		public JSONNull() : base(null)
		{
		}

		public override string ToString()
		{
			return "null";
		}
	}

	public class JSONArray : JSONNode
	{
		internal List<JSONNode> list = new List<JSONNode>();

		internal JSONArray() : base(null)
		{
		}

		public override JSONNode this[int index] { get { return index >= 0 && index < list.Count ? list[index] : new JSONNull(); } }

		public override int Count { get { return list.Count; } }

		public List<JSONNode>.Enumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		public override string ToString()
		{
			return "[" + string.Join(",", list) + "]";
		}
	}

	public class JSONClass : JSONNode
	{
		internal Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

		internal JSONClass() : base(null)
		{
		}

		public override JSONNode this[string key]
		{
			get
			{
				JSONNode n;
				return dict.TryGetValue(key, out n) ? n : new JSONNull();
			}
		}

		public override int Count { get { return dict.Count; } }

		public Dictionary<string, JSONNode>.Enumerator GetEnumerator()
		{
			return dict.GetEnumerator();
		}

		public override string ToString()
		{
			List<string> parts = new List<string>();
			foreach (KeyValuePair<string, JSONNode> p in dict)
				parts.Add(Quote(p.Key) + ":" + p.Value);
			return "{" + string.Join(",", parts) + "}";
		}
	}

	public static class JSON
	{
		// Text that does not start with an object or array gives a node equal to null; broken JSON throws FormatException.
		public static JSONNode Parse(string text)
		{
			Reader r = new Reader { s = text ?? "" };
			r.Skip();
			if (r.i >= r.s.Length || (r.s[r.i] != '{' && r.s[r.i] != '['))
				return new JSONNull();
			return r.Read();
		}

		class Reader
		{
			internal string s;
			internal int i;

			internal void Skip()
			{
				while (i < s.Length && char.IsWhiteSpace(s[i]))
					i++;
			}

			char Next()
			{
				Skip();
				if (i >= s.Length)
					throw new FormatException("JSON: unexpected end");
				return s[i];
			}

			bool Accept(char c)
			{
				if (Next() != c)
					return false;
				i++;
				return true;
			}

			void Expect(char c)
			{
				if (!Accept(c))
					throw new FormatException("JSON: expected '" + c + "' at " + i);
			}

			internal JSONNode Read()
			{
				if (Accept('{'))
				{
					JSONClass o = new JSONClass();
					if (Accept('}'))
						return o;
					do
					{
						string key = ReadString();
						Expect(':');
						o.dict[key] = Read();
					} while (Accept(','));
					Expect('}');
					return o;
				}
				if (Accept('['))
				{
					JSONArray a = new JSONArray();
					if (Accept(']'))
						return a;
					do
						a.list.Add(Read());
					while (Accept(','));
					Expect(']');
					return a;
				}
				if (Next() == '"')
					return new JSONNode(ReadString());
				int start = i;
				while (i < s.Length && ",:[]{}\"".IndexOf(s[i]) < 0 && !char.IsWhiteSpace(s[i]))
					i++;
				string token = s.Substring(start, i - start);
				if (token.Length == 0)
					throw new FormatException("JSON: unexpected '" + s[i] + "' at " + i);
				return token == "null" ? new JSONNull() : new JSONNode(token);
			}

			string ReadString()
			{
				Expect('"');
				StringBuilder b = new StringBuilder();
				while (true)
				{
					if (i >= s.Length)
						throw new FormatException("JSON: unterminated string");
					char c = s[i++];
					if (c == '"')
						return b.ToString();
					if (c != '\\' || i >= s.Length)
					{
						b.Append(c);
						continue;
					}
					c = s[i++];
					if (c == 'u' && i + 4 <= s.Length)
					{
						b.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						i += 4;
					}
					else
						b.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c == 'b' ? '\b' : c == 'f' ? '\f' : c);
				}
			}
		}
	}
}
