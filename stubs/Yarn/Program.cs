// Stand-in for Yarn Spinner's compiled Yarn.Program and its Parser (the Yarn Spinner library is not
// available here). The "compiled" bytes are the UTF-8 text of a small Yarn subset: nodes of lines,
// <<commands>>, <<set>>, <<if>>/<<else>>/<<endif>>, [[Text|Node]] options, [[Node]] jumps and <<stop>>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Yarn
{
    public delegate object ReturningFunction(Value[] parameters);

    public class Program
    {
        internal readonly Dictionary<string, Node> nodes = new Dictionary<string, Node>();

        /// <summary>
        /// Yarn Spinner's own Program.Parser is a protobuf MessageParser that decodes binary
        /// compiled bytecode and reports bad input with InvalidProtocolBufferException; this stub
        /// instead reads script text node by node and throws FormatException with a one-based line
        /// number, which Error builds.
        /// </summary>
        public static class Parser
        {
            public static Program ParseFrom(byte[] data)
            {
                if (data == null)
                {
                    throw new ArgumentNullException(nameof(data));
                }
                string text = Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
                string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
                var program = new Program();
                int i = 0;
                while (true)
                {
                    while (i < lines.Length && lines[i].Trim().Length == 0)
                    {
                        i++;
                    }
                    if (i >= lines.Length)
                    {
                        return program;
                    }

                    string title = null;
                    for (; i < lines.Length && lines[i].Trim() != "---"; i++)
                    {
                        string header = lines[i].Trim();
                        int colon = header.IndexOf(':');
                        if (header.Length > 0 && colon < 0)
                        {
                            throw Error(i, "expected a header such as 'title: Name', or '---'");
                        }
                        if (colon > 0 && header.Substring(0, colon).Trim() == "title")
                        {
                            title = header.Substring(colon + 1).Trim();
                        }
                    }
                    if (i >= lines.Length)
                    {
                        throw Error(i, "a node header has no '---'");
                    }
                    if (string.IsNullOrEmpty(title))
                    {
                        throw Error(i, "a node has no title");
                    }
                    if (program.nodes.ContainsKey(title))
                    {
                        throw Error(i, "a second node is named " + title);
                    }
                    i++;
                    program.nodes.Add(title, ParseNode(title, lines, ref i));
                }
            }

            static Node ParseNode(string title, string[] lines, ref int i)
            {
                var node = new Node(title);
                var open = new Stack<(IfStatement statement, List<Statement> parent)>();
                List<Statement> block = node.statements;
                for (; i < lines.Length; i++)
                {
                    string line = lines[i].Trim();
                    if (line == "===")
                    {
                        if (open.Count > 0)
                        {
                            throw Error(i, "<<if>> without <<endif>> in node " + title);
                        }
                        i++;
                        return node;
                    }
                    if (line.Length == 0 || line.StartsWith("//"))
                    {
                        continue;
                    }
                    try
                    {
                        block = ParseStatement(line, block, open);
                    }
                    catch (FormatException e)
                    {
                        throw Error(i, e.Message);
                    }
                }
                throw Error(i, "node " + title + " has no '==='");
            }

            // Adds the line's statement and returns the block that the following lines go into.
            static List<Statement> ParseStatement(string line, List<Statement> block, Stack<(IfStatement statement, List<Statement> parent)> open)
            {
                if (line.StartsWith("<<"))
                {
                    if (!line.EndsWith(">>") || line.Length < 4)
                    {
                        throw new FormatException("'<<' without '>>'");
                    }
                    string inner = line.Substring(2, line.Length - 4).Trim();
                    Match words = Regex.Match(inner, @"^(\S*)\s*(.*)$");
                    string keyword = words.Groups[1].Value;
                    string rest = words.Groups[2].Value;
                    switch (keyword)
                    {
                        case "set":
                            Match set = Regex.Match(rest, @"^(\$\w+)\s*to\b\s*(.+)$");
                            if (!set.Success)
                            {
                                throw new FormatException("expected <<set $variable to value>>");
                            }
                            block.Add(new SetStatement(set.Groups[1].Value, ExpressionParser.Parse(set.Groups[2].Value)));
                            return block;
                        case "if":
                            var statement = new IfStatement(ExpressionParser.Parse(rest));
                            block.Add(statement);
                            open.Push((statement, block));
                            return statement.then;
                        case "else":
                            if (open.Count == 0 || open.Peek().statement.otherwise != null || rest.Length > 0)
                            {
                                throw new FormatException("<<else>> without <<if>>");
                            }
                            return open.Peek().statement.otherwise = new List<Statement>();
                        case "endif":
                            if (open.Count == 0)
                            {
                                throw new FormatException("<<endif>> without <<if>>");
                            }
                            return open.Pop().parent;
                        case "stop":
                            block.Add(new StopStatement());
                            return block;
                        default:
                            if (inner.Length == 0)
                            {
                                throw new FormatException("empty command");
                            }
                            block.Add(new CommandStatement(new TextTemplate(inner)));
                            return block;
                    }
                }
                if (line.StartsWith("[["))
                {
                    const string link = @"\[\[(.*?)\]\]";
                    if (Regex.Replace(line, link, "").Trim().Length > 0)
                    {
                        throw new FormatException("expected [[Text|Node]] or [[Node]]");
                    }
                    foreach (Match match in Regex.Matches(line, link))
                    {
                        string content = match.Groups[1].Value;
                        int bar = content.LastIndexOf('|');
                        if (bar < 0)
                        {
                            block.Add(new JumpStatement(content.Trim()));
                        }
                        else
                        {
                            block.Add(new OptionStatement(new TextTemplate(content.Substring(0, bar).Trim()), content.Substring(bar + 1).Trim()));
                        }
                    }
                    return block;
                }
                block.Add(new LineStatement(new TextTemplate(line)));
                return block;
            }

            static FormatException Error(int lineIndex, string message)
            {
                return new FormatException("Yarn script line " + (lineIndex + 1) + ": " + message);
            }
        }
    }

    internal sealed class Node
    {
        public readonly string title;
        public readonly List<Statement> statements = new List<Statement>();

        public Node(string title)
        {
            this.title = title;
        }
    }

    internal abstract class Statement
    {
    }

    internal sealed class LineStatement : Statement
    {
        public readonly TextTemplate text;
        public LineStatement(TextTemplate text) { this.text = text; }
    }

    internal sealed class CommandStatement : Statement
    {
        public readonly TextTemplate text;
        public CommandStatement(TextTemplate text) { this.text = text; }
    }

    internal sealed class SetStatement : Statement
    {
        public readonly string variable;
        public readonly Expression value;
        public SetStatement(string variable, Expression value) { this.variable = variable; this.value = value; }
    }

    internal sealed class IfStatement : Statement
    {
        public readonly Expression condition;
        public readonly List<Statement> then = new List<Statement>();
        public List<Statement> otherwise;
        public IfStatement(Expression condition) { this.condition = condition; }
    }

    internal sealed class OptionStatement : Statement
    {
        public readonly TextTemplate text;
        public readonly string node;
        public OptionStatement(TextTemplate text, string node) { this.text = text; this.node = node; }
    }

    internal sealed class JumpStatement : Statement
    {
        public readonly string node;
        public JumpStatement(string node) { this.node = node; }
    }

    internal sealed class StopStatement : Statement
    {
    }

    // What an expression reads while it runs: the variables and the registered functions.
    internal interface IContext
    {
        Value GetVariable(string name);
        Value CallFunction(string name, Value[] parameters);
    }

    internal delegate Value Expression(IContext context);

    // Text with inline {expressions}, filled in when the line runs.
    internal sealed class TextTemplate
    {
        readonly List<string> literals = new List<string>();
        readonly List<Expression> expressions = new List<Expression>();

        public TextTemplate(string text)
        {
            int start = 0;
            int open;
            while ((open = text.IndexOf('{', start)) >= 0)
            {
                int close = text.IndexOf('}', open);
                if (close < 0)
                {
                    throw new FormatException("'{' without '}'");
                }
                literals.Add(text.Substring(start, open - start));
                expressions.Add(ExpressionParser.Parse(text.Substring(open + 1, close - open - 1)));
                start = close + 1;
            }
            literals.Add(text.Substring(start));
        }

        public string Evaluate(IContext context)
        {
            var result = new StringBuilder(literals[0]);
            for (int i = 0; i < expressions.Count; i++)
            {
                result.Append(expressions[i](context).AsString).Append(literals[i + 1]);
            }
            return result.ToString();
        }
    }

    // Recursive descent over: and, is, not, -, literals, $variables and function(calls).
    internal sealed class ExpressionParser
    {
        readonly string source;
        readonly List<string> tokens;
        int position;

        ExpressionParser(string source)
        {
            this.source = source;
            tokens = Tokenize(source);
        }

        public static Expression Parse(string text)
        {
            var parser = new ExpressionParser(text);
            Expression expression = parser.And();
            if (parser.position < parser.tokens.Count)
            {
                throw parser.Unexpected();
            }
            return expression;
        }

        // A string literal's token is '"' followed by its unescaped content.
        static List<string> Tokenize(string text)
        {
            var tokens = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                if (c == '"')
                {
                    var literal = new StringBuilder("\"");
                    for (i++; i < text.Length && text[i] != '"'; i++)
                    {
                        if (text[i] == '\\' && i + 1 < text.Length)
                        {
                            i++;
                        }
                        literal.Append(text[i]);
                    }
                    if (i >= text.Length)
                    {
                        throw new FormatException("unterminated string in '" + text + "'");
                    }
                    i++;
                    tokens.Add(literal.ToString());
                    continue;
                }
                if (char.IsDigit(c) || c == '.')
                {
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
                    {
                        i++;
                    }
                }
                else if (c == '$' || c == '_' || char.IsLetter(c))
                {
                    for (i++; i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'); i++)
                    {
                    }
                }
                else if ("(),-".IndexOf(c) >= 0)
                {
                    i++;
                }
                else
                {
                    throw new FormatException("unexpected '" + c + "' in '" + text + "'");
                }
                tokens.Add(text.Substring(start, i - start));
            }
            return tokens;
        }

        Expression And()
        {
            Expression left = Comparison();
            while (Accept("and"))
            {
                Expression first = left, second = Comparison();
                left = c => new Value(first(c).AsBool && second(c).AsBool);
            }
            return left;
        }

        Expression Comparison()
        {
            Expression left = Unary();
            if (!Accept("is"))
            {
                return left;
            }
            Expression right = Unary();
            return c => new Value(AreEqual(left(c), right(c)));
        }

        Expression Unary()
        {
            if (Accept("not"))
            {
                Expression operand = Unary();
                return c => new Value(!operand(c).AsBool);
            }
            if (Accept("-"))
            {
                Expression operand = Unary();
                return c => new Value(-operand(c).AsNumber);
            }
            return Primary();
        }

        Expression Primary()
        {
            if (position >= tokens.Count)
            {
                throw new FormatException("'" + source + "' ends too early");
            }
            string token = tokens[position++];
            Value constant = null;
            if (token[0] == '"')
            {
                constant = new Value(token.Substring(1));
            }
            else if (char.IsDigit(token[0]) || token[0] == '.')
            {
                float number;
                if (!float.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    throw new FormatException("bad number '" + token + "' in '" + source + "'");
                }
                constant = new Value(number);
            }
            else if (token == "true" || token == "false")
            {
                constant = new Value(token == "true");
            }
            else if (token == "null")
            {
                constant = Value.NULL;
            }
            if (constant != null)
            {
                return c => constant;
            }
            if (token[0] == '$')
            {
                return c => c.GetVariable(token);
            }
            if (token[0] == '_' || char.IsLetter(token[0]))
            {
                Expect("(");
                var parameters = new List<Expression>();
                if (!Accept(")"))
                {
                    do
                    {
                        parameters.Add(And());
                    }
                    while (Accept(","));
                    Expect(")");
                }
                return c => c.CallFunction(token, parameters.ConvertAll(p => p(c)).ToArray());
            }
            position--;
            throw Unexpected();
        }

        bool Accept(string token)
        {
            if (position < tokens.Count && tokens[position] == token)
            {
                position++;
                return true;
            }
            return false;
        }

        void Expect(string token)
        {
            if (!Accept(token))
            {
                throw position < tokens.Count ? Unexpected() : new FormatException("'" + source + "' lacks '" + token + "'");
            }
        }

        FormatException Unexpected()
        {
            return new FormatException("unexpected '" + tokens[position] + "' in '" + source + "'");
        }

        // Yarn's equality: null equals null, 0 and false; otherwise compared as the left side's type.
        static bool AreEqual(Value a, Value b)
        {
            if (a.type == Value.Type.Null || b.type == Value.Type.Null)
            {
                Value other = a.type == Value.Type.Null ? b : a;
                return other.type == Value.Type.Null
                    || (other.type == Value.Type.Number && other.AsNumber == 0f)
                    || (other.type == Value.Type.Bool && !other.AsBool);
            }
            switch (a.type)
            {
                case Value.Type.Number: return a.AsNumber == b.AsNumber;
                case Value.Type.String: return a.AsString == b.AsString;
                default: return a.AsBool == b.AsBool;
            }
        }
    }
}
