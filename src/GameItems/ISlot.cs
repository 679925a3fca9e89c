/*
 * A slot contract: fill it by item ID or name with a count, despawn it, mark it empty, and
 * activate it. ChangeActive takes the active slot by ref, so it can replace the caller's
 * reference.
 */
using UnityEngine;

namespace GameItems
{
    interface ISlot
    {
        void InitializeSlot(int id, int count);
        void InitializeSlot(string name, int count);
        void Despawn();
        void ChangeActive(ref BaseSlot activeSlot);
        void SetEmpty(bool state);
        void SetActive();
    }
}
