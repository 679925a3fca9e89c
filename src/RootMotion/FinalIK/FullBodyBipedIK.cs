/*
 * Names the four limb chains and nine effectors of a full-body biped rig: the body, plus the
 * shoulders, thighs, hands and feet.
 */
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
	[Serializable]
	public enum FullBodyBipedChain
	{
		LeftArm,
		RightArm,
		LeftLeg,
		RightLeg
	}

	[Serializable]
	public enum FullBodyBipedEffector
	{
		Body,
		LeftShoulder,
		RightShoulder,
		LeftThigh,
		RightThigh,
		LeftHand,
		RightHand,
		LeftFoot,
		RightFoot
	}
}
