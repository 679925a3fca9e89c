using UnityEngine;

namespace GameItems
{
    /// <summary>
    /// A world object the player can use from the pickup trigger: shows its icon (the prefab named
    /// by path) while in range and runs Use after a hold of interactTime.
    /// </summary>
    public abstract class InteractableBase : MonoBehaviour, IInteractable
    {
        public abstract GameObject icon { get; set; }
        public abstract float interactTime { get; }
        public abstract string path { get; }
        public abstract bool canInteract { get; }

        public abstract void Use();

        /// <summary>
        /// The use the tutorial asks for; the plain use unless overridden.
        /// </summary>
        public virtual void TutorialUse()
        {
            Use();
        }

        public Renderer render
        {
            get { return icon != null ? icon.GetComponent<Renderer>() : null; }
        }

        public void SpawnIcon()
        {
            if (icon != null) return;
            icon = SmartPool.Instance.Spawn(Resources.Load<GameObject>(path), transform);
        }

        public void DespawnIcon()
        {
            if (icon == null) return;
            SmartPool.Instance.Despawn(icon);
            icon = null;
        }
    }
}
