// Part of the database stand-in: rewrites the few T-SQL forms that the methods send and that MariaDB
// (run with --sql-mode=MSSQL) lacks, just before a command runs. Nothing else is changed.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace GarveVik.Base.DbLink
{
    public static class TSqlRewriter
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private static readonly Regex StringLiteral = new Regex("'(?:[^']|'')*'", Options);
        private static readonly Regex MaskedLiteral = new Regex("\u0001(\\d+)\u0002", Options);
        private static readonly Regex DeleteWithoutFrom = new Regex(@"\bDELETE\s+(?!FROM\b)(?=[\w.]+\s+WHERE\b)", Options);
        private static readonly Regex Top = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s+(\d+)\s+", Options);
        private static readonly Regex PlusBeforeLiteral = new Regex("\\+(?=\\s*\u0001)", Options);
        private static readonly Regex PlusAfterLiteral = new Regex("(?<=\u0002\\s*)\\+", Options);
        private static readonly Regex Len = new Regex(@"\bLEN\s*\(", Options);
        private static readonly Regex NumberRunIntoKeyword = new Regex(@"(?<=[\s=(<>,])(\d+(?:\.\d+)?)(?=(?:AND|OR)\b)", Options);
        private static readonly Regex Select = new Regex(@"\bSELECT\b", Options);
        private static readonly Regex SelectListEnd = new Regex(@"\G(?:FROM|WHERE|UNION|GROUP|ORDER)\b", Options);
        private static readonly Regex AliasAssignment = new Regex(@"^(\s*)(\w+)\s*=\s*(.+?)(\s*)$", Options);

        /// <summary>The SQL with the T-SQL forms that MariaDB lacks rewritten; string literals stay as they are.</summary>
        public static string Rewrite(string sql)
        {
            if (string.IsNullOrEmpty(sql))
            {
                return sql;
            }
            List<string> literals = new List<string>();
            string text = StringLiteral.Replace(sql, m => { literals.Add(m.Value); return "\u0001" + (literals.Count - 1) + "\u0002"; });

            text = DeleteWithoutFrom.Replace(text, "DELETE FROM ");
            text = Len.Replace(text, "CHAR_LENGTH(");
            text = NumberRunIntoKeyword.Replace(text, "$1 ");
            text = PlusBeforeLiteral.Replace(text, "||");
            text = PlusAfterLiteral.Replace(text, "||");
            text = RewriteTop(text);
            text = RewriteAliasAssignments(text);

            return MaskedLiteral.Replace(text, m => literals[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>SELECT TOP n ... becomes SELECT ... LIMIT n, placed where that SELECT ends.</summary>
        private static string RewriteTop(string text)
        {
            Match match;
            while ((match = Top.Match(text)).Success)
            {
                int end = EndOfSelect(text, match.Index + match.Length);
                text = text.Substring(0, end) + " LIMIT " + match.Groups[2].Value + " " + text.Substring(end);
                text = text.Substring(0, match.Index) + "SELECT" + match.Groups[1].Value + " " + text.Substring(match.Index + match.Length);
            }
            return text;
        }

        /// <summary>The position of the parenthesis that closes the enclosing group, or the end of the text.</summary>
        private static int EndOfSelect(string text, int start)
        {
            int depth = 0;
            for (int i = start; i < text.Length; i++)
            {
                if (text[i] == '(')
                {
                    depth++;
                }
                else if (text[i] == ')' && depth-- == 0)
                {
                    return i;
                }
            }
            return text.Length;
        }

        /// <summary>A select-list item alias = value becomes value AS alias.</summary>
        private static string RewriteAliasAssignments(string text)
        {
            StringBuilder result = new StringBuilder();
            int copied = 0;
            foreach (Match select in Select.Matches(text))
            {
                int start = select.Index + select.Length;
                if (start < copied)
                {
                    continue;
                }
                result.Append(text, copied, start - copied);
                int depth = 0, itemStart = start, i = start;
                for (; i < text.Length; i++)
                {
                    char c = text[i];
                    if (c == '(') depth++;
                    else if (c == ')' && depth-- == 0) break;
                    else if (depth == 0 && c == ',')
                    {
                        result.Append(RewriteItem(text.Substring(itemStart, i - itemStart))).Append(',');
                        itemStart = i + 1;
                    }
                    else if (depth == 0 && (i == 0 || !(char.IsLetterOrDigit(text[i - 1]) || text[i - 1] == '_')) && SelectListEnd.IsMatch(text, i)) break;
                }
                result.Append(RewriteItem(text.Substring(itemStart, i - itemStart)));
                copied = i;
            }
            result.Append(text, copied, text.Length - copied);
            return result.ToString();
        }

        private static string RewriteItem(string item)
        {
            Match m = AliasAssignment.Match(item);
            return m.Success ? m.Groups[1].Value + m.Groups[3].Value + " AS " + m.Groups[2].Value + m.Groups[4].Value : item;
        }
    }
}
