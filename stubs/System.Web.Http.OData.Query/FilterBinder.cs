// Stand-in for ASP.NET Web API OData v5 (Microsoft.AspNet.WebApi.OData, with Microsoft.Data.OData and Microsoft.Data.Edm), which can't be had here: the package registry here does not serve them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Xml;
using Microsoft.Data.OData;

namespace System.Web.Http.OData.Query
{
    /// <summary>
    /// Turns a $filter text into a predicate over the element type. Supported: the comparisons eq ne gt ge lt le,
    /// and, or, not, parentheses, property paths ("Customer/Name", null-safe), the literals null, true, false,
    /// 'string', numbers (suffixes M L D F), guid'..', datetime'..', datetimeoffset'..', time'..', and the
    /// functions substringof, startswith, endswith, tolower, toupper, trim and length.
    /// </summary>
    internal sealed class FilterBinder
    {
        private static readonly ConstantExpression NullLiteral = Expression.Constant(null);

        private static readonly string[] ComparisonOperators = { "eq", "ne", "gt", "ge", "lt", "le" };

        private static readonly Type[] NumericTypes =
        {
            typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal)
        };

        private readonly string _text;
        private readonly ParameterExpression _parameter;
        private readonly List<Token> _tokens;
        private int _index;

        private FilterBinder(string text, ParameterExpression parameter)
        {
            _text = text;
            _parameter = parameter;
            _tokens = Tokenize(text);
        }

        private enum TokenKind
        {
            End,
            Identifier,
            String,
            Number,
            TypedLiteral,
            OpenParen,
            CloseParen,
            Comma
        }

        private Token Current
        {
            get { return _tokens[_index]; }
        }

        public static LambdaExpression Bind(string filter, Type elementType)
        {
            var parameter = Expression.Parameter(elementType, "it");
            try
            {
                var binder = new FilterBinder(filter, parameter);
                var body = binder.ParseOr();
                if (binder.Current.Kind != TokenKind.End)
                {
                    throw binder.SyntaxError("end of the expression expected");
                }

                return Expression.Lambda(ToBoolean(body), parameter);
            }
            catch (ODataException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ODataException(string.Format("The query specified in the URI is not valid: {0}", ex.Message), ex);
            }
        }

        /// <summary>
        /// Binds a property path such as "Customer/Name" on <paramref name="instance"/>; a null along the way gives null.
        /// </summary>
        public static Expression BindPropertyPath(Expression instance, string path)
        {
            var current = instance;
            var mayBeNull = false;
            foreach (var segment in path.Split('/'))
            {
                var property = FindProperty(current.Type, segment);
                if (property == null)
                {
                    throw new ODataException(string.Format(
                        "Could not find a property named '{0}' on type '{1}'.", segment, current.Type.FullName));
                }

                Expression access = Expression.Property(current, property);
                if (mayBeNull)
                {
                    var resultType = ToNullable(access.Type);
                    access = Expression.Condition(
                        Expression.Equal(current, Expression.Constant(null, current.Type)),
                        Expression.Constant(null, resultType),
                        Convert(access, resultType));
                }

                current = access;
                mayBeNull = !current.Type.IsValueType || Nullable.GetUnderlyingType(current.Type) != null;
            }

            return current;
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0)
                .ToList();
            return properties.FirstOrDefault(p => p.Name == name)
                   ?? properties.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private Expression ParseOr()
        {
            var left = ParseAnd();
            while (IsKeyword("or"))
            {
                Next();
                left = Expression.OrElse(ToBoolean(left), ToBoolean(ParseAnd()));
            }

            return left;
        }

        private Expression ParseAnd()
        {
            var left = ParseUnary();
            while (IsKeyword("and"))
            {
                Next();
                left = Expression.AndAlso(ToBoolean(left), ToBoolean(ParseUnary()));
            }

            return left;
        }

        private Expression ParseUnary()
        {
            if (IsKeyword("not"))
            {
                Next();
                return Expression.Not(ToBoolean(ParseUnary()));
            }

            return ParseComparison();
        }

        private Expression ParseComparison()
        {
            var left = ParsePrimary();
            if (Current.Kind == TokenKind.Identifier && ComparisonOperators.Contains(Current.Text))
            {
                var op = Current.Text;
                Next();
                return BindComparison(op, left, ParsePrimary());
            }

            return left;
        }

        private Expression ParsePrimary()
        {
            var token = Current;
            switch (token.Kind)
            {
                case TokenKind.OpenParen:
                    Next();
                    var inner = ParseOr();
                    Expect(TokenKind.CloseParen, "')'");
                    return inner;
                case TokenKind.String:
                    Next();
                    return Expression.Constant(token.Text);
                case TokenKind.Number:
                    Next();
                    return ParseNumber(token.Text);
                case TokenKind.TypedLiteral:
                    Next();
                    return ParseTypedLiteral(token.Prefix, token.Text);
                case TokenKind.Identifier:
                    Next();
                    switch (token.Text)
                    {
                        case "null":
                            return NullLiteral;
                        case "true":
                            return Expression.Constant(true);
                        case "false":
                            return Expression.Constant(false);
                    }

                    if (Current.Kind == TokenKind.OpenParen)
                    {
                        return ParseFunction(token);
                    }

                    return BindPropertyPath(_parameter, token.Text);
                default:
                    throw SyntaxError("a value, a property or '(' expected");
            }
        }

        private Expression ParseFunction(Token name)
        {
            Expect(TokenKind.OpenParen, "'('");
            var arguments = new List<Expression>();
            if (Current.Kind != TokenKind.CloseParen)
            {
                arguments.Add(ParseOr());
                while (Current.Kind == TokenKind.Comma)
                {
                    Next();
                    arguments.Add(ParseOr());
                }
            }

            Expect(TokenKind.CloseParen, "')'");

            switch (name.Text)
            {
                case "substringof":
                    CheckArguments(name, arguments, 2);
                    return StringCall(arguments[1], s => Expression.Call(s, "Contains", null, RequireString(arguments[0])));
                case "startswith":
                    CheckArguments(name, arguments, 2);
                    return StringCall(arguments[0], s => Expression.Call(s, "StartsWith", null, RequireString(arguments[1])));
                case "endswith":
                    CheckArguments(name, arguments, 2);
                    return StringCall(arguments[0], s => Expression.Call(s, "EndsWith", null, RequireString(arguments[1])));
                case "tolower":
                    CheckArguments(name, arguments, 1);
                    return StringCall(arguments[0], s => Expression.Call(s, "ToLowerInvariant", null));
                case "toupper":
                    CheckArguments(name, arguments, 1);
                    return StringCall(arguments[0], s => Expression.Call(s, "ToUpperInvariant", null));
                case "trim":
                    CheckArguments(name, arguments, 1);
                    return StringCall(arguments[0], s => Expression.Call(s, "Trim", null));
                case "length":
                    CheckArguments(name, arguments, 1);
                    return StringCall(arguments[0], s => Expression.Property(s, "Length"));
                default:
                    throw new ODataException(string.Format("Unknown function '{0}' at position {1} in '{2}'.", name.Text, name.Position, _text));
            }
        }

        private static void CheckArguments(Token name, List<Expression> arguments, int count)
        {
            if (arguments.Count != count)
            {
                throw new ODataException(string.Format("The function '{0}' takes {1} argument(s).", name.Text, count));
            }
        }

        private static Expression RequireString(Expression expression)
        {
            if (expression.Type != typeof(string))
            {
                throw new ODataException(string.Format("A string was expected, found a value of type '{0}'.", expression.Type.Name));
            }

            return expression;
        }

        /// <summary>
        /// Calls a string member on <paramref name="instance"/>; a null string gives false or null.
        /// </summary>
        private static Expression StringCall(Expression instance, Func<Expression, Expression> call)
        {
            RequireString(instance);
            var result = call(instance);
            var isNull = Expression.Equal(instance, Expression.Constant(null, typeof(string)));
            if (result.Type == typeof(bool))
            {
                return Expression.AndAlso(Expression.Not(isNull), result);
            }

            var resultType = ToNullable(result.Type);
            return Expression.Condition(isNull, Expression.Constant(null, resultType), Convert(result, resultType));
        }

        private static Expression BindComparison(string op, Expression left, Expression right)
        {
            if (left == NullLiteral || right == NullLiteral)
            {
                return BindNullComparison(op, left == NullLiteral ? right : left);
            }

            Promote(op, ref left, ref right);

            var type = Underlying(left.Type);
            if (type.IsEnum)
            {
                var numericType = ToNullableIf(Enum.GetUnderlyingType(type), IsNullable(left.Type));
                left = Convert(left, numericType);
                right = Convert(right, numericType);
                type = Underlying(numericType);
            }

            if (type == typeof(string) && op != "eq" && op != "ne")
            {
                left = Expression.Call(typeof(string), "CompareOrdinal", null, left, right);
                right = Expression.Constant(0);
            }
            else if ((type == typeof(bool) || type == typeof(Guid)) && op != "eq" && op != "ne")
            {
                throw new ODataException(string.Format("The operator '{0}' can't compare values of type '{1}'.", op, type.Name));
            }

            switch (op)
            {
                case "eq":
                    return Expression.Equal(left, right);
                case "ne":
                    return Expression.NotEqual(left, right);
                case "gt":
                    return Expression.GreaterThan(left, right);
                case "ge":
                    return Expression.GreaterThanOrEqual(left, right);
                case "lt":
                    return Expression.LessThan(left, right);
                default:
                    return Expression.LessThanOrEqual(left, right);
            }
        }

        private static Expression BindNullComparison(string op, Expression other)
        {
            if (op != "eq" && op != "ne")
            {
                throw new ODataException(string.Format("The operator '{0}' can't compare with null.", op));
            }

            if (other == NullLiteral)
            {
                return Expression.Constant(op == "eq");
            }

            var operand = Convert(other, ToNullable(other.Type));
            var nullValue = Expression.Constant(null, operand.Type);
            return op == "eq" ? Expression.Equal(operand, nullValue) : Expression.NotEqual(operand, nullValue);
        }

        /// <summary>
        /// Brings both operands to one type: literals take the type of the other side (an enum from its name),
        /// numbers are widened to a common type, and a nullable side makes both nullable.
        /// </summary>
        private static void Promote(string op, ref Expression left, ref Expression right)
        {
            var leftType = Underlying(left.Type);
            var rightType = Underlying(right.Type);
            var nullable = IsNullable(left.Type) || IsNullable(right.Type);

            Type target;
            if (leftType == rightType)
            {
                target = leftType;
            }
            else if (leftType.IsEnum && right is ConstantExpression)
            {
                target = leftType;
                right = EnumConstant(leftType, (ConstantExpression)right);
            }
            else if (rightType.IsEnum && left is ConstantExpression)
            {
                target = rightType;
                left = EnumConstant(rightType, (ConstantExpression)left);
            }
            else if (NumericTypes.Contains(leftType) && NumericTypes.Contains(rightType))
            {
                target = CommonNumericType(leftType, left is ConstantExpression, rightType, right is ConstantExpression);
            }
            else
            {
                throw new ODataException(string.Format(
                    "A binary operator with incompatible types was detected. Found operand types '{0}' and '{1}' for operator kind '{2}'.",
                    left.Type.Name, right.Type.Name, op));
            }

            target = ToNullableIf(target, nullable);
            left = Convert(left, target);
            right = Convert(right, target);
        }

        private static Expression EnumConstant(Type enumType, ConstantExpression literal)
        {
            try
            {
                var value = literal.Value as string != null
                    ? Enum.Parse(enumType, (string)literal.Value, true)
                    : Enum.ToObject(enumType, literal.Value);
                return Expression.Constant(value, enumType);
            }
            catch (Exception ex)
            {
                throw new ODataException(string.Format("'{0}' is not a value of '{1}'.", literal.Value, enumType.Name), ex);
            }
        }

        private static Type CommonNumericType(Type left, bool leftIsLiteral, Type right, bool rightIsLiteral)
        {
            if (left == typeof(decimal) || right == typeof(decimal))
            {
                var other = left == typeof(decimal) ? right : left;
                var otherIsLiteral = left == typeof(decimal) ? rightIsLiteral : leftIsLiteral;
                return (other == typeof(double) || other == typeof(float)) && !otherIsLiteral ? typeof(double) : typeof(decimal);
            }

            if (left == typeof(double) || right == typeof(double) || left == typeof(float) || right == typeof(float))
            {
                return typeof(double);
            }

            if (left == typeof(ulong) || right == typeof(ulong))
            {
                return typeof(decimal);
            }

            if (left == typeof(long) || right == typeof(long) || left == typeof(uint) || right == typeof(uint))
            {
                return typeof(long);
            }

            return typeof(int);
        }

        private static Expression Convert(Expression expression, Type type)
        {
            if (expression.Type == type)
            {
                return expression;
            }

            var constant = expression as ConstantExpression;
            if (constant != null && constant.Value != null && !Underlying(type).IsEnum)
            {
                return Expression.Constant(System.Convert.ChangeType(constant.Value, Underlying(type), CultureInfo.InvariantCulture), type);
            }

            return Expression.Convert(expression, type);
        }

        private static Expression ToBoolean(Expression expression)
        {
            if (expression.Type == typeof(bool))
            {
                return expression;
            }

            if (expression.Type == typeof(bool?))
            {
                return Expression.Equal(expression, Expression.Constant(true, typeof(bool?)));
            }

            throw new ODataException(string.Format("A boolean expression was expected, found a value of type '{0}'.", expression.Type.Name));
        }

        private static Expression ParseNumber(string text)
        {
            var suffix = char.ToUpperInvariant(text[text.Length - 1]);
            var digits = char.IsLetter(text[text.Length - 1]) ? text.Substring(0, text.Length - 1) : text;
            var culture = CultureInfo.InvariantCulture;
            try
            {
                switch (suffix)
                {
                    case 'M':
                        return Expression.Constant(decimal.Parse(digits, NumberStyles.Float, culture));
                    case 'L':
                        return Expression.Constant(long.Parse(digits, NumberStyles.AllowLeadingSign, culture));
                    case 'D':
                        return Expression.Constant(double.Parse(digits, NumberStyles.Float, culture));
                    case 'F':
                        return Expression.Constant(float.Parse(digits, NumberStyles.Float, culture));
                }

                if (digits.IndexOfAny(new[] { 'e', 'E' }) >= 0)
                {
                    return Expression.Constant(double.Parse(digits, NumberStyles.Float, culture));
                }

                if (digits.Contains("."))
                {
                    return Expression.Constant(decimal.Parse(digits, NumberStyles.Float, culture));
                }

                int intValue;
                if (int.TryParse(digits, NumberStyles.AllowLeadingSign, culture, out intValue))
                {
                    return Expression.Constant(intValue);
                }

                return Expression.Constant(long.Parse(digits, NumberStyles.AllowLeadingSign, culture));
            }
            catch (Exception ex)
            {
                throw new ODataException(string.Format("'{0}' is not a valid number.", text), ex);
            }
        }

        private static Expression ParseTypedLiteral(string prefix, string text)
        {
            try
            {
                switch (prefix.ToLowerInvariant())
                {
                    case "guid":
                        return Expression.Constant(Guid.Parse(text));
                    case "datetime":
                        return Expression.Constant(DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
                    case "datetimeoffset":
                        return Expression.Constant(DateTimeOffset.Parse(text, CultureInfo.InvariantCulture));
                    case "time":
                        return Expression.Constant(XmlConvert.ToTimeSpan(text));
                }
            }
            catch (Exception ex)
            {
                throw new ODataException(string.Format("'{0}' is not a valid {1} literal.", text, prefix), ex);
            }

            throw new ODataException(string.Format("Unknown literal type '{0}'.", prefix));
        }

        private static bool IsNullable(Type type)
        {
            return Nullable.GetUnderlyingType(type) != null;
        }

        private static Type Underlying(Type type)
        {
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        private static Type ToNullable(Type type)
        {
            return type.IsValueType && !IsNullable(type) ? typeof(Nullable<>).MakeGenericType(type) : type;
        }

        private static Type ToNullableIf(Type type, bool nullable)
        {
            return nullable ? ToNullable(type) : type;
        }

        private bool IsKeyword(string keyword)
        {
            return Current.Kind == TokenKind.Identifier && Current.Text == keyword;
        }

        private void Next()
        {
            if (_index < _tokens.Count - 1)
            {
                _index++;
            }
        }

        private void Expect(TokenKind kind, string description)
        {
            if (Current.Kind != kind)
            {
                throw SyntaxError(description + " expected");
            }

            Next();
        }

        private ODataException SyntaxError(string message)
        {
            return new ODataException(string.Format("Syntax error at position {0} in '{1}': {2}.", Current.Position, _text, message));
        }

        private static List<Token> Tokenize(string text)
        {
            var tokens = new List<Token>();
            var i = 0;
            while (i < text.Length)
            {
                var c = text[i];
                var start = i;
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '(' || c == ')' || c == ',')
                {
                    var kind = c == '(' ? TokenKind.OpenParen : c == ')' ? TokenKind.CloseParen : TokenKind.Comma;
                    tokens.Add(new Token(kind, c.ToString(), null, start));
                    i++;
                }
                else if (c == '\'')
                {
                    tokens.Add(new Token(TokenKind.String, ReadQuoted(text, ref i), null, start));
                }
                else if (char.IsDigit(c) || (c == '-' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
                {
                    i++;
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'
                                               || ((text[i] == 'e' || text[i] == 'E') && i + 1 < text.Length && (char.IsDigit(text[i + 1]) || text[i + 1] == '-' || text[i + 1] == '+'))
                                               || ((text[i] == '-' || text[i] == '+') && (text[i - 1] == 'e' || text[i - 1] == 'E'))))
                    {
                        i++;
                    }

                    if (i < text.Length && "MmLlDdFf".IndexOf(text[i]) >= 0)
                    {
                        i++;
                    }

                    tokens.Add(new Token(TokenKind.Number, text.Substring(start, i - start), null, start));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '/'))
                    {
                        i++;
                    }

                    var identifier = text.Substring(start, i - start);
                    if (i < text.Length && text[i] == '\'')
                    {
                        tokens.Add(new Token(TokenKind.TypedLiteral, ReadQuoted(text, ref i), identifier, start));
                    }
                    else
                    {
                        tokens.Add(new Token(TokenKind.Identifier, identifier, null, start));
                    }
                }
                else
                {
                    throw new ODataException(string.Format("Syntax error at position {0} in '{1}': unexpected '{2}'.", i, text, c));
                }
            }

            tokens.Add(new Token(TokenKind.End, string.Empty, null, text.Length));
            return tokens;
        }

        /// <summary>
        /// Reads a quoted text starting at the quote at <paramref name="i"/>; two quotes stand for one.
        /// </summary>
        private static string ReadQuoted(string text, ref int i)
        {
            var start = i;
            var value = new StringBuilder();
            i++;
            while (i < text.Length)
            {
                if (text[i] == '\'')
                {
                    if (i + 1 < text.Length && text[i + 1] == '\'')
                    {
                        value.Append('\'');
                        i += 2;
                        continue;
                    }

                    i++;
                    return value.ToString();
                }

                value.Append(text[i]);
                i++;
            }

            throw new ODataException(string.Format("Syntax error at position {0} in '{1}': unterminated string.", start, text));
        }

        private sealed class Token
        {
            public Token(TokenKind kind, string text, string prefix, int position)
            {
                Kind = kind;
                Text = text;
                Prefix = prefix;
                Position = position;
            }

            public TokenKind Kind { get; private set; }

            public string Text { get; private set; }

            public string Prefix { get; private set; }

            public int Position { get; private set; }
        }
    }
}
