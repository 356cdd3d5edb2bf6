/*
 * Event argument holding one value of any type, set once in the constructor and only readable
 * afterwards.
 */
using System;

namespace Bravorio.Common
{
    public class ValueChangedEventArgs<T> : EventArgs
    {
        private T mValue;

        public ValueChangedEventArgs(T propertyValue)
        {
            mValue = propertyValue;
        }

        public T Value
        {
            get { return mValue; }
        }
    }
}
