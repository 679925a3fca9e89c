/*
 * On-screen button that feeds pointer presses and releases into a VirtualButton registered with
 * CnInputManager while the component is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CnControls
{
	public class SimpleButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
	{
		public string ButtonName = "Jump";

		private VirtualButton _virtualButton;


		private void OnEnable()
		{
			// The button is created once, so later changes to ButtonName have no effect.
			_virtualButton = _virtualButton ?? new VirtualButton(ButtonName);
			CnInputManager.RegisterVirtualButton(_virtualButton);
		}


		private void OnDisable()
		{
			CnInputManager.UnregisterVirtualButton(_virtualButton);
			// Releasing on disable stops a held button from staying pressed.
			_virtualButton.Release();
		}


		public void OnPointerUp(PointerEventData eventData)
		{
			_virtualButton.Release();
		}


		public void OnPointerDown(PointerEventData eventData)
		{
			_virtualButton.Press(eventData);
		}
	}
}
