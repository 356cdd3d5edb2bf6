/*
 * Holds a text list of integers and ranges such as '1-5;12' and expands it into integer arrays.
 * Entries are separated by ';'. An entry with '-' between two numbers is an inclusive range, which
 * can count up or down. The Values setter checks the syntax with Validate before storing it and
 * raising ValuesChanged. GetValues and its variants expand the stored text through Parse, using
 * the instance's zero and duplicate flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravorio.Utilities
{
    public class IntegerValues
    {
        private string mValues;

        // Separator characters
        private static char[] semiColon = new char[] { ';' };
        /// <summary>
        /// Because '-' only splits bounds, a minus sign cannot be written: '-5' reads as 5.
        /// </summary>
        private static char[] dash = new char[] { '-' };


        #region Class Methods

        internal static void Validate(string values)
        {
            if (!String.IsNullOrEmpty(values))
            {
                // Empty entries from doubled or trailing ';' are dropped, so '1;;2;' is valid.
                var entries = values.Split(semiColon, StringSplitOptions.RemoveEmptyEntries);

                foreach (var entry in entries)
                {
                    var bounds = entry.Split(dash, StringSplitOptions.RemoveEmptyEntries);
                    // An entry such as '1-2-3' has three bounds and is rejected.
                    if (bounds.Length > 2)
                    {
                        throw new ArgumentException(String.Format("Invalid IntegerValues syntax '{0}'! Use *[int(-int);] e.g. '1-5;12'", entry));
                    }

                    foreach (var bound in bounds)
                    {
                        // Each bound must parse as Int32; otherwise ParseValue throws
                        // ArgumentException.
                        ParseValue(bound);
                    }
                }
            }
        }

        #endregion

        #region Properties

        public string Values
        {
            get { return mValues; }
            set
            {
                // Setting the same text again neither validates nor raises ValuesChanged.
                if (mValues != value)
                {
                    // Runs before the assignment, so invalid text throws and the previous value is
                    // kept.
                    Validate(value);
                    mValues = value;
                    OnValuesChanged();
                }
            }
        }

        #endregion

        #region Events

        public event EventHandler ValuesChanged;

        private void OnValuesChanged()
        {
            // The handler is copied first, so an unsubscribe between the null check and the call
            // cannot lead to a call on null.
            EventHandler handler = ValuesChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// This and EnableZeroValues default to false, so GetValues drops zeros and duplicates
        /// unless they are set.
        /// </summary>
        public bool EnableDuplicatedValues { get; set; }

        public bool EnableZeroValues { get; set; }

        private static void AddInt(List<Int32> list, Int32 value, Boolean enableZeroValues, Boolean enableDuplicateValues)
        {
          if (value == 0 && !enableZeroValues)
          {
            return;
          }
          // The duplicate check is a linear search of the list; the first occurrence keeps its
          // position.
          if (enableDuplicateValues || !list.Contains(value))
          {
            list.Add(value);
          }
        }
        
        /// <summary>
        /// Get values as an <see cref="Int32"/> array.
        /// </summary>
        /// <returns><see cref="Int32"/> array of values.</returns>
        public int[] GetValues()
        {
            return Parse(mValues, EnableZeroValues, EnableDuplicatedValues);
        }
        
        /// <summary>
        /// Get values as a <see cref="char"/> array (A-Z)
        /// </summary>
        /// <returns><see cref="char"/> array of values.</returns>
        public char[] GetValuesAsChar()
        {
            var values = GetValues();
            var chars = new char[values.Length];
            for (var i = 0; i < values.Length; i++)
            {
                // 1 maps to 'A' and 26 to 'Z'; values outside 1 to 26 give other characters.
                chars[i] = (Char)(64 + values[i]);
            }
            return chars;
        }

        /// <summary>
        /// Parse <see cref="IntegerValues"/> as <see cref="Int32"/> array.
        /// </summary>
        /// <param name="value"><see cref="IntegerValues"/> to parse.</param>
        /// <returns><see cref="Int32"/> array of parsed values</returns>
        public static int[] Parse(string value)
        {
          // This static form keeps both zeros and duplicates.
          return Parse(value, true, true);
        }

        private static Int32 ParseValue(String value)
        {
          Int32 result;
          if (!Int32.TryParse(value, out result))  
          {
            throw new ArgumentException(String.Format("Invalid Value '{0}'", value));
          }
          return result;
        }

        /// <summary>
        /// Parse <see cref="IntegerValues"/> as <see cref="Int32"/> array.
        /// </summary>
        /// <param name="value"><see cref="IntegerValues"/> to parse.</param>
        /// <returns><see cref="Int32"/> array of parsed values</returns>
        public static int[] Parse(string value, Boolean enableZeroValues, bool enableDuplicateValues)
        {
          var list = new List<Int32>();

          // Formatting through "{0}" turns null into an empty string, so null gives an empty
          // array.
          var entries = string.Format("{0}", value).Split(semiColon, StringSplitOptions.RemoveEmptyEntries);
          
          foreach (var entry in entries)
          {
              var bounds = entry.Split(dash, StringSplitOptions.RemoveEmptyEntries);
              // An entry of dashes only, which Validate accepts, holds no number and is skipped.
              if (bounds.Length == 0)
              {
                  continue;
              }
              
              // Parse does not call Validate: for '1-2-3' it uses the first and last bounds,
              // giving 1 to 3.
              var minVal = ParseValue(bounds[0]);

              // No range
              if (bounds.Length == 1)
              {
                  AddInt(list, minVal, enableZeroValues, enableDuplicateValues);
              }
              // Range
              else
              {
                  var maxVal = ParseValue(bounds[bounds.Length - 1]);

                  // Example: '5-3' takes the reverse branch and yields 5, 4, 3. Equal bounds such
                  // as '4-4' also go there and yield 4 once.
                  if (minVal < maxVal)
                  {
                      for (var i = minVal; i <= maxVal; i++)
                      {
                        AddInt(list, i, enableZeroValues, enableDuplicateValues);
                      }
                  }
                  else // Reverse Range
                  {
                      for (var i = minVal; i >= maxVal; i--)
                      {
                        AddInt(list, i, enableZeroValues, enableDuplicateValues);
                      }
                  }
              }
          }
          // Order follows the text, so '3;1-2' gives 3, 1, 2.
          return list.ToArray();
        }

        /// <summary>
        /// Get all values in sorted order.
        /// </summary>
        /// <returns>Sorted <see cref="Int32"/> array of values.</returns>
        public int[] GetSortedValues()
        {
            // Sorts a copy of the values after GetValues has already filtered zeros and
            // duplicates.
            var list = new List<Int32>(GetValues());
            list.Sort();
            return list.ToArray();
        }

    }
}
