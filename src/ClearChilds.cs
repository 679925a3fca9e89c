/*
 * Empty component set to run in edit mode; it declares no fields or methods.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ClearChilds : MonoBehaviour {

}
