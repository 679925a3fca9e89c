/*
 * Companion kinds: fox, lion and jumbo, numbered 0 to 2.
 */
using GALMEZA.Patterns;
using UnityEngine;

namespace Survival.Minions
{
    public enum Creeps
    {
        FoxCompanion,
        LionCompanion,
        JumboCompanion
    }
}
