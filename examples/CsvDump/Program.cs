using System;
using System.IO;
using landefen.IO.Csv;

namespace CsvDump
{
	/// <summary>
	/// Prints every row of a CSV file with its index, its field count and its fields in brackets.
	/// </summary>
	internal static class Program
	{
		/// <summary>
		/// Reads the CSV file named by the first argument, split by the delimiter given as the second.
		/// </summary>
		/// <param name="args">FILE, and an optional DELIMITER.</param>
		/// <returns>0 when the file was read, 1 when no file was named.</returns>
		private static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: CsvDump FILE [DELIMITER]");
				return 1;
			}
			// Not in its own using block; leaving the CsvReader's using block closes this reader
			// too.
			StreamReader streamReader = new StreamReader(args[0]);
			// The final true drops the empty row a closing newline would give, as the one-argument
			// constructor does.
			using (CsvReader reader = args.Length > 1
				? new CsvReader(streamReader, Environment.NewLine, args[1], true)
				: new CsvReader(streamReader))
			{
				while (reader.Read())
				{
					// RowIndex counts from 0 at the first row read.
					Console.Write("row " + reader.RowIndex + ", " + reader.FieldCount + " fields:");
					for (int i = 0; i < reader.FieldCount; i++)
					{
						Console.Write(" [" + reader[i] + "]");
					}
					Console.WriteLine();
				}
			}
			return 0;
		}
	}
}
