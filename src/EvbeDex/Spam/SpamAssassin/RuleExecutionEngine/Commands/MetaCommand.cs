using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace EvbeDex.Spam.SpamAssassin.RuleExecutionEngine.Commands
{
    /// <summary>
    /// A meta rule: an expression over other rules (1 when hit, 0 when not) with ! &amp;&amp; ||,
    /// comparisons, + - * / and parentheses; it hits when the value is not 0.
    /// </summary>
    public class MetaCommand : CommandBase
    {
        private static readonly Regex TokenPattern = new Regex(@"\s*(&&|\|\||>=|<=|==|!=|[-+*/()<>!]|\d+(?:\.\d+)?|[A-Za-z_][A-Za-z0-9_]*)");

        private readonly List<string> tokens = new List<string>();

        public MetaCommand(string expression)
        {
            int index = 0;
            while (index < expression.Length)
            {
                Match match = TokenPattern.Match(expression, index);
                if (!match.Success || match.Index != index)
                {
                    if (expression.Substring(index).Trim().Length == 0)
                        break;
                    throw new ArgumentException("Bad meta expression");
                }
                tokens.Add(match.Groups[1].Value);
                index += match.Length;
            }
            if (tokens.Count == 0)
                throw new ArgumentException("Empty meta expression");
        }

        public override bool Test(RuleProcessingContext context)
        {
            int position = 0;
            return Or(context, ref position) != 0;
        }

        private string Peek(int position)
        {
            return position < tokens.Count ? tokens[position] : "";
        }

        private double Or(RuleProcessingContext context, ref int position)
        {
            double value = And(context, ref position);
            while (Peek(position) == "||")
            {
                position++;
                double right = And(context, ref position);
                value = value != 0 || right != 0 ? 1 : 0;
            }
            return value;
        }

        private double And(RuleProcessingContext context, ref int position)
        {
            double value = Compare(context, ref position);
            while (Peek(position) == "&&")
            {
                position++;
                double right = Compare(context, ref position);
                value = value != 0 && right != 0 ? 1 : 0;
            }
            return value;
        }

        private double Compare(RuleProcessingContext context, ref int position)
        {
            double value = Sum(context, ref position);
            while (true)
            {
                string op = Peek(position);
                if (op != ">" && op != "<" && op != ">=" && op != "<=" && op != "==" && op != "!=")
                    return value;
                position++;
                double right = Sum(context, ref position);
                bool result = op == ">" ? value > right : op == "<" ? value < right : op == ">=" ? value >= right
                    : op == "<=" ? value <= right : op == "==" ? value == right : value != right;
                value = result ? 1 : 0;
            }
        }

        private double Sum(RuleProcessingContext context, ref int position)
        {
            double value = Product(context, ref position);
            while (Peek(position) == "+" || Peek(position) == "-")
            {
                string op = tokens[position++];
                double right = Product(context, ref position);
                value = op == "+" ? value + right : value - right;
            }
            return value;
        }

        private double Product(RuleProcessingContext context, ref int position)
        {
            double value = Unary(context, ref position);
            while (Peek(position) == "*" || Peek(position) == "/")
            {
                string op = tokens[position++];
                double right = Unary(context, ref position);
                value = op == "*" ? value * right : (right == 0 ? 0 : value / right);
            }
            return value;
        }

        private double Unary(RuleProcessingContext context, ref int position)
        {
            string token = Peek(position);
            position++;
            if (token == "!")
                return Unary(context, ref position) == 0 ? 1 : 0;
            if (token == "-")
                return -Unary(context, ref position);
            if (token == "(")
            {
                double value = Or(context, ref position);
                if (Peek(position) == ")")
                    position++;
                return value;
            }
            double number;
            if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return number;
            if (token.Length > 0 && (char.IsLetter(token[0]) || token[0] == '_'))
                return context.Hit(token) ? 1 : 0;
            return 0;
        }
    }
}
