// Stand-in for the maker's COSystemLib.Ado data access: SQL Server is not to be had, so it runs WyglClass's
// T-SQL on PostgreSQL through Npgsql, after rewriting the T-SQL forms that PostgreSQL lacks (tsql.sql beside
// this file adds SQL Server's LEN, STUFF and string +). The connection string is the setting WYGL_CONNECTION.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;

namespace COSystemLib.Ado
{
    public class DataSource
    {
        /// <summary>
        /// Fills the table with the rows of the query.
        /// </summary>
        public void Query(string sql, SqlParameter[] parameters, DataTable table)
        {
            Run(sql, parameters, command => new NpgsqlDataAdapter(command).Fill(table));
        }

        /// <summary>
        /// Fills one table of the set per result set of the batch.
        /// </summary>
        public void QueryDataSet(string sql, SqlParameter[] parameters, DataSet set)
        {
            Run(sql, parameters, command => new NpgsqlDataAdapter(command).Fill(set));
        }

        /// <summary>
        /// Runs a statement and returns the number of rows it touched.
        /// </summary>
        public int Execute(string sql, SqlParameter[] parameters)
        {
            return Run(sql, parameters, command => command.ExecuteNonQuery());
        }

        private static T Run<T>(string sql, SqlParameter[] parameters, Func<NpgsqlCommand, T> run)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(Environment.GetEnvironmentVariable("WYGL_CONNECTION")))
            using (NpgsqlCommand command = new NpgsqlCommand(ToPostgreSql(sql), connection))
            {
                foreach (SqlParameter parameter in parameters ?? new SqlParameter[0])
                {
                    command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
                }
                connection.Open();
                return run(command);
            }
        }

        /// <summary>
        /// Rewrites the T-SQL forms that WyglClass uses and PostgreSQL lacks: table hints, [Name], Db..Table,
        /// ISNULL, top(n) in a subquery, (SELECT expr FROM ... FOR XML PATH('')), and batches without ';'.
        /// </summary>
        private static string ToPostgreSql(string sql)
        {
            const RegexOptions Ci = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            sql = Regex.Replace(sql, @"\bwith\s*\(\s*nolock\s*\)", "", Ci);
            sql = Regex.Replace(sql, @"\[(\w+)\]", "$1");
            sql = Regex.Replace(sql, @"(\w)\.\.(\w)", "$1.$2");
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "COALESCE(", Ci);
            for (Match top; (top = Regex.Match(sql, @"\btop\s*\(\s*(\d+)\s*\)", Ci)).Success;)
            {
                int end = Enclosing(sql, top.Index, 1);
                sql = sql.Substring(0, end) + " LIMIT " + top.Groups[1].Value + sql.Substring(end);
                sql = sql.Remove(top.Index, top.Length);
            }
            for (Match xml; (xml = Regex.Match(sql, @"\bFOR\s+XML\s+PATH\s*\(\s*''\s*\)", Ci)).Success;)
            {
                int open = Enclosing(sql, xml.Index, -1) + 1;
                Match select = Regex.Match(sql.Substring(open, xml.Index - open), @"^\s*SELECT\s+(.*?)\s+FROM\s", Ci);
                sql = sql.Substring(0, open) + "SELECT string_agg(" + select.Groups[1].Value + ", '') FROM "
                    + sql.Substring(open + select.Length, xml.Index - open - select.Length) + sql.Substring(xml.Index + xml.Length);
            }
            // A batch of queries with nothing between them: each SELECT at the top level of a SELECT statement starts the next one.
            string statement = null;
            int depth = 0;
            List<int> splits = new List<int>();
            foreach (Match token in Regex.Matches(sql, @"'(?:[^']|'')*'|[();]|\b(?:SELECT|INSERT|UPDATE|DELETE)\b", Ci))
            {
                string word = token.Value.ToUpperInvariant();
                if (word == "(" || word == ")")
                {
                    depth += word == "(" ? 1 : -1;
                }
                else if (word == ";")
                {
                    statement = null;
                }
                else if (depth == 0 && word[0] != '\'')
                {
                    if (statement == "SELECT" && word == "SELECT")
                    {
                        splits.Add(token.Index);
                    }
                    statement = statement ?? word;
                }
            }
            foreach (int split in Enumerable.Reverse(splits))
            {
                sql = sql.Insert(split, ";");
            }
            return sql;
        }

        /// <summary>
        /// The parenthesis around position i: step -1 finds the opening one, step 1 the closing one (or the end).
        /// </summary>
        private static int Enclosing(string sql, int i, int step)
        {
            for (int depth = 0; i >= 0 && i < sql.Length; i += step)
            {
                if (sql[i] == '(' || sql[i] == ')')
                {
                    depth += (sql[i] == '(') == (step > 0) ? 1 : -1;
                    if (depth < 0)
                    {
                        return i;
                    }
                }
            }
            return step > 0 ? sql.Length : -1;
        }
    }
}
