using System;
using System.IO;
using System.Text;
using System.Collections;

namespace landefen.IO.Csv
{
	/// <summary>
	/// The class to read CSV data.
	/// </summary>
	public sealed class CsvReader : IDisposable
	{
		/// <summary>
		/// The state of the new record.
		/// </summary>
		private const int READ_STATE_NEW_RECORD = 0;
		/// <summary>
		/// The state of the delimiter.
		/// </summary>
		private const int READ_STATE_DELIMITER = 1;
		/// <summary>
		/// The state of the non-quotation value.
		/// </summary>
		private const int READ_STATE_VALUE = 2;
		/// <summary>
		/// The state of the value in quotation. This substatus belongs to READ_STATE_VALUE.
		/// </summary>
		private const int READ_STATE_ENQUOTE_VALUE = 3;
		/// <summary>
		/// The state of the value end in quotation.
		/// </summary>
		private const int READ_STATE_ENQUOTE_VALUE_END = 4;
		/// <summary>
		/// The state of the end of the data.
		/// </summary>
		private const int READ_STATE_END_OF_DATA = 5;

		/// <summary>
		/// CsvTokenizer object.
		/// </summary>
		private CsvTokenizer tokenizer = null;
		/// <summary>
		/// The value of the row.
		/// </summary>
		private string[] values = null;
		/// <summary>
		/// The value of the state.
		/// </summary>
		private int state = READ_STATE_NEW_RECORD;



		/// <summary>
		/// Initializes a new instance of the CsvReader class.
		/// </summary>
		/// <param name="reader">A TextReader for CSV reading.</param>
		public CsvReader(TextReader reader)
			: this(reader, Environment.NewLine, ",", true)
		{
		}


		/// <summary>
		/// The number of the row currently read. An initial value becomes -1.
		/// </summary>
		private int rowIndex = -1;

		/// <summary>
		/// Determines whether to ignore the last empty line.
		/// </summary>
		private bool ignoreEofLine = true;

		/// <summary>
		/// Initializes a new instance of the CsvReader class.
		/// </summary>
		/// <param name="reader">A TextReader for CSV reading.</param>
		/// <param name="newLine">A newline code.</param>
		/// <param name="delimiter">The delimiter.</param>
		public CsvReader(TextReader reader, string newLine, string delimiter, bool ignoreEofLine)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			// Empty strings are rejected as well, and these also throw ArgumentNullException.
			if (newLine==null || newLine == string.Empty)
			{
				throw new ArgumentNullException("newLine");
			}
			if (delimiter==null || delimiter == string.Empty)
			{
				throw new ArgumentNullException("delimiter");
			}
			this.tokenizer = new CsvTokenizer(reader, newLine, delimiter);
			this.ignoreEofLine = ignoreEofLine;
		}


		/// <summary>
		/// Advances to the next row.
		/// </summary>
		/// <returns>true if there are rows yet, false if the last row this.</returns>
		public bool Read()
		{
			if (tokenizer == null)
			{
				throw new ObjectDisposedException("tokenizer");
			}

			// Once the end of the data has been seen, every later call returns false and leaves no
			// current row, so FieldCount and the indexer throw.
			if (state==READ_STATE_END_OF_DATA)
			{
				values = null;
				return false;
			}

			ArrayList valueList = new ArrayList();
			StringBuilder valueBuffer = new StringBuilder();
			
			// state is kept across calls. Breaking on a newline leaves it at
			// READ_STATE_NEW_RECORD, so the next call starts a fresh row.
			while(true)
			{
				CsvToken token = tokenizer.NextToken();
				if (state==READ_STATE_NEW_RECORD)
				{
					// Input that ends at the start of a record yields a row with no fields, which
					// the check after the loop may drop.
					if (token == null)
					{
						state = READ_STATE_END_OF_DATA;
						break;
					}
					// A leading delimiter means the first field is empty: ",a" gives ["", "a"].
					if (token.Type == CsvToken.TOKEN_DELIMITER)
					{
						valueList.Add(valueBuffer.ToString());
						valueBuffer = new StringBuilder();
						state = READ_STATE_DELIMITER;
					}
					else if (token.Type == CsvToken.TOKEN_NEW_LINE)
					{
						// An empty line gives a row with zero fields, not one empty field.
						state = READ_STATE_NEW_RECORD;
						break;
					}
					else if (token.Type == CsvToken.TOKEN_QUOTATION)
					{
						state = READ_STATE_ENQUOTE_VALUE;
					}
					else if (token.Type == CsvToken.TOKEN_CHARACTER)
					{
						valueBuffer.Append(token.Value);
						state = READ_STATE_VALUE;
					}
				}
				else if (state==READ_STATE_DELIMITER)
				{
					// Input that ends right after a delimiter keeps a trailing empty field: "a,"
					// gives ["a", ""].
					if (token==null)
					{
						valueList.Add(valueBuffer.ToString());
						state = READ_STATE_END_OF_DATA;
						break;
					}
					if (token.Type == CsvToken.TOKEN_DELIMITER)
					{
						valueList.Add(valueBuffer.ToString());
						valueBuffer = new StringBuilder();
					}
					else if (token.Type == CsvToken.TOKEN_NEW_LINE)
					{
						valueList.Add(valueBuffer.ToString());
						state = READ_STATE_NEW_RECORD;
						break;
					}
					else if (token.Type == CsvToken.TOKEN_QUOTATION)
					{
						state = READ_STATE_ENQUOTE_VALUE;
					}
					else if (token.Type == CsvToken.TOKEN_CHARACTER)
					{
						valueBuffer.Append(token.Value);
						state = READ_STATE_VALUE;
					}
				}
				else if (state==READ_STATE_VALUE)
				{
					if (token == null)
					{
						valueList.Add(valueBuffer.ToString());
						state = READ_STATE_END_OF_DATA;
						break;
					}
					if (token.Type == CsvToken.TOKEN_DELIMITER)
					{
						valueList.Add(valueBuffer.ToString());
						valueBuffer = new StringBuilder();
						state = READ_STATE_DELIMITER;
					}
					else if (token.Type == CsvToken.TOKEN_NEW_LINE)
					{
						valueList.Add(valueBuffer.ToString());
						state = READ_STATE_NEW_RECORD;
						break;
					}
					else if (token.Type == CsvToken.TOKEN_QUOTATION)
					{
						// A quote inside an unquoted value is kept as a literal character, so a"b
						// stays a"b.
						valueBuffer.Append(token.Value);
						state = READ_STATE_VALUE;
					}
					else if (token.Type == CsvToken.TOKEN_CHARACTER)
					{
						valueBuffer.Append(token.Value);
						state = READ_STATE_VALUE;
					}
				}
				else if (state==READ_STATE_ENQUOTE_VALUE)
				{
					// An unclosed quote at the end of the input still yields the text read so far.
					if (token == null)
					{
						valueList.Add(valueBuffer.ToString());
						state = READ_STATE_END_OF_DATA;
						break;
					}
					// Inside quotes, delimiters and newlines are field text, so one field can span
					// several lines.
					if (token.Type == CsvToken.TOKEN_DELIMITER)
					{
						valueBuffer.Append(token.Value);
						state = READ_STATE_ENQUOTE_VALUE;
					}
					else if (token.Type == CsvToken.TOKEN_NEW_LINE)
					{
						valueBuffer.Append(token.Value);
						state = READ_STATE_ENQUOTE_VALUE;
					}
					else if (token.Type == CsvToken.TOKEN_QUOTATION)
					{
						state = READ_STATE_ENQUOTE_VALUE_END;
					}
					else if (token.Type == CsvToken.TOKEN_CHARACTER)
					{
						valueBuffer.Append(token.Value);
						state = READ_STATE_ENQUOTE_VALUE;
					}
				}
				else if (state==READ_STATE_ENQUOTE_VALUE_END)
				{
					if (token == null)
					{
						valueList.Add(valueBuffer.ToString());
						state = READ_STATE_END_OF_DATA;
						break;
					}
					if (token.Type == CsvToken.TOKEN_DELIMITER)
					{
						valueList.Add(valueBuffer.ToString());
						valueBuffer = new StringBuilder();
						state = READ_STATE_DELIMITER;
					}
					else if (token.Type == CsvToken.TOKEN_NEW_LINE)
					{
						valueList.Add(valueBuffer.ToString());
						state = READ_STATE_NEW_RECORD;
						break;
					}
					else if (token.Type == CsvToken.TOKEN_QUOTATION)
					{
						// A doubled quote inside quotes gives one literal quote: "a""b" gives a"b.
						valueBuffer.Append(token.Value);
						state = READ_STATE_ENQUOTE_VALUE;
					}
					else if (token.Type == CsvToken.TOKEN_CHARACTER)
					{
						// Text after a closing quote is appended and the field goes back to quoted
						// mode: "ab"c gives abc.
						valueBuffer.Append(token.Value);
						state = READ_STATE_ENQUOTE_VALUE;
					}
				}
			}

			values = (string[])valueList.ToArray(typeof(string));
			// rowIndex advances even when the row is then dropped. For "a" plus a newline, the
			// first call returns row 0, and the second returns false with RowIndex 1.
			rowIndex ++;

			// Only the empty row made by input ending at a record start is dropped. Empty lines
			// before the end still come back as zero-field rows. With ignoreEofLine false, empty
			// input returns one zero-field row.
			if (ignoreEofLine && values.Length==0 && state==READ_STATE_END_OF_DATA)
			{
				values = null;
				return false;
			}

			return true;
		}



		/// <summary>
		/// In CSV, the number of the field in the row.
		/// </summary>
		public int FieldCount
		{
			get
			{
				if (tokenizer == null)
				{
					throw new ObjectDisposedException("tokenizer");
				}
				// values is null before the first Read and after Read has returned false.
				if (values==null)
				{
					throw new InvalidOperationException();
				}
				return values.Length;
			}
		}

		/// <summary>
		/// The number of the row currently read. The initial value is -1.
		/// </summary>
		/// <value>The number of the row currently read.</value>
		public int RowIndex
		{
			get {return rowIndex;}
		}

		/// <summary>
		/// Gets a field value by the field number.
		/// </summary>
		public string this[int index]
		{
			get
			{
				if (tokenizer == null)
				{
					throw new ObjectDisposedException("tokenizer");
				}
				if (values==null)
				{
					throw new InvalidOperationException();
				}
				// index is not range-checked here, so a value outside 0..FieldCount-1 makes the
				// array throw IndexOutOfRangeException.
				return values[index];
			}
		}

		
		/// <summary>
		/// Closes a CsvReader.
		/// </summary>
		public void Close()
		{
			// Disposing the tokenizer closes the TextReader given to the constructor. A second
			// call does nothing.
			if (tokenizer != null)
			{
				tokenizer.Dispose();
				tokenizer = null;
			}
		}

		/// <summary>
		/// Closes a CsvReader. Then call the Close method when calling it in the using sentence.
		/// </summary>
		public void Dispose()
		{
			this.Close();
		}


		/// <summary>
		/// Whether CsvReader has been opened.
		/// </summary>
		/// <value>true = have closed the Csv file, false = not having closed the Csv file.</value>
		public bool IsClosed
		{
			get
			{
				return tokenizer == null;
			}
		}
	}
}
