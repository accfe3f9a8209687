/*
 * Event arguments carrying one read-only value set at construction.
 */
using System;

namespace Brivonia.Services
{
    public class EventArgs<T>:EventArgs
    {
        public EventArgs(T value)
        {
            Value=value;
        }

        public T Value { get; }
    }
}
