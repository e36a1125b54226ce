// Stand-in for Mono.Android (not served here): the Java base object, Iterable and ArrayList.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This releases nothing here, whereas the binding's Dispose frees the Java peer handle.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public interface IIterable : IEnumerable
    {
    }
}

namespace Java.Util
{
    public class ArrayList : Java.Lang.Object, Java.Lang.IIterable
    {
        private readonly List<Java.Lang.Object> _items = new List<Java.Lang.Object>();

        public bool Add(Java.Lang.Object item)
        {
            _items.Add(item);
            return true;
        }

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }
}
