/*
 * Loads text and reports a bool to a callback, then exposes the raw Text and a typed Value.
 */
using System;

namespace Core.TextLoad
{
    public interface ITextLoader<T>
    {
        void Load(Action<bool> loadCallback);
        string Text { get; }
        T Value { get; }
    }
}
