/*
 * Event payload that carries one integer value in val.
 */
using System;

namespace GameEvents
{
    public class IntValue : EventArgs
    {
        public int val { get; set; }
    }
}
