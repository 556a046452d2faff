using UnityEngine;

namespace TalroDor.ShapeSwipe
{
	/// <summary>
	/// Turns the primary mouse button or the first touch into static press and release events.
	/// </summary>
	public class InputTouch : MonoBehaviour
	{
		public delegate void OnTouchDown(); //define delegate

		public delegate void OnTouchUp(); //define delegate

		public static event OnTouchDown OnTouchedDown; //define an event based on that delegate

		public static event OnTouchUp OnTouchedUp; //define an event based on that delegate

		void Update()
		{
			// On non-mobile platforms only the mouse is read. The else branch therefore only runs
			// on mobile.
			if (Application.isMobilePlatform == false) {
				if (Input.GetMouseButtonDown (0)) {

					if (OnTouchedDown != null) {
						OnTouchedDown (); //if event has subscribers call the event
					}
				} else if (Input.GetMouseButtonUp (0)) {
					if (OnTouchedUp != null) {
						OnTouchedUp (); //if event has subscribers call the event
					}
				}
			}
			else if (Application.isMobilePlatform == true || Application.isEditor) {
				int fingerCount = Input.touchCount;

				if (fingerCount > 0) {
					// Only the first finger is tracked. Moved and stationary phases raise nothing;
					// a cancelled touch sends a release as an ended one does.
					Touch touch = Input.GetTouch (0);

					switch (touch.phase) {
						case TouchPhase.Began:
							if (OnTouchedDown != null) {
								OnTouchedDown ();
							}

							break;

						case TouchPhase.Ended:
						case TouchPhase.Canceled:

							if (OnTouchedUp != null) {
								OnTouchedUp ();
							}

							break;
					}
				}
			}


		}
	}
}
