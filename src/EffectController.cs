/*
 * Singleton front end that routes 2D effect requests to components in the scene. MoveIcon args go
 * to the icon mover with the configured prefab, PickupProgress args go to the progress indicator,
 * and other types are ignored. CreateMove activates a given object and sends it to a destination,
 * scaling it from 3 down to 1.
 */
using UnityEngine;




internal class EffectController : RootMotion.Singleton<EffectController>
{

    [SerializeField]
    GameObject iconPrefab;

    [SerializeField]
    Effect2DMoveIcon effectMoveIcon;

    [SerializeField]
    EffectPickupProgress effectPickupingProgress;

    public void CreateEffect(Effect2DType type, IEffect2DArgs args)
    {
        switch (type)
        {
            case Effect2DType.MoveIcon:
                effectMoveIcon.Init(args, iconPrefab);
                break;
            case Effect2DType.PickupProgress:
                effectPickupingProgress.Init(args);
                break;
        }
    }

    public void CreateMove(GameObject go, Vector2 ViewportPosition, RectTransform dest)
    {
        Debug.Log("CreateMove");
        go.SetActive(true);
        effectMoveIcon.Init(go, ViewportPosition, dest, 3f, 1f);
    }


}
