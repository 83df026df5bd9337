// Part of the PlayFab stand-in's in-memory server (see PlayFabBackend): reads the OData filter
// and order strings of Economy searches and evaluates them over an item's JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace PlayFab.StandIn
{
    /// <summary>
    /// The part of OData that catalog searches take: comparisons (eq, ne, gt, ge, lt, le) of a
    /// field path with a literal ('text' with '' for a quote, numbers, true, false, null), and,
    /// or, not, parentheses, and collection lambdas (path/any(x: ...), path/all(x: ...),
    /// path/any()). Field names match in any case.
    /// </summary>
    internal static class CatalogQuery
    {
        internal sealed class QueryException : Exception
        {
            public QueryException(string message) : base(message)
            {
            }
        }

        public static Func<JObject, bool> ParseFilter(string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
            {
                return _ => true;
            }
            var parser = new Parser(Tokenize(filter));
            var node = parser.ParseOr();
            parser.ExpectEnd();
            return view => node(new Scope(view));
        }

        /// <summary>"path [asc|desc], ..." as a stable sort of (item, view) pairs; empty keeps the order.</summary>
        public static Func<IEnumerable<(T Item, JObject View)>, IEnumerable<T>> ParseOrderBy<T>(string orderBy)
        {
            var keys = new List<(string[] Path, bool Descending)>();
            foreach (var part in (orderBy ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var words = part.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 2 || words.Length == 2 && words[1] != "asc" && words[1] != "desc")
                {
                    throw new QueryException($"Invalid orderBy clause '{part}'");
                }
                keys.Add((words[0].Split('/'), words.Length == 2 && words[1] == "desc"));
            }

            return pairs =>
            {
                var list = pairs.ToList();
                IOrderedEnumerable<(T Item, JObject View)> sorted = null;
                foreach (var key in keys)
                {
                    Func<(T Item, JObject View), JToken> select = p => Resolve(key.Path, new Scope(p.View));
                    var comparer = Comparer<JToken>.Create(CompareValues);
                    sorted = sorted == null
                        ? (key.Descending ? list.OrderByDescending(select, comparer) : list.OrderBy(select, comparer))
                        : (key.Descending ? sorted.ThenByDescending(select, comparer) : sorted.ThenBy(select, comparer));
                }
                return (sorted ?? (IEnumerable<(T Item, JObject View)>)list).Select(p => p.Item);
            };
        }

        // --- Evaluation ---

        private sealed class Scope
        {
            public readonly JObject Root;
            public readonly Dictionary<string, JToken> Variables = new Dictionary<string, JToken>();

            public Scope(JObject root)
            {
                Root = root;
            }

            public Scope With(string name, JToken value)
            {
                var scope = new Scope(Root);
                foreach (var pair in Variables)
                {
                    scope.Variables[pair.Key] = pair.Value;
                }
                scope.Variables[name] = value;
                return scope;
            }
        }

        /// <summary>A field path: a lambda variable or a field of the item, then fields below it.</summary>
        private static JToken Resolve(string[] path, Scope scope)
        {
            var current = scope.Variables.TryGetValue(path[0], out var variable) ? variable : Field(scope.Root, path[0]);
            for (var i = 1; i < path.Length; i++)
            {
                if (current == null || current.Type == JTokenType.Null)
                {
                    return null;
                }
                if (!(current is JObject obj))
                {
                    throw new QueryException($"'{path[i - 1]}' has no field '{path[i]}'");
                }
                current = Field(obj, path[i]);
            }
            return current;
        }

        private static JToken Field(JObject obj, string name)
        {
            var property = obj.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            if (property == null)
            {
                throw new QueryException($"Unknown field '{name}'");
            }
            return property.Value;
        }

        private static bool IsNull(JToken token) => token == null || token.Type == JTokenType.Null;

        private static bool ValuesEqual(JToken a, JToken b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return CompareValues(a, b) == 0;
        }

        /// <summary>Orders values: null first, then numbers, dates, booleans and text (ordinal).</summary>
        private static int CompareValues(JToken a, JToken b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) ? (IsNull(b) ? 0 : -1) : 1;
            }
            if (IsNumber(a) && IsNumber(b))
            {
                return ((double)a).CompareTo((double)b);
            }
            if (a.Type == JTokenType.Date || b.Type == JTokenType.Date)
            {
                if (TryDate(a, out var da) && TryDate(b, out var db))
                {
                    return da.CompareTo(db);
                }
            }
            if (a.Type == JTokenType.Boolean && b.Type == JTokenType.Boolean)
            {
                return ((bool)a).CompareTo((bool)b);
            }
            return string.CompareOrdinal(Text(a), Text(b));
        }

        private static bool IsNumber(JToken token) => token.Type == JTokenType.Integer || token.Type == JTokenType.Float;

        private static bool TryDate(JToken token, out DateTime date)
        {
            if (token.Type == JTokenType.Date)
            {
                date = ((DateTime)token).ToUniversalTime();
                return true;
            }
            if (token.Type == JTokenType.String &&
                DateTime.TryParse((string)token, CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date))
            {
                return true;
            }
            date = default;
            return false;
        }

        private static string Text(JToken token)
        {
            return token is JValue value ? Convert.ToString(value.Value, CultureInfo.InvariantCulture) : token.ToString();
        }

        // --- Parsing ---

        private enum TokenKind
        {
            Name,
            Text,
            Number,
            Open,
            Close,
            Slash,
            Colon,
            End,
        }

        private readonly struct Token
        {
            public readonly TokenKind Kind;
            public readonly string Value;

            public Token(TokenKind kind, string value)
            {
                Kind = kind;
                Value = value;
            }

            public bool Is(string word) => Kind == TokenKind.Name && Value == word;

            public override string ToString() => Kind == TokenKind.End ? "end of filter" : $"'{Value}'";
        }

        private static List<Token> Tokenize(string text)
        {
            var tokens = new List<Token>();
            var i = 0;
            while (i < text.Length)
            {
                var c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '(' || c == ')' || c == '/' || c == ':')
                {
                    var kind = c == '(' ? TokenKind.Open : c == ')' ? TokenKind.Close : c == '/' ? TokenKind.Slash : TokenKind.Colon;
                    tokens.Add(new Token(kind, c.ToString()));
                    i++;
                }
                else if (c == '\'')
                {
                    var value = new StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= text.Length)
                        {
                            throw new QueryException("Unterminated text in filter");
                        }
                        if (text[i] == '\'')
                        {
                            if (i + 1 < text.Length && text[i + 1] == '\'')
                            {
                                value.Append('\'');
                                i += 2;
                                continue;
                            }
                            i++;
                            break;
                        }
                        value.Append(text[i++]);
                    }
                    tokens.Add(new Token(TokenKind.Text, value.ToString()));
                }
                else if (char.IsDigit(c) || c == '-' && i + 1 < text.Length && char.IsDigit(text[i + 1]))
                {
                    var start = i++;
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
                    {
                        i++;
                    }
                    tokens.Add(new Token(TokenKind.Number, text.Substring(start, i - start)));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    var start = i++;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
                    {
                        i++;
                    }
                    tokens.Add(new Token(TokenKind.Name, text.Substring(start, i - start)));
                }
                else
                {
                    throw new QueryException($"Unexpected '{c}' in filter");
                }
            }
            tokens.Add(new Token(TokenKind.End, ""));
            return tokens;
        }

        private sealed class Parser
        {
            private static readonly string[] Comparisons = { "eq", "ne", "gt", "ge", "lt", "le" };

            private readonly List<Token> tokens;
            private int position;

            public Parser(List<Token> tokens)
            {
                this.tokens = tokens;
            }

            private Token Peek(int ahead = 0) => tokens[Math.Min(position + ahead, tokens.Count - 1)];

            private Token Next() => tokens[position++];

            private Token Expect(TokenKind kind)
            {
                var token = Next();
                if (token.Kind != kind)
                {
                    throw new QueryException($"Expected {kind} in filter, found {token}");
                }
                return token;
            }

            public void ExpectEnd()
            {
                if (Peek().Kind != TokenKind.End)
                {
                    throw new QueryException($"Unexpected {Peek()} in filter");
                }
            }

            public Func<Scope, bool> ParseOr()
            {
                var left = ParseAnd();
                while (Peek().Is("or"))
                {
                    Next();
                    var a = left;
                    var b = ParseAnd();
                    left = s => a(s) || b(s);
                }
                return left;
            }

            private Func<Scope, bool> ParseAnd()
            {
                var left = ParseUnary();
                while (Peek().Is("and"))
                {
                    Next();
                    var a = left;
                    var b = ParseUnary();
                    left = s => a(s) && b(s);
                }
                return left;
            }

            private Func<Scope, bool> ParseUnary()
            {
                if (Peek().Is("not"))
                {
                    Next();
                    var inner = ParseUnary();
                    return s => !inner(s);
                }
                if (Peek().Kind == TokenKind.Open)
                {
                    Next();
                    var inner = ParseOr();
                    Expect(TokenKind.Close);
                    return inner;
                }
                return ParseComparisonOrLambda();
            }

            private Func<Scope, bool> ParseComparisonOrLambda()
            {
                var path = new List<string> { Expect(TokenKind.Name).Value };
                while (Peek().Kind == TokenKind.Slash)
                {
                    Next();
                    var name = Expect(TokenKind.Name).Value;
                    if ((name == "any" || name == "all") && Peek().Kind == TokenKind.Open)
                    {
                        return ParseLambda(path.ToArray(), name == "all");
                    }
                    path.Add(name);
                }

                var op = Next();
                if (op.Kind != TokenKind.Name || !Comparisons.Contains(op.Value))
                {
                    throw new QueryException($"Expected a comparison after '{string.Join("/", path)}', found {op}");
                }
                var literal = ParseLiteral();
                var fieldPath = path.ToArray();
                return op.Value switch
                {
                    "eq" => s => ValuesEqual(Resolve(fieldPath, s), literal),
                    "ne" => s => !ValuesEqual(Resolve(fieldPath, s), literal),
                    _ => s =>
                    {
                        var value = Resolve(fieldPath, s);
                        if (IsNull(value) || IsNull(literal))
                        {
                            return false;
                        }
                        var order = CompareValues(value, literal);
                        return op.Value switch
                        {
                            "gt" => order > 0,
                            "ge" => order >= 0,
                            "lt" => order < 0,
                            _ => order <= 0,
                        };
                    },
                };
            }

            private Func<Scope, bool> ParseLambda(string[] collectionPath, bool all)
            {
                Expect(TokenKind.Open);
                if (Peek().Kind == TokenKind.Close)
                {
                    Next();
                    if (all)
                    {
                        throw new QueryException("all() needs a condition");
                    }
                    return s => Resolve(collectionPath, s) is JArray array && array.Count > 0;
                }
                var variable = Expect(TokenKind.Name).Value;
                Expect(TokenKind.Colon);
                var body = ParseOr();
                Expect(TokenKind.Close);
                return s =>
                {
                    var collection = Resolve(collectionPath, s);
                    if (IsNull(collection))
                    {
                        return all;
                    }
                    if (!(collection is JArray array))
                    {
                        throw new QueryException($"'{string.Join("/", collectionPath)}' is not a collection");
                    }
                    return all
                        ? array.All(element => body(s.With(variable, element)))
                        : array.Any(element => body(s.With(variable, element)));
                };
            }

            private JToken ParseLiteral()
            {
                var token = Next();
                switch (token.Kind)
                {
                    case TokenKind.Text:
                        return new JValue(token.Value);
                    case TokenKind.Number:
                        return token.Value.Contains('.')
                            ? new JValue(double.Parse(token.Value, CultureInfo.InvariantCulture))
                            : new JValue(long.Parse(token.Value, CultureInfo.InvariantCulture));
                    case TokenKind.Name when token.Value == "true" || token.Value == "false":
                        return new JValue(token.Value == "true");
                    case TokenKind.Name when token.Value == "null":
                        return JValue.CreateNull();
                    default:
                        throw new QueryException($"Expected a value in filter, found {token}");
                }
            }
        }
    }
}
