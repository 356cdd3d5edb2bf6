/*
 * Turns a stream of key codes into barcode text. CheckBarcodeKey takes one code per call and keeps
 * a sliding window of recent keys to spot the start tag. After the start tag it appends each
 * following code as a character. When the previous and current keys match the end tag, it returns
 * true and BarcodeString holds the text without the end tag or shift characters. All state is kept
 * per instance, so calls must come in keystroke order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravorio.Utilities.BarcodeReader
{
    public class BarcodeReader
    {
        /// <summary>
        /// Once this many characters are read without an end tag, the next key throws away the
        /// partial barcode and stops reading.
        /// </summary>
        private const int cMaxNumberBarcodeCharacters = 20;

        private int mLastKeyValue;
        private int mCurrentKeyValue;
        private string mBarcodeString;
        private bool mReadingBarcode;
        private int mBarcodeCharCounter = 0;
        /// <summary>
        /// Recent raw key codes for KeyValues; it is cleared when it grows past 50, so it never
        /// holds more than 50.
        /// </summary>
        private readonly List<int> mCurrentKeyValueList = new List<int>();
        private int[] mStartTag;
        private int[] mEndTag;
        /// <summary>
        /// Sliding window of the latest keys, no longer than the start tag, compared with the start
        /// tag on every key.
        /// </summary>
        private readonly List<int> mStartTagTemp = new List<int>();

        /// <summary>
        /// Create Barcode Reader with default start tag and end tag
        /// </summary>
        public BarcodeReader()
        {
            InitializeStartTagList();
            InitializeEndTagList();
        }

        /// <summary>
        /// Create Barcode Reader with specific start tag and default end tag
        /// </summary>
        /// <param name="startKeyValueList">keyValue list</param>
        public BarcodeReader(int[] startKeyValueList)
        {
            // The given array is used as the start tag as it is; the end tag still defaults to D3
            // followed by ShiftKey.
            mStartTag = startKeyValueList;
            InitializeEndTagList();
        }

        /// <summary>
        /// Default start tag
        /// </summary>
        private void InitializeStartTagList()
        {
            var list = new List<int>();
            list.Add((int)System.Windows.Forms.Keys.D8);
            list.Add((int)System.Windows.Forms.Keys.C);
            list.Add((int)System.Windows.Forms.Keys.O);
            list.Add((int)System.Windows.Forms.Keys.D);
            list.Add((int)System.Windows.Forms.Keys.E);
            list.Add((int)System.Windows.Forms.Keys.OemMinus);
            list.Add((int)System.Windows.Forms.Keys.D3);
            list.Add((int)System.Windows.Forms.Keys.D9);
            list.Add((int)System.Windows.Forms.Keys.D9);
            list.Add((int)System.Windows.Forms.Keys.D3);
            // The window records a ShiftKey only right after D3, so this trailing entry can be
            // matched.
            list.Add((int)System.Windows.Forms.Keys.ShiftKey);
            mStartTag = list.ToArray();
        }

        /// <summary>
        /// Default end tag
        /// </summary>
        private void InitializeEndTagList()
        {
            mEndTag = new int[] { (int)System.Windows.Forms.Keys.D3, (int)System.Windows.Forms.Keys.ShiftKey };
        }

        /// <summary>
        /// Check Barcode key event. Return true when the barcode is complete
        /// </summary>
        /// <param name="keyValue">Key Event</param>
        /// <returns>True when barcode is complete</returns>
        public bool CheckBarcodeKey(int keyValue)
        {
            mLastKeyValue = mCurrentKeyValue;
            mCurrentKeyValue = keyValue;

            AddKeyValueToList(keyValue);
            // Drops the oldest key to keep the window at start tag length. This runs before the
            // shift check, so a ShiftKey that is skipped still shortens the window by one.
            if (mStartTag.Length == mStartTagTemp.Count)
            {
                mStartTagTemp.RemoveAt(0);
            }
            // ShiftKey presses are left out of matching unless they follow D3.
            if (keyValue != (int)System.Windows.Forms.Keys.ShiftKey || mLastKeyValue == (int)System.Windows.Forms.Keys.D3)
            {
                mStartTagTemp.Add(keyValue);
            }

            // This is checked before the start tag, so a start tag that arrives right after the
            // limit still begins a new read.
            if (mBarcodeCharCounter == cMaxNumberBarcodeCharacters)
            {
                mReadingBarcode = false;
                ResetBarcode();
            }

            // Matching the start tag clears any partial text; the tag keys themselves are not
            // added to the barcode.
            if (mStartTag.SequenceEqual(mStartTagTemp))
            {
                mReadingBarcode = true;
                ResetBarcode();
                return false;
            }

            // The D3 before this key was already appended on the previous call, so the ShiftKey is
            // appended too and RemoveEndTag then cuts both off.
            if (mLastKeyValue == mEndTag[0] && keyValue == mEndTag[1] && mReadingBarcode)
            {
                mReadingBarcode = false;
                AddCharToBarcode(keyValue);
                RemoveEndTag(mEndTag);
                return true;
            }

            if (mReadingBarcode)
            {
                AddCharToBarcode(keyValue);
                mBarcodeCharCounter++;
            }

            return false;
        }

        private void AddCharToBarcode(int keyValue)
        {
            // The key code becomes the character with the same value, so digit and letter keys
            // give their own characters.
            mBarcodeString += (char)keyValue;
        }

        private void RemoveEndTag(int[] endKeyValueList)
        {
            // Removes as many trailing characters as the end tag has keys, two by default.
            int removeAt = mBarcodeString.Length - endKeyValueList.Length;
            mBarcodeString = mBarcodeString.Remove(removeAt);
        }

        private void AddKeyValueToList(int keyValue)
        {
            mCurrentKeyValueList.Add(keyValue);
            if (mCurrentKeyValueList.Count > 50)
            {
                mCurrentKeyValueList.Clear();
            }
        }

        private void ResetBarcode()
        {
            mBarcodeString = string.Empty;
            mBarcodeCharCounter = 0;
        }

        public string BarcodeString
        {
            get
            {
                // ShiftKey codes that were appended as characters are stripped here.
                return mBarcodeString.Replace(char.ConvertFromUtf32((int)System.Windows.Forms.Keys.ShiftKey), string.Empty);
            }
            set
            {
                mBarcodeString = value;
            }
        }

        public string KeyValues
        {
            get
            {
                string keySequence = string.Empty;
                foreach (int keyValue in mCurrentKeyValueList)
                {
                    // Codes are joined with no separator, so 68 followed by 51 reads as 6851.
                    keySequence = string.Format("{0}{1}", keySequence, keyValue);
                }
                return keySequence;
            }
        }

        public int[] StartTag
        {
            get { return mStartTag; }
            set { mStartTag = value; }
        }
    }
}
