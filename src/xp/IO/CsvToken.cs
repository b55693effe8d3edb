using System;

namespace landefen.IO.Csv
{
	/// <summary>
	/// The class that express the CSV Token.
	/// </summary>
	internal sealed class CsvToken
	{
		/// <summary>
		/// A token that indecated the delimiter.
		/// </summary>
		internal const int TOKEN_DELIMITER =0;
		/// <summary>
		/// A token that indecated the new line.
		/// </summary>
		internal const int TOKEN_NEW_LINE =1;
		/// <summary>
		/// A token that indecated the quotation.
		/// </summary>
		internal const int TOKEN_QUOTATION = 2;
		/// <summary>
		/// A token that indecated the charactor.
		/// </summary>
		internal const int TOKEN_CHARACTER = 3;

		/// <summary>
		/// The token kind.
		/// </summary>
		internal int Type;
		/// <summary>
		/// The charactors group that constitutes the token.
		/// </summary>
		internal string Value;

		/// <summary>
		/// Initializes a new instance of the CsvToken class.
		/// </summary>
		/// <param name="type">The token kind.</param>
		/// <param name="value">The charactors group that constitutes the token.</param>
		internal CsvToken(int type, string value)
		{
			// Type holds one of the TOKEN_ constants. Value is the matched text, so appending a
			// quotation token's Value adds one quote character.
			this.Type = type;
			// Delimiter, newline and quotation tokens are shared instances reused on every match,
			// so Value must not be changed.
			this.Value = value;
		}
	}
}
