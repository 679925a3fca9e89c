/*
 * A placement contract whose Place call is told whether it comes from a save; the flag defaults to
 * false.
 */
using UnityEngine;

namespace GameItems
{
    interface PlaceAble
    {
        void Place(bool isFromSave = false);
    }
}
