/*
 * Event payload that carries one float value in val.
 */
using System;
namespace GameEvents
{
    public class FloatValue : EventArgs
    {
        public float val { get; set; }
    }
}
