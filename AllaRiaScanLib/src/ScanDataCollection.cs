/*
 * Wraps an array of ScanData in a list and offers two independent ways to walk it. The explicit
 * IEnumerable implementations return the list's own enumerator, so foreach never touches _position
 * or _current. The public MoveNext, Current and Reset members keep a separate cursor over the same
 * list.
 */
using System;
using System.Collections.Generic;

namespace AllaRia.ScanLib
{
    public class ScanDataCollection : IEnumerable<ScanData>, System.Collections.IEnumerator
    {
        /// <summary>
        /// This is a copy of the constructor's array, so later changes to that array's slots do not
        /// show here.
        /// </summary>
        private List<ScanData> _data;
        /// <summary>
        /// A value of -1 means the cursor sits before the first element, and Current is then null.
        /// </summary>
        private int _position;
        private ScanData _current;

        /// <summary>
        /// new List&lt;ScanData&gt;(null) throws ArgumentNullException, so a null array fails here.
        /// </summary>
        public ScanDataCollection(ScanData[] collection)
        {
            this._data = new List<ScanData>(collection);
            this._position = -1;
            this._current = null;
        }

        #region IEnumerator Members

        /// <summary>
        /// This returns null before the first MoveNext and after Reset, and it keeps the last
        /// element once MoveNext has returned false.
        /// </summary>
        public Object Current
        {
            get { return _current; }
        }

        public Boolean MoveNext()
        {
            // With two items, the cursor goes -1→0→1 and the third call fails because 1 < 1 is
            // false; with no items, -1 < -1 fails at once.
            if (_position < _data.Count - 1)
            {
                _position++;
                _current = _data[_position];
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// After this, MoveNext starts again from the first element.
        /// </summary>
        public void Reset()
        {
            _current = null;
            _position = -1;
        }
        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _data.GetEnumerator();
        }

        IEnumerator<ScanData> IEnumerable<ScanData>.GetEnumerator()
        {
            return _data.GetEnumerator();
        }

        #endregion
    }
}
