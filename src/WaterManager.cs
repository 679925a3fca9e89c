using UnityEngine;
using UnityEngine.UI;
using GALMEZA.Localization;

public class WaterManager : MonoBehaviour
{
    [SerializeField]
    private GameItems.DB_Core[] waters;
}
