/*
 * Screen crosshair, reached through a lazily found static instance, whose colour reflects one
 * state at a time. It also moves to a world target's screen position, clamped to the middle of the
 * screen. attackRay casts from the crosshair image's current screen position through the
 * first-person camera.
 */
using UnityEngine;
using UnityEngine.UI;


public class CrossHairIndicator : MonoBehaviour
{
    public enum CrossHairStates
    {
        Empty,
        CanAim,
        CanAttack
    }

    private static CrossHairIndicator _instance;
    
    public bool Aim;
    private CrossHairStates _state;

    [SerializeField] private Color def;
    [SerializeField] private Color canAttack;
    [SerializeField] private Color canAim;
    [SerializeField] private Image image;
    [SerializeField] private Transform root;
    
    /// <summary>
    /// Falls back to a scene search only when no instance has been enabled yet; OnEnable overwrites
    /// the cached instance with the last enabled one.
    /// </summary>
    public static CrossHairIndicator Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<CrossHairIndicator>();

            return _instance;
        }
    }

    /// <summary>
    /// States are not combined: passing isAdd false resets to Empty whatever state is given, and
    /// the colour is only reassigned when the resulting state differs from the current one.
    /// </summary>
    public void AddState(CrossHairStates state, bool isAdd = true)
    {
        
        CrossHairStates newState = !isAdd ? CrossHairStates.Empty : state;
        
        if (newState != _state)
        {
            _state = newState;
            
            switch (_state)
            {
                case CrossHairStates.Empty:
                    image.color = def;
                    break;

                case CrossHairStates.CanAim:
                    image.color = canAim;
                    break;

                case CrossHairStates.CanAttack:
                    image.color = canAttack;
                    break;
            }
        }
    }

    private void OnEnable()
    {
        _instance = this;
    }

    public Ray attackRay
    {
        get { return SettingsController.Instance.FPCamera.ScreenPointToRay(image.transform.position); }
    }

    public void UpdateTarget(Vector3 position)
    {
        root.position = SettingsController.Instance.FPCamera.WorldToScreenPoint(position);

        // Keeps the crosshair inside the middle 60% of the screen; on a 1920-pixel-wide screen, x
        // is clamped to 384–1536.
        clampedPos.x = Mathf.Clamp(root.position.x, .2f * Screen.width, .8f * Screen.width);
        clampedPos.y = Mathf.Clamp(root.position.y, .2f * Screen.height, .8f * Screen.height);
        clampedPos.z = root.position.z;

        root.position = clampedPos;
        
    }

    public void Clear()
    {
        // Returns the crosshair to its parent's local origin.
        root.localPosition = new Vector3(0,0,0);
    }

    private Vector3 clampedPos;
}
