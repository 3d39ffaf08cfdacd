/*
 * Pretty-prints JSON text with a single character scan, without parsing. Outside strings, brackets
 * and commas start new lines indented by nesting depth, colons gain spaces, and whitespace is
 * dropped. A nullable char tracks the open quote, so structural characters inside string literals
 * are copied unchanged.
 */
using System.Text;

namespace fastJSON
{
    internal static class Formatter
    {
        /// <summary>
        /// Public and static, so changing it affects every later call in the process.
        /// </summary>
        public static string Indent = "    ";
        public static void AppendIndent(StringBuilder sb, int count)
        {
            for (; count > 0; --count) sb.Append(Indent);
        }

        /// <summary>
        /// Counts the backslashes just before index, and an odd count means the character at index
        /// is escaped; e.g. a quote preceded by two backslashes is not escaped.
        /// </summary>
        public static bool IsEscaped(StringBuilder sb, int index)
        {
            bool escaped = false;
            while (index > 0 && sb[--index] == '\\')
                escaped = !escaped;
            return escaped;
        }
        public static string PrettyPrint(string input)
        {
            // Twice the input length is only a starting capacity; the builder grows if the
            // indented text is longer.
            StringBuilder output = new StringBuilder(input.Length * 2);
            char? quote = null;
            int depth = 0;

            for (int i = 0; i < input.Length; ++i)
            {
                char ch = input[i];

                switch (ch)
                {
                    case '{':
                    case '[':
                        output.Append(ch);
                        if (!quote.HasValue)
                        {
                            output.AppendLine();
                            AppendIndent(output, ++depth);
                        }
                        break;
                    case '}':
                    case ']':
                        if (quote.HasValue)
                            output.Append(ch);
                        else
                        {
                            output.AppendLine();
                            // A closing bracket goes on its own line at the outer level; if depth
                            // drops below zero, AppendIndent writes nothing.
                            AppendIndent(output, --depth);
                            output.Append(ch);
                        }
                        break;
                    case '"':
                    case '\'':
                        output.Append(ch);
                        if (quote.HasValue)
                        {
                            // Only the opening quote character, unescaped, closes the string.
                            if (quote == ch && !IsEscaped(output, output.Length - 1))
                                quote = null;
                        }
                        else quote = ch;
                        break;
                    case ',':
                        output.Append(ch);
                        if (!quote.HasValue)
                        {
                            output.AppendLine();
                            AppendIndent(output, depth);
                        }
                        break;
                    case ':':
                        if (quote.HasValue) output.Append(ch);
                        else output.Append(" : ");
                        break;
                    default:
                        // Whitespace outside strings is removed so the input's own formatting does
                        // not mix with the new indentation.
                        if (quote.HasValue || !char.IsWhiteSpace(ch))
                            output.Append(ch);
                        break;
                }
            }

            return output.ToString();
        }
    }
}
