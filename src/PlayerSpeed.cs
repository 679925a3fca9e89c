using UnityEngine;
using GALMEZA.Reusable;
using GALMEZA.Interfaces.Survival;

/// <summary>
/// The player's speed as a survival stat (ISpeed), for speed power-ups to scale: 1 is the normal walk, and
/// ThirdPersonCharacter moves the player by it.
/// </summary>
[RequireComponent(typeof(ThirdPersonCharacter))]
public class PlayerSpeed : MonoBehaviour, ISpeed
{
	[SerializeField]
	RangedFloatValue _speed = new RangedFloatValue(0, 10, 1);
	public RangedFloatValue Speed
	{
		get { return _speed; }
		set { _speed = value; }
	}

	ThirdPersonCharacter _character;

	void Awake()
	{
		_character = GetComponent<ThirdPersonCharacter>();
	}

	void Update()
	{
		_character.m_MoveSpeedMultiplier = _speed.CurrentValue;
	}
}
