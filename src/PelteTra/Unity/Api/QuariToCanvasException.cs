/*
 * Shows a panel for an SDK error; Show ignores its type argument, and Close hides the whole parent
 * canvas.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PelteTra.Unity.Api
{
	public class QuariToCanvasException : MonoBehaviour
	{
		public QuariToCanvas parentCanvas;

		public void Show(QuariToExceptionType type)
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void Close()
		{
			parentCanvas.Hide();
		}
	}
}
