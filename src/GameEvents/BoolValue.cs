/*
 * Event arguments that carry a single settable boolean value.
 */
using UnityEngine;
using System;

namespace GameEvents
{
    public class BoolValue : EventArgs
    {
        public bool val  { get;  set; }
    }
}
