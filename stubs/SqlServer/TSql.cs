// SQL Server's stand-in: turns the T-SQL that the site sends into the SQL of SQLite.
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer
{
	/// <summary>
	/// Splits a T-SQL batch into its statements and turns the T-SQL forms of each into SQLite's.
	/// </summary>
	public static class TSql
	{
		public static IEnumerable<string> Statements(string batch)
		{
			StringBuilder statement = new StringBuilder();
			bool quoted = false;
			foreach (char c in batch + ";")
			{
				if (c == '\'')
					quoted = !quoted;
				if (c == ';' && !quoted)
				{
					if (statement.ToString().Trim().Length > 0)
						yield return Translate(statement.ToString().Trim());
					statement.Clear();
				}
				else
					statement.Append(c);
			}
		}

		static string Translate(string statement)
		{
			RegexOptions options = RegexOptions.IgnoreCase;
			statement = Regex.Replace(statement, @"^INSERT\s+(?!INTO\b)", "INSERT INTO ", options);
			statement = Regex.Replace(statement, @"@@IDENTITY|SCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", options);
			return Regex.Replace(statement, @"\bint\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", options);
		}
	}
}
