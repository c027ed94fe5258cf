/*
 * Static helpers for string handling in which positions are 1-based, ranges include both ends, and
 * searches return 0 for "not found". The CharBuffer overloads convert with ToString or GetChars
 * and call the string or char-array versions. Searches reduce to IndexOfAnyChar and
 * IndexOfSubstring, and in-place replacements reduce to OverwriteChars.
 */
using devDept.Meshing;
using System;
using System.Linq;
using System.Text;

/// <summary>
/// classe di utilità per le stringhe
/// </summary>
internal sealed class StringHelpers
        {

            //costruttori

            public StringHelpers()
            {
            }

            //metodi




            #region "ACTUAL LENGTH OF STRING BUFFER FUNCTIONS"

            public static int TrimmedLength(string text)
            {
                // Counts only trailing ' ' characters, so a trailing tab is kept. Null, empty and
                // all-blank input give 0, and "ab  " gives 2.
                if (text == null)
                    return 0;
                int length = text.Length;
                char blank = ' ';
                for (int index = text.Length - 1; index > -1; index--)
                {
                    if (text[index] != blank)
                        break;
                    length--;
                }
                return length;
            }

            public static int CharBufferLength(CharBuffer buffer)
            {
                return buffer.GetLength();
            }

            #endregion

            #region "STRING COPY FUNCTIONS"

            #region REPEAT STRING FUNCTIONS

            public static string RepeatString(string text, int count)
            {
                string result = string.Empty;
                // Null or empty text, or a count below 1, gives an empty string. Otherwise the
                // builder is presized to text.Length * count.
                if (string.IsNullOrEmpty(text) || count < 1)
                    return result;
                System.Text.StringBuilder builder = new System.Text.StringBuilder((text.Length) * (count));
                for (int k = 0; k < count; k++)
                    builder.Append(text);
                result = builder.ToString();
                return result;
            }

            #endregion


            #region FINDING THE SIGN OF A NUMBER'S VALUE


            /// <summary>
            /// Returns |value| with the sign of sign, where a zero sign counts as positive.
            /// Math.Abs throws OverflowException for int.MinValue.
            /// </summary>
            public static int CopySignInt(int value, int sign)
            {
                if (sign >= 0)
                    return Math.Abs(value);
                else
                    return -Math.Abs(value);
            }

            public static float CopySignFloat(float value, float sign)
            {
                // A sign of -0.0 also passes >= 0 and gives a positive result, while a NaN sign
                // fails the test and gives a negative one.
                if (sign >= 0.0)
                    return Math.Abs(value);
                else
                    return -Math.Abs(value);
            }

            public static double CopySignDouble(double value, double sign)
            {
                if (sign >= 0.0)
                    return Math.Abs(value);
                else
                    return -Math.Abs(value);
            }

            #endregion

            #region RETURNING THE REMAINDER OF X DIVIDED BY Y

            public static int RemainderInt(int x, int y)
            {
                // Truncating remainder, whose result has the sign of x. For example,
                // RemainderInt(-7, 3) = -7 - 3 * (-2) = -1. A y of 0 throws DivideByZeroException.
                return (x - y * (x / y));
            }

            public static float RemainderFloat(float x, float y)
            {
                return (x - y * Convert.ToSingle(Math.Truncate(x / y)));
            }

            public static double RemainderDouble(double x, double y)
            {
                // A y of 0 gives NaN, because x / 0 is infinite or NaN and the product and
                // difference then become NaN.
                return (x - y * Math.Truncate(x / y));
            }

            #endregion

            #region FINDING SMALLEST AND LARGEST OF ONE OR MORE CHARACTERS CONTAINED IN A STRING


            public static int IndexOfAnyChar(string text, string chars, bool fromEnd)
            {
                int position = -1;
                if (!fromEnd)
                {
                    position = text.IndexOfAny(chars.ToCharArray());
                }
                else
                {
                    // For the last match, the text is reversed and the first hit r is mapped back
                    // to index Length - r - 1. For example, "abca" with "a" gives r 0, index 3,
                    // returned as 4.
                    char[] reversed = text.ToCharArray();
                    Array.Reverse(reversed);
                    string reversedText = new string(reversed);
                    int reversedIndex = reversedText.IndexOfAny(chars.ToCharArray());
                    if (reversedIndex != -1)
                        position = text.Length - reversedIndex - 1;
                }
                // Adding one turns the 0-based index into a 1-based position and maps -1 (not
                // found) to 0.
                position++;
                return position;
            }
            public static int IndexOfAnyCharFirst(string text, string chars)
            {
                return IndexOfAnyChar(text, chars, false);
            }

            public static int IndexOfAnyCharBuffer(CharBuffer buffer, string chars, bool fromEnd)
            {
                return IndexOfAnyChar(buffer.ToString(), chars, fromEnd);
            }

            public static int IndexOfAnyCharBufferFirst(CharBuffer buffer, string chars)
            {
                return IndexOfAnyCharFirst(buffer.ToString(), chars);
            }


            #endregion

            #region FINDING SMALLEST AND LARGEST STRINGS CONTAINED IN A STRING


            public static int IndexOfSubstring(string text, string pattern, bool fromEnd)
            {
                int position = -1;
                if (!fromEnd)
                {
                    // string.IndexOf(string) and LastIndexOf(string) compare with the current
                    // culture, not ordinally. The result is again shifted to 1-based, with 0
                    // meaning not found.
                    position = text.IndexOf(pattern);
                }
                else
                {
                    position = text.LastIndexOf(pattern);
                }
                position++;
                return position;
            }
            public static int IndexOfSubstringFirst(string text, string pattern)
            {
                return IndexOfSubstring(text, pattern, false);
            }

            public static int IndexOfSubstringBuffer(CharBuffer buffer, string pattern, bool fromEnd)
            {
                return IndexOfSubstring(buffer.ToString(), pattern, fromEnd);
            }

            public static int IndexOfSubstringBufferFirst(CharBuffer buffer, string pattern)
            {
                return IndexOfSubstring(buffer.ToString(), pattern, false);
            }


            #endregion

            #region FINDING SMALLEST AND LARGEST STRINGS CONTAINED IN A STRING OF FORTRAN FILE TYPE FORMAT


            public static int IndexOfBufferInBuffer(CharBuffer buffer, CharBuffer pattern, bool fromEnd)
            {
                return IndexOfSubstring(buffer.ToString(), pattern.ToString(), fromEnd);
            }
            public static int IndexOfBufferInBufferFirst(CharBuffer buffer, CharBuffer pattern)
            {
                return IndexOfSubstringFirst(buffer.ToString(), pattern.ToString());
            }


            #endregion

            #region LEFT_RIGHT JUSTIFY FUNCTIONS

            public static string TrimStartPadEnd(string text)
            {
                // Left-justifies: leading whitespace is removed and the same number of spaces
                // appended, so the length is kept. "  ab" becomes "ab  ".
                System.Text.StringBuilder builder = new System.Text.StringBuilder(text.Length);
                builder.Append(text.TrimStart());
                string padding = new string(' ', text.Length - builder.Length);
                builder.Append(padding);
                return builder.ToString();
            }

            /// <summary>
            /// Right-justifies by moving trailing whitespace to the front as spaces. Unlike its
            /// sibling, this is an instance method.
            /// </summary>
            public string TrimEndPadStart(string text)
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder(text.Length);
                builder.Append(text.TrimEnd());
                string padding = new string(' ', text.Length - builder.Length);
                builder.Insert(0, padding);
                return builder.ToString();
            }

            #endregion


            #region CHARACTER-STRING SUBSTRING AND REPLACE FUNCTIONS


            /// <summary>
            /// Inclusive 1-based range. For example, ("hello", 2, 4) becomes Substring(1, 3) =
            /// "ell". Out-of-range positions throw from Substring.
            /// </summary>
            public static string Substring1Based(string text, int start, int end)
            {
                start--;
                end--;
                int length = (end - start + 1);
                return text.Substring(start, length);
            }

            public static string SubstringFrom1Based(string text, int start)
            {
                return Substring1Based(text, start, text.Length);
            }

            /// <summary>
            /// The text length never changes: the replacement is copied over positions start to
            /// end, cut to the shortest of the range, the replacement and the rest of the text.
            /// "abcdef", 2, 3, "XYZ" gives "aXYdef".
            /// </summary>
            public static void ReplaceChars(ref string text, int start, int end, string replacement)
            {
                char[] chars = text.ToCharArray();
                OverwriteChars(chars, start, end, replacement.ToCharArray());
                text = new string(chars);
            }

            public static void ReplaceCharRange(ref string text, int start, int end, char replacement)
            {
                if (start != end)
                    new System.ArgumentException(ResourceStrings.Lookup(1472305446));
                // The single character is passed on as a one-character replacement string.
                ReplaceChars(ref text, start, end, replacement.ToString());
            }

            public static void ReplacePrefix(ref string text, int start, string replacement)
            {
                // end is the smaller of the two lengths, used as an absolute position. From start
                // 1, the first min(text.Length, replacement.Length) characters are overwritten, so
                // "abcdef" with "XY" gives "XYcdef".
                int end = Math.Min(text.Length, replacement.Length);
                ReplaceChars(ref text, start, end, replacement);
            }

            public static void ReplaceFromStart(ref string text, string replacement)
            {
                ReplacePrefix(ref text, 1, replacement);
            }

            public static char[] SliceChars(char[] chars, int start, int end)
            {
                // Copies the inclusive 1-based range into a new array of end - start + 1
                // characters. "abcde", 2, 4 gives "bcd".
                char[] slice = new char[(end - start + 1)];
                start--;
                end--;
                for (int k = start; k <= end; k++)
                    slice[k - start] = chars[k];
                return slice;
            }

            public static char[] SliceCharsFrom(char[] chars, int start)
            {
                return SliceChars(chars, start, chars.Length);
            }

            public static void OverwriteChars(char[] target, int start, int end, char[] source)
            {
                start--;
                // count starts as the range length end - start + 1, then is clipped to the source
                // length and to the space left in target after start.
                int count = (end - start);
                count = Math.Min(count, source.Length);
                count = Math.Min(count, target.Length - start);
                for (int k = 0; k < count; k++)
                    target[k + start] = source[k];
            }

            public static void OverwriteCharsFrom(char[] target, int start, char[] source)
            {
                OverwriteChars(target, start, target.Length, source);
            }

            public static void OverwriteBuffer(CharBuffer target, int start, int end, CharBuffer source)
            {
                // The buffer overloads pass the GetChars() arrays to OverwriteChars. The ...From
                // forms use the target length as end, and the ...Start forms begin at position 1.
                OverwriteChars(target.GetChars(), start, end, source.GetChars());
            }
            public static void OverwriteBufferFrom(CharBuffer target, int start, CharBuffer source)
            {
                OverwriteCharsFrom(target.GetChars(), start, source.GetChars());
            }
            public static void OverwriteBufferStart(CharBuffer target, CharBuffer source)
            {
                OverwriteCharsFrom(target.GetChars(), 1, source.GetChars());
            }
            public static void OverwriteBufferWithString(CharBuffer target, int start, int end, string source)
            {
                OverwriteChars(target.GetChars(), start, end, source.ToCharArray());
            }
            public static void OverwriteBufferWithStringFrom(CharBuffer target, int start, string source)
            {
                OverwriteCharsFrom(target.GetChars(), start, source.ToCharArray());
            }
            public static void OverwriteBufferStartWithString(CharBuffer target, string source)
            {
                OverwriteCharsFrom(target.GetChars(), 1, source.ToCharArray());
            }

            #endregion
            #endregion

        }
