/*
 * A single short wrapped in a struct with sequential layout and one-byte packing.
 */
using System.Runtime.InteropServices;
using UnityEngine;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ShortStruct
{
	public short Value;
}
