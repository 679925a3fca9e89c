/*
 * A serializable choice of the X, Y or Z axis, with X at 0.
 */
using System;
using UnityEngine;

namespace RootMotion {

	[Serializable]
	public enum Axis {

		X,
		Y,
		Z,
	}
}
