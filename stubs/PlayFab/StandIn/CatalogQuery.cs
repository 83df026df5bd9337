// Part of the PlayFab stand-in's in-memory server (see PlayFabBackend): reads the OData filter
// and order strings of Economy searches and evaluates them over an item's JSON.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace PlayFab.StandIn
{
    /// <summary>
    /// The part of OData that the game's catalog searches send: comparisons path eq 'text' ('' for
    /// a quote) and collection lambdas (path/any(x: ...)), joined by and; an order by one field,
    /// asc or desc. Field names match in any case.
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
            var node = parser.ParseAnd();
            parser.Expect(TokenKind.End);
            return view => node(new Scope(view, null, null));
        }

        /// <summary>"path [asc|desc]" as a stable sort of (item, view) pairs; empty keeps the order.</summary>
        public static Func<IEnumerable<(T Item, JObject View)>, IEnumerable<T>> ParseOrderBy<T>(string orderBy)
        {
            var words = (orderBy ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return pairs => pairs.Select(p => p.Item);
            }
            // Only one field is accepted. An OData orderBy list of several fields joined by
            // commas, which the service sorts by, is refused here.
            if (words.Length > 2 || words.Length == 2 && words[1] != "asc" && words[1] != "desc")
            {
                throw new QueryException($"Invalid orderBy clause '{orderBy}'");
            }
            var path = words[0].Split('/');
            Func<(T Item, JObject View), JValue> key = p => (JValue)Resolve(path, new Scope(p.View, null, null));
            return words.Length == 2 && words[1] == "desc"
                ? pairs => pairs.OrderByDescending(key).Select(p => p.Item)
                : pairs => pairs.OrderBy(key).Select(p => p.Item);
        }

        /// <summary>The item, and a lambda's variable with the element it stands for.</summary>
        private sealed record Scope(JObject Root, string Variable, JToken Value);

        /// <summary>A field path: a lambda variable or a field of the item, then fields below it.</summary>
        private static JToken Resolve(string[] path, Scope scope)
        {
            var current = path[0] == scope.Variable ? scope.Value : Field(scope.Root, path[0]);
            for (var i = 1; i < path.Length; i++)
            {
                current = current is JObject obj ? Field(obj, path[i]) : null;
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

        private enum TokenKind
        {
            Name,
            Text,
            Open,
            Close,
            Slash,
            Colon,
            End,
        }

        private readonly record struct Token(TokenKind Kind, string Value)
        {
            public bool Is(string word) => Kind == TokenKind.Name && Value == word;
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
                else if ("()/:".IndexOf(c) >= 0)
                {
                    tokens.Add(new Token((TokenKind)("()/:".IndexOf(c) + (int)TokenKind.Open), c.ToString()));
                    i++;
                }
                else if (c == '\'')
                {
                    var value = new StringBuilder();
                    for (i++; i < text.Length && (text[i] != '\'' || i + 1 < text.Length && text[i + 1] == '\''); i++)
                    {
                        i += text[i] == '\'' ? 1 : 0;
                        value.Append(text[i]);
                    }
                    if (i++ >= text.Length)
                    {
                        throw new QueryException("Unterminated text in filter");
                    }
                    tokens.Add(new Token(TokenKind.Text, value.ToString()));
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
            private readonly List<Token> tokens;
            private int position;

            public Parser(List<Token> tokens)
            {
                this.tokens = tokens;
            }

            private Token Peek() => tokens[position];

            public string Expect(TokenKind kind, string word = null)
            {
                var token = tokens[Math.Min(position++, tokens.Count - 1)];
                if (token.Kind != kind || word != null && token.Value != word)
                {
                    throw new QueryException($"Expected {word ?? kind.ToString()} in filter, found '{token.Value}'");
                }
                return token.Value;
            }

            public Func<Scope, bool> ParseAnd()
            {
                var left = ParseCondition();
                // Conditions can only be joined by and. Or, not and parenthesised groups, which
                // OData filters on the service accept, end in a QueryException here.
                while (Peek().Is("and"))
                {
                    position++;
                    var a = left;
                    var b = ParseCondition();
                    left = s => a(s) && b(s);
                }
                return left;
            }

            private Func<Scope, bool> ParseCondition()
            {
                var path = new List<string> { Expect(TokenKind.Name) };
                while (Peek().Kind == TokenKind.Slash)
                {
                    position++;
                    var name = Expect(TokenKind.Name);
                    if (name == "any" && Peek().Kind == TokenKind.Open)
                    {
                        return ParseAny(path.ToArray());
                    }
                    path.Add(name);
                }

                // eq is the only comparison read, so ne, gt, lt, ge and le fail here. The right
                // side must be quoted text: numbers are refused by the tokenizer, and true or
                // false are read as names, so neither can be compared, unlike on the service.
                Expect(TokenKind.Name, "eq");
                var literal = Expect(TokenKind.Text);
                var fieldPath = path.ToArray();
                return s => Resolve(fieldPath, s) is JValue value && Equals(value.Value, literal);
            }

            private Func<Scope, bool> ParseAny(string[] collectionPath)
            {
                Expect(TokenKind.Open);
                var variable = Expect(TokenKind.Name);
                Expect(TokenKind.Colon);
                var body = ParseAnd();
                Expect(TokenKind.Close);
                return s => Resolve(collectionPath, s) is JArray array
                            && array.Any(element => body(s with { Variable = variable, Value = element }));
            }
        }
    }
}
