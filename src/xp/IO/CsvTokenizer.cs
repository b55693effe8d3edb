using System;
using System.IO;
using System.Text;

namespace landefen.IO.Csv
{
	/// <summary>
	/// The class that makes a Token from a CSV file.
	/// </summary>
	internal sealed class CsvTokenizer : IDisposable
	{
		/// <summary>
		/// The TextReader for the CSV file.
		/// </summary>
		private TextReader reader;
		/// <summary>
		/// The buffer for the measure.
		/// </summary>
		private StringBuilder buffer = new StringBuilder();
		/// <summary>
		/// The array of the token object.
		/// </summary>
		private CsvToken[] csvTokenArray;
		/// <summary>
		/// The maximum length of the token.
		/// </summary>
		private int tokenMaxLength = 0;

		/// <summary>
		/// Initializes a new instance of the CsvTokenizer class.
		/// </summary>
		/// <param name="reader">The TextReader for the CSV file.</param>
		/// <param name="newLine">The line feed code.</param>
		/// <param name="delimiter">The delimiter.</param>
		internal CsvTokenizer(TextReader reader, string newLine, string delimiter)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			// An empty token text would match at every position without consuming input, so it is
			// rejected.
			if (newLine==null || newLine == string.Empty)
			{
				throw new ArgumentNullException("newLine");
			}
			if (delimiter==null || delimiter == string.Empty)
			{
				throw new ArgumentNullException("delimiter");
			}
			this.reader = reader;
			// Order matters when one token text begins another: the newline is tried first, then
			// the delimiter, then the quote.
			csvTokenArray = new CsvToken[3];
			csvTokenArray[0] = new CsvToken(CsvToken.TOKEN_NEW_LINE, newLine);
			csvTokenArray[1] = new CsvToken(CsvToken.TOKEN_DELIMITER, delimiter);
			csvTokenArray[2] = new CsvToken(CsvToken.TOKEN_QUOTATION, "\"");
			// With newline "\r\n" and delimiter ",", tokenMaxLength is 2, enough lookahead to
			// match any whole token.
			foreach(CsvToken token in csvTokenArray)
			{
				if (tokenMaxLength < token.Value.Length)
				{
					tokenMaxLength = token.Value.Length;
				}
			}
		}

		/// <summary>
		/// Acquires the following CsvToken.
		/// </summary>
		public CsvToken NextToken()
		{
			CsvToken retValue = null;  // return value
			StringBuilder charactorBuffer = new StringBuilder();

			if (reader == null)
			{
				throw new ObjectDisposedException("reader");
			}

			while(true)
			{
				// This tops the lookahead up to tokenMaxLength characters. ReadBlock returns fewer
				// only at the end of the input.
				if (buffer.Length < tokenMaxLength)
				{
					char[] chr = new char[tokenMaxLength-buffer.Length];
					int readSize = reader.ReadBlock(chr,0,chr.Length);
					buffer.Append(chr, 0, readSize);
				}

				if (buffer.Length == 0)
				{
					if(charactorBuffer.Length>0)
					{
						retValue = new CsvToken(CsvToken.TOKEN_CHARACTER, charactorBuffer.ToString());
						break;
					}
					else
					{
						retValue = null;
						break;
					}
				}

				foreach(CsvToken token in csvTokenArray)
				{
					if (buffer.ToString().StartsWith(token.Value))
					{
						// Pending characters are returned first, and the token stays in the buffer
						// for the next call.
						if (charactorBuffer.Length>0)
						{
							retValue = new CsvToken(CsvToken.TOKEN_CHARACTER, charactorBuffer.ToString());
							break;
						}
						else
						{
							retValue = token;
							buffer.Remove(0, token.Value.Length);
							break;
						}
					}
				}
				if (retValue!=null)
				{
					break;
				}

				// No token starts here, so one character moves into the current character run.
				charactorBuffer.Append(buffer[0]);
				buffer.Remove(0, 1);
			}
			return retValue;
		}

		/// <summary>
		/// Releases all resources used by the StreamReader.
		/// </summary>
		public void Dispose()
		{
			if (reader != null)
			{
				reader.Close();
				reader = null;
			}
		}
	}
}
