using System;
using System.Collections.Generic;

namespace CynoVik
{
    /// <summary>
    /// Keeps recycled elements for reuse. allocate hands out a recycled element, or asks
    /// onRequestNewElement for a new one when none is left; Recycle puts an element back.
    /// </summary>
    public class Pool<T>
    {
        public Func<T> onRequestNewElement;
        public Action<T> onElementAllocate;
        public Action<T> onElementRecycled;

        private Stack<T> _elements = new Stack<T>();

        public T allocate()
        {
            T element = _elements.Count > 0 ? _elements.Pop() : onRequestNewElement();
            if (onElementAllocate != null)
            {
                onElementAllocate(element);
            }
            return element;
        }

        public void Recycle(T element)
        {
            if (onElementRecycled != null)
            {
                onElementRecycled(element);
            }
            _elements.Push(element);
        }
    }
}
