using Survival.Player;
using UnityEngine;
using GameUI.Tutorial;


namespace Shop
{
}
