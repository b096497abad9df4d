// Stand-in for SQL Server: rewrites T-SQL's [name] quoting to a plain name before a command
// reaches PostgreSQL, where unquoted names fold to the lower-case names the model uses. Text in
// string literals is left as it is.
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace Stubs.SqlServer
{
    public class BracketQuotingInterceptor : DbCommandInterceptor
    {
        private static readonly Regex Literal = new Regex("'(?:[^']|'')*'");
        private static readonly Regex Bracket = new Regex(@"\[([A-Za-z_][A-Za-z0-9_]*)\]");

        public override DbCommand CommandInitialized(CommandEndEventData eventData, DbCommand result)
        {
            result.CommandText = Rewrite(result.CommandText);
            return result;
        }

        public static string Rewrite(string sql)
        {
            if (string.IsNullOrEmpty(sql) || sql.IndexOf('[') < 0)
            {
                return sql;
            }

            var text = new System.Text.StringBuilder();
            int position = 0;
            foreach (Match literal in Literal.Matches(sql))
            {
                text.Append(Bracket.Replace(sql.Substring(position, literal.Index - position), "$1")).Append(literal.Value);
                position = literal.Index + literal.Length;
            }

            return text.Append(Bracket.Replace(sql.Substring(position), "$1")).ToString();
        }
    }
}
