/*
 * Reads and writes dense2D and dense2D_uint matrices as text: a header line carries the row and
 * column counts, and whitespace-separated values follow. Each reader clears the matrix and gathers
 * parsed values line by line until it has rows times cols of them. It then resizes and fills the
 * matrix, returning 0 on success, -199 when resize fails and -1 when the value count does not
 * match the header. The Transposed and Uint readers swap the header's dimensions and fill
 * column-wise, the same order in which the Formatted writers emit values.
 */
using System;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using devDept.Meshing;

internal static class MatrixFileIO
{
	/// <summary>
	/// Value k of the stream lands at row k / cols, column k % cols; e.g. a 2-by-3 header with
	/// values 1..6 gives rows [1 2 3] and [4 5 6].
	/// </summary>
	public static int ReadDense2D(StreamReader reader, dense2D matrix)
	{
		string line;
		int shape_row = 0;
		int shape_col = 0;
		double vals = 0.0;

		matrix.clear();
		List<double> vals_list = new List<double>();

		if (reader != null)
		{
			while ((line = reader.ReadLine()) != null)
			{
				if (line != string.Empty)
				{
					// Any line containing this marker loses its leading and trailing ']'
					// characters before it is parsed.
					if (line.Contains(ResourceStrings.Lookup(1472306889)))
					{
						line = line.Trim(']');
					}

					// A header line is split by the header pattern, and its first two parts become
					// rows and cols; Convert.ToInt32 throws if either part is not an integer.
					if (line.Contains(ResourceStrings.Lookup(1472306879)))
					{
						string[] num_strings = Regex.Split(line, ResourceStrings.Lookup(1472306871));
						shape_row = Convert.ToInt32(num_strings[0]);
						shape_col = Convert.ToInt32(num_strings[1]);
					}
					else
					{
						Char[] delimiterChars = new Char[] { '\r', ' ' };

						// Here only spaces and '\r' split tokens, while the other two readers also
						// split on tabs.
						string[] tokens = line.Split(delimiterChars).Where(item => !string.IsNullOrEmpty(item)).ToArray();

						foreach (string token in tokens)
						{
							TypeConverter converter = TypeDescriptor.GetConverter(typeof(double));

							// The double converter accepts strings, so every token goes through
							// ConvertFrom, which throws on text it cannot parse.
							if (converter.CanConvertFrom(token.GetType()) == true)
							{
								vals = (double)converter.ConvertFrom(token);
							}

							vals_list.Add(vals);
						}
					}

					// The count is checked only after each whole non-empty line, so a long line
					// can push it past rows times cols; a header with a zero dimension stops
					// reading at once.
					if (vals_list.Count == shape_row * shape_col)
					{
						break;
					}
				}
			}
		}

		// Resizing happens only after reading, so with no header or a null reader the matrix is
		// resized to 0 by 0.
		if (!matrix.resize(Convert.ToUInt32(shape_row), Convert.ToUInt32(shape_col)))
		{
			return -199;
		}

		if (vals_list.Count < shape_row * shape_col)
		{
			return -1;
		}

		// Filling runs before the final count check, so when an overlong input returns -1 the
		// matrix still holds the first rows times cols values.
		for (uint cnt_cl = 0; cnt_cl < shape_row; ++cnt_cl)
		{
			for (uint cnt_cols = 0; cnt_cols < shape_col; ++cnt_cols)
			{
				matrix.insertAt(cnt_cl, cnt_cols, vals_list[Convert.ToInt32(cnt_cl * shape_col + cnt_cols)]);
			}
		}

		if (vals_list.Count != shape_row * shape_col)
		{
			return -1;
		}

		return 0;
	}
	/// <summary>
	/// The matrix is sized cols by rows from the header, and value k goes to row k % cols, column k
	/// / cols; e.g. a 2-by-3 header with values 1..6 yields columns [1 2 3] and [4 5 6].
	/// </summary>
	public static int ReadDense2DTransposed(StreamReader reader, dense2D matrix)
	{
		string line;
		int shape_row = 0;
		int shape_col = 0;
		List<double> vals_list;
		char[] delimiterChars;
		uint cnt_cl, cnt_row;
		int item_indx = 0;
		double item_val = 0;

		matrix.clear();
		vals_list = new List<double>();

		if (reader != null)
		{
			while ((line = reader.ReadLine()) != null)
			{
				// Empty lines and lines matching the skip pattern are ignored; the test is
				// repeated after the ']' trimming, since trimming can leave such a line behind.
				if (line != string.Empty && !Regex.IsMatch(line, ResourceStrings.Lookup(1472304249)))
				{
					if (line.Contains(ResourceStrings.Lookup(1472306889)))
					{
						line = line.Trim(']');
						if (line == string.Empty || Regex.IsMatch(line, ResourceStrings.Lookup(1472304249)))
						{
							continue;
						}
					}

					if (line.Contains(ResourceStrings.Lookup(1472306879)))
					{
						string[] num_strings = Regex.Split(line, ResourceStrings.Lookup(1472306871));
						shape_row = Convert.ToInt32(num_strings[0]);
						shape_col = Convert.ToInt32(num_strings[1]);
					}
					else
					{
						delimiterChars = new Char[] { '\r', ' ', '\t' };

						string[] tokens = line.Split(delimiterChars).Where(item => !string.IsNullOrEmpty(item)).ToArray();

						foreach (string token in tokens)
						{
							TypeConverter converter = TypeDescriptor.GetConverter(typeof(double));

							if (converter.CanConvertFrom(token.GetType()) == true)
							{
								item_val = (double)converter.ConvertFrom(token);
							}

							vals_list.Add(item_val);
						}
					}

					if (vals_list.Count == shape_row * shape_col)
					{
						break;
					}
				}
			}
		}

		if (!matrix.resize(Convert.ToUInt32(shape_col), Convert.ToUInt32(shape_row)))
		{
			return -199;
		}

		if (vals_list.Count < shape_row * shape_col)
		{
			return -1;
		}

		for (cnt_cl = 0; cnt_cl < shape_row; ++cnt_cl)
		{
			for (cnt_row = 0; cnt_row < shape_col; ++cnt_row)
			{
				matrix.insertAt(cnt_row, cnt_cl, vals_list[item_indx]);
				++item_indx;
			}
		}

		if (vals_list.Count != shape_row * shape_col)
		{
			return -1;
		}

		return 0;
	}
	/// <summary>
	/// Uses the same layout and return codes as ReadDense2DTransposed, but tokens parse as uint, so
	/// a negative or fractional token makes ConvertFrom throw.
	/// </summary>
	public static int ReadDense2DUint(StreamReader reader, dense2D_uint matrix)
	{
		string line;
		int shape_row = 0;
		int shape_col = 0;
		List<uint> vals_list;
		char[] delimiterChars;
		uint cnt_cl, cnt_row;
		int item_indx = 0;
		uint item_uint = 0;

		matrix.clear();
		vals_list = new List<uint>();

		if (reader != null)
		{
			while ((line = reader.ReadLine()) != null)
			{
				if (line != string.Empty && !Regex.IsMatch(line, ResourceStrings.Lookup(1472304249)))
				{
					if (line.Contains(ResourceStrings.Lookup(1472306889)))
					{
						line = line.Trim(']');
						if (line == string.Empty || Regex.IsMatch(line, ResourceStrings.Lookup(1472304249)))
						{
							continue;
						}
					}

					if (line.Contains(ResourceStrings.Lookup(1472306879)))
					{
						string[] num_strings = Regex.Split(line, ResourceStrings.Lookup(1472306871));
						shape_row = Convert.ToInt32(num_strings[0]);
						shape_col = Convert.ToInt32(num_strings[1]);
					}
					else
					{
						delimiterChars = new Char[] { '\r', ' ', '\t' };

						string[] tokens = line.Split(delimiterChars).Where(item => !string.IsNullOrEmpty(item)).ToArray();

						foreach (string token in tokens)
						{
							TypeConverter converter = TypeDescriptor.GetConverter(typeof(uint));

							if (converter.CanConvertFrom(token.GetType()) == true)
							{
								item_uint = (uint)converter.ConvertFrom(token);
							}

							vals_list.Add(item_uint);
						}
					}

					if (vals_list.Count == shape_row * shape_col)
					{
						break;
					}
				}
			}
		}

		if (!matrix.resize(Convert.ToUInt32(shape_col), Convert.ToUInt32(shape_row)))
		{
			return -199;
		}

		if (vals_list.Count < shape_row * shape_col)
		{
			return -1;
		}

		for (cnt_cl = 0; cnt_cl < shape_row; ++cnt_cl)
		{
			for (cnt_row = 0; cnt_row < shape_col; ++cnt_row)
			{
				matrix.insertAt(cnt_row, cnt_cl, vals_list[item_indx]);
				++item_indx;
			}
		}

		if (vals_list.Count != shape_row * shape_col)
		{
			return -1;
		}

		return 0;
	}
	/// <summary>
	/// The header gives rows then cols, and values follow row by row, each row opened by a prefix
	/// string and each value followed by a separator, in the row-major order that ReadDense2D
	/// fills.
	/// </summary>
	public static void WriteDense2D(StreamWriter writer, dense2D matrix)
	{
		uint nrows, ncols;

		nrows = matrix.rows();
		ncols = matrix.cols();

		writer.Write(nrows.ToString() + ResourceStrings.Lookup(1472304242) + ncols.ToString() + ResourceStrings.Lookup(1472306879));

		for (uint cnt_cl = 0; cnt_cl < nrows; ++cnt_cl)
		{
			writer.Write(ResourceStrings.Lookup(1472300953));

			for (uint cnt_cols = 0; cnt_cols < ncols; ++cnt_cols)
			{
				writer.Write(matrix.functorMethod(cnt_cl, cnt_cols).ToString() + ResourceStrings.Lookup(1472301108));
			}
		}
		writer.Write(ResourceStrings.Lookup(1472304266));
	}
	/// <summary>
	/// The header gives cols then rows, and values go out column by column, which is the order in
	/// which ReadDense2DTransposed fills a matrix sized from such a header.
	/// </summary>
	public static void WriteDense2DFormatted(StreamWriter writer, dense2D matrix, String format)
	{
		uint nrows, ncols;
		uint cnt_cl;
		uint cnt_row;

		nrows = matrix.rows();
		ncols = matrix.cols();
		double value;

		writer.Write(ncols.ToString() + ResourceStrings.Lookup(1472304285) + nrows.ToString() + ResourceStrings.Lookup(1472306879));

		// Only when format equals this lookup string is each value formatted through a format
		// string and a template; any other format falls back to plain ToString.
		if (format == ResourceStrings.Lookup(1472306557))
		{
			for (cnt_cl = 0; cnt_cl < ncols; ++cnt_cl)
			{
				writer.Write(ResourceStrings.Lookup(1472304279));

				for (cnt_row = 0; cnt_row < nrows; ++cnt_row)
				{
					value = matrix.functorMethod(cnt_row, cnt_cl);
					writer.Write(String.Format(ResourceStrings.Lookup(1472306881), value.ToString(ResourceStrings.Lookup(1472306907)) + ResourceStrings.Lookup(1472301108)));
				}
			}
		}
		else
		{
			for (cnt_cl = 0; cnt_cl < ncols; ++cnt_cl)
			{
				writer.Write(ResourceStrings.Lookup(1472304279));

				for (cnt_row = 0; cnt_row < nrows; ++cnt_row)
				{
					writer.Write(matrix.functorMethod(cnt_row, cnt_cl).ToString() + ResourceStrings.Lookup(1472301108));
				}
			}
		}
		writer.Write(ResourceStrings.Lookup(1472304266));
	}
	/// <summary>
	/// Uses the same layout and format switch as WriteDense2DFormatted but for uint entries,
	/// pairing with ReadDense2DUint.
	/// </summary>
	public static void WriteDense2DUintFormatted(StreamWriter writer, dense2D_uint matrix, String format)
	{
		uint nrows, ncols;
		uint cnt_cl;
		uint cnt_row;

		nrows = matrix.rows();
		ncols = matrix.cols();
		uint value;

		writer.Write(ncols.ToString() + ResourceStrings.Lookup(1472304285) + nrows.ToString() + ResourceStrings.Lookup(1472306879));

		if (format == ResourceStrings.Lookup(1472306557))
		{
			for (cnt_cl = 0; cnt_cl < ncols; ++cnt_cl)
			{
				writer.Write(ResourceStrings.Lookup(1472304279));

				for (cnt_row = 0; cnt_row < nrows; ++cnt_row)
				{
					value = matrix.functorMethod(cnt_row, cnt_cl);
					writer.Write(String.Format(ResourceStrings.Lookup(1472306881), value.ToString(ResourceStrings.Lookup(1472306907)) + ResourceStrings.Lookup(1472301108)));
				}
			}
		}
		else
		{
			for (cnt_cl = 0; cnt_cl < ncols; ++cnt_cl)
			{
				writer.Write(ResourceStrings.Lookup(1472304279));

				for (cnt_row = 0; cnt_row < nrows; ++cnt_row)
				{
					writer.Write(matrix.functorMethod(cnt_row, cnt_cl).ToString() + ResourceStrings.Lookup(1472301108));
				}
			}
		}
		writer.Write(ResourceStrings.Lookup(1472304266));
	}
}
