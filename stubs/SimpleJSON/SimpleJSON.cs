// Stand-in for the SimpleJSON script (not served): a JSON tree with SimpleJSON's calls.
// Parsing and escaping are handed on to System.Text.Json. Reading a missing key or index gives an
// empty node; writing through it creates the objects and arrays on the way.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrWhiteSpace(aJSON)) return null;
			using (var doc = JsonDocument.Parse(aJSON, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				return JSONNode.From(doc.RootElement);
		}
	}

	public class JSONNode
	{
		enum Kind { None, Object, Array, String, Number, Bool }
		Kind kind;
		string value = "";
		Dictionary<string, JSONNode> dict;
		List<JSONNode> list;
		// a missing node remembers where it would sit until something is written through it
		JSONNode parent;
		string parentKey;
		int parentIndex;
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		static readonly JsonSerializerOptions Escape = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		internal static JSONNode From(JsonElement e)
		{
			var n = new JSONNode();
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: n.Make(Kind.Object); foreach (var p in e.EnumerateObject()) n.dict[p.Name] = From(p.Value); break;
				case JsonValueKind.Array: n.Make(Kind.Array); foreach (var v in e.EnumerateArray()) n.list.Add(From(v)); break;
				case JsonValueKind.String: n.Set(Kind.String, e.GetString()); break;
				case JsonValueKind.Number: n.Set(Kind.Number, e.GetRawText()); break;
				case JsonValueKind.True: n.Set(Kind.Bool, "true"); break;
				case JsonValueKind.False: n.Set(Kind.Bool, "false"); break;
			}
			return n;
		}

		void Attach()
		{
			if (parent == null) return;
			var p = parent;
			parent = null;
			if (parentKey != null) p[parentKey] = this;
			else p[parentIndex] = this;
		}

		void Make(Kind k)
		{
			if (kind == k || (k == Kind.Array && kind == Kind.Object)) return;
			Attach();
			kind = k;
			value = "";
			dict = k == Kind.Object ? new Dictionary<string, JSONNode>() : null;
			list = k == Kind.Array ? new List<JSONNode>() : null;
		}

		void Set(Kind k, string v)
		{
			Attach();
			kind = k;
			value = v;
			dict = null;
			list = null;
		}

		static JSONNode Adopt(JSONNode n)
		{
			if (n == null) return new JSONNode();
			n.parent = null;
			return n;
		}

		public JSONNode this[string aKey]
		{
			get
			{
				JSONNode n;
				if (kind == Kind.Object && dict.TryGetValue(aKey, out n)) return n;
				return new JSONNode { parent = this, parentKey = aKey };
			}
			set
			{
				Make(Kind.Object);
				dict[aKey] = Adopt(value);
			}
		}

		public JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex >= 0 && aIndex < Count) return kind == Kind.Array ? list[aIndex] : dict.Values.ElementAt(aIndex);
				return new JSONNode { parent = this, parentIndex = aIndex };
			}
			set
			{
				Make(Kind.Array);
				if (kind == Kind.Object) dict[aIndex >= 0 && aIndex < Count ? dict.Keys.ElementAt(aIndex) : aIndex.ToString(Inv)] = Adopt(value);
				else if (aIndex < 0 || aIndex >= list.Count) list.Add(Adopt(value));
				else list[aIndex] = Adopt(value);
			}
		}

		public int Count { get { return kind == Kind.Object ? dict.Count : kind == Kind.Array ? list.Count : 0; } }

		public string Value
		{
			get { return value; }
			set { Set(Kind.String, value ?? ""); }
		}

		public int AsInt
		{
			get { double d; return double.TryParse(value, NumberStyles.Float, Inv, out d) ? (int)d : 0; }
			set { Set(Kind.Number, value.ToString(Inv)); }
		}

		public float AsFloat
		{
			get { float f; return float.TryParse(value, NumberStyles.Float, Inv, out f) ? f : 0f; }
			set
			{
				if (float.IsNaN(value) || float.IsInfinity(value)) Set(Kind.String, value.ToString(Inv));
				else Set(Kind.Number, value.ToString("R", Inv));
			}
		}

		public bool AsBool
		{
			get
			{
				bool b;
				double d;
				// A value that is neither a bool nor a number, such as "yes", reads false in this
				// stub. SimpleJSON returns true for any non-empty value that is not a bool, so "0"
				// is true there but false here.
				if (bool.TryParse(value, out b)) return b;
				return double.TryParse(value, NumberStyles.Float, Inv, out d) && d != 0;
			}
			set { Set(Kind.Bool, value ? "true" : "false"); }
		}

		public static implicit operator JSONNode(string s)
		{
			var n = new JSONNode();
			if (s != null) n.Set(Kind.String, s);
			return n;
		}

		public static explicit operator string(JSONNode n)
		{
			return n == null || n.kind == Kind.None ? null : n.value;
		}

		public string ToJSON(int aIndent)
		{
			var sb = new StringBuilder();
			Write(sb, aIndent, 0);
			return sb.ToString();
		}

		public override string ToString() { return ToJSON(0); }

		// aIndent 0 = compact; otherwise that many spaces a level
		void Write(StringBuilder sb, int indent, int depth)
		{
			switch (kind)
			{
				case Kind.None: sb.Append("null"); break;
				case Kind.String: sb.Append(JsonSerializer.Serialize(value, Escape)); break;
				case Kind.Number:
				case Kind.Bool: sb.Append(value); break;
				default:
					bool isObject = kind == Kind.Object;
					sb.Append(isObject ? '{' : '[');
					int i = 0;
					foreach (var item in isObject ? dict.Select(p => p) : list.Select(n => new KeyValuePair<string, JSONNode>(null, n)))
					{
						if (i++ > 0) sb.Append(',');
						if (indent > 0) sb.Append('\n').Append(' ', indent * (depth + 1));
						if (isObject) sb.Append(JsonSerializer.Serialize(item.Key, Escape)).Append(indent > 0 ? ": " : ":");
						item.Value.Write(sb, indent, depth + 1);
					}
					if (indent > 0 && i > 0) sb.Append('\n').Append(' ', indent * depth);
					sb.Append(isObject ? '}' : ']');
					break;
			}
		}
	}
}
