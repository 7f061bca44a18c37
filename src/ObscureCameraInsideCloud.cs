/*
 * Shows a canvas overlay while the camera is inside any cloud trigger, counting overlapping
 * triggers so it fades out only after the last one is left.
 */
using UnityEngine;
using System.Collections;

public class ObscureCameraInsideCloud : MonoBehaviour {

	public CanvasGroup group;
	private int inside;


	private void OnTriggerEnter() {
		StopAllCoroutines();
		// With a duration of 0, LerpAlpha skips its loop and sets alpha to 1 at once.
		StartCoroutine(LerpAlpha(1, 0));
		inside++;
	}

	private void OnTriggerExit() {
		StopAllCoroutines();

		inside--;
		// Leaving one of two overlapping clouds makes the count 1, so the overlay stays.
		if (inside <= 0) {
			StartCoroutine(LerpAlpha(0, 0.4f));
		}
	}

	private IEnumerator LerpAlpha(float goal, float duration) {
		// The fade starts from the current alpha, so a fade cut off partway continues smoothly.
		float start = group.alpha;
		float t = 0;
		while (t < duration) {
			group.alpha = Mathf.Lerp(start, goal, t / duration);

			t += Time.deltaTime;
			yield return null;
		}

		group.alpha = goal;
	}
}
