using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace landefen.IO.Csv.Tests
{
	/// <summary>
	/// Tests of the CsvReader, through its public members only.
	/// </summary>
	public class CsvReaderTests
	{
		/// <summary>
		/// Reads every row that is left and returns the fields of each.
		/// </summary>
		/// <param name="reader">The CsvReader to read.</param>
		private static string[][] ReadAll(CsvReader reader)
		{
			List<string[]> rows = new List<string[]>();
			while (reader.Read())
			{
				// Fields are copied out before the next Read, since the indexer reaches only the
				// current row.
				string[] row = new string[reader.FieldCount];
				for (int i = 0; i < row.Length; i++)
				{
					row[i] = reader[i];
				}
				rows.Add(row);
			}
			return rows.ToArray();
		}

		/// <summary>
		/// Job 1: the default settings read plain, quoted and empty fields.
		/// </summary>
		[Fact]
		public void DefaultSettingsReadPlainQuotedAndEmptyFields()
		{
			string nl = Environment.NewLine;
			// The quoted "d" + nl + "e" spans a newline, "f""g" gives f"g, the trailing comma adds
			// an empty fifth field, and the final newline adds no row.
			string csv = "a,\"b,c\",\"d" + nl + "e\",\"f\"\"g\"," + nl + "h" + nl;
			CsvReader reader = new CsvReader(new StringReader(csv));
			Assert.Equal(new string[][] { new string[] { "a", "b,c", "d" + nl + "e", "f\"g", "" }, new string[] { "h" } }, ReadAll(reader));
		}

		/// <summary>
		/// Job 2: another newline and a delimiter of several characters.
		/// </summary>
		[Fact]
		public void OtherNewLineAndLongDelimiter()
		{
			// "d::" ends on the delimiter, so its row has a second, empty field.
			CsvReader reader = new CsvReader(new StringReader("a::\"b::c\"\r\nd::\r\n"), "\r\n", "::", true);
			Assert.Equal(new string[][] { new string[] { "a", "b::c" }, new string[] { "d", "" } }, ReadAll(reader));
		}

		/// <summary>
		/// Job 3: the current row is there only between the first and the last Read.
		/// </summary>
		[Fact]
		public void CurrentRowOnlyBetweenFirstAndLastRead()
		{
			CsvReader reader = new CsvReader(new StringReader("a,b\nc\n"), "\n", ",", true);
			// Before the first Read, RowIndex gives -1 while FieldCount and the indexer throw.
			Assert.Equal(-1, reader.RowIndex);
			Assert.Throws<InvalidOperationException>(() => reader.FieldCount);
			Assert.Throws<InvalidOperationException>(() => reader[0]);
			Assert.True(reader.Read());
			Assert.Equal(0, reader.RowIndex);
			Assert.Equal(2, reader.FieldCount);
			Assert.Equal("b", reader[1]);
			Assert.True(reader.Read());
			Assert.Equal(1, reader.RowIndex);
			Assert.Equal("c", reader[0]);
			Assert.False(reader.Read());
			Assert.Throws<InvalidOperationException>(() => reader.FieldCount);
			Assert.Throws<InvalidOperationException>(() => reader[0]);
		}

		/// <summary>
		/// Job 4: leaving a using block closes the reader and the TextReader under it.
		/// </summary>
		[Fact]
		public void DisposeClosesReaderAndTextReader()
		{
			StringReader text = new StringReader("a\n");
			CsvReader reader;
			using (reader = new CsvReader(text))
			{
				Assert.False(reader.IsClosed);
			}
			Assert.True(reader.IsClosed);
			// Peek throwing shows the StringReader itself was closed.
			Assert.Throws<ObjectDisposedException>(() => text.Peek());
			Assert.Throws<ObjectDisposedException>(() => reader.Read());
			Assert.Throws<ObjectDisposedException>(() => reader.FieldCount);
			Assert.Throws<ObjectDisposedException>(() => reader[0]);
		}

		/// <summary>
		/// A quote inside an unquoted value stays a character, a quoted value left open is still returned,
		/// a blank line is a row with no fields, and the last row needs no newline.
		/// </summary>
		[Fact]
		public void RowAndFieldRules()
		{
			CsvReader reader = new CsvReader(new StringReader("a\"b,c\n\nd,\"e\nf"), "\n", ",", true);
			// The blank line is a row of zero fields, not one empty field.
			Assert.Equal(new string[][] { new string[] { "a\"b", "c" }, new string[0], new string[] { "d", "e\nf" } }, ReadAll(reader));
		}

		/// <summary>
		/// With ignoreEofLine false, a final newline gives one empty row.
		/// </summary>
		[Fact]
		public void FinalNewLineKeptAsEmptyRow()
		{
			// Here the newline is "\r" and ignoreEofLine is false.
			CsvReader reader = new CsvReader(new StringReader("a\r"), "\r", ",", false);
			Assert.Equal(new string[][] { new string[] { "a" }, new string[0] }, ReadAll(reader));
		}

		/// <summary>
		/// A null reader, and a null or empty newline or delimiter, throw naming the argument.
		/// </summary>
		[Theory]
		[InlineData(false, "\n", ",", "reader")]
		[InlineData(true, null, ",", "newLine")]
		[InlineData(true, "", ",", "newLine")]
		[InlineData(true, "\n", null, "delimiter")]
		[InlineData(true, "\n", "", "delimiter")]
		public void ConstructorChecksArguments(bool hasReader, string newLine, string delimiter, string name)
		{
			// With hasReader false a null TextReader is passed, so that check must come first.
			TextReader text = hasReader ? new StringReader("a") : null;
			ArgumentNullException e = Assert.Throws<ArgumentNullException>(() => new CsvReader(text, newLine, delimiter, true));
			Assert.Equal(name, e.ParamName);
		}
	}
}
