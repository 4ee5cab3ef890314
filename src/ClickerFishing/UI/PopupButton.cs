/*
 * Caches the Popup on popupTransform in Awake and opens it when pressed; Alert and StopAlert do
 * nothing.
 */
using UnityEngine;

namespace ClickerFishing.UI
{
	public class PopupButton : MonoBehaviour, IButton
	{
		public Transform popupTransform;

		private Popup _popup;

		protected virtual void Awake()
		{
			_popup = popupTransform.GetComponent<Popup>();
		}

		public void Alert()
		{
		}

		public virtual void OnButtonPressed()
		{
			_popup.Open();
		}

		public void StopAlert()
		{
		}
	}
}
