/*
 * A Widget subtype that holds a string callback and a DataBuffer, both readonly and so fixed once
 * construction ends.
 */
namespace WWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWW
{
    using System;

    internal class BufferedTextWidget : Widget
    {
        private readonly Action<string> _callback;
        private readonly DataBuffer _buffer;
    }
}
