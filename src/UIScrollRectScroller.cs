/*
 * Scrolls a ScrollRect at a constant speed, restarting from Reset on each enable; content must be
 * taller than the viewport, since their difference is a divisor.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScrollRectScroller : MonoBehaviour {
	public ScrollRect rect;
	public float scrollingTime;
	public float enterTime = 0.5f;

	public float scrollingPos { get { return normalizedScrollPos; } }
	public bool isScrolling { get { return time < scrollingTime; } }

	void Start() {
		Reset();
	}

	void OnEnable() {
		Reset();
	}

	public void Reset() {
		float contentHeight = rect.content.rect.height;
		float viewportHeight = rect.viewport.rect.height;
		float deltaHeight = contentHeight - viewportHeight;
		vSpeed = -(contentHeight + viewportHeight) / scrollingTime;
		vSpeed = vSpeed / deltaHeight;
		// With content 1000, viewport 200, scrollingTime 10 and enterTime 0.5, delta is 800,
		// vSpeed is -0.15 per second and the start is 1.325; after the full 11 s run the position
		// is -0.325.
		normalizedScrollPos = 1 + (viewportHeight / deltaHeight) - vSpeed * enterTime;
		// Time starts at -2×enterTime, so the run lasts scrollingTime plus twice enterTime, and
		// isScrolling covers that lead-in.
		time = -enterTime * 2;
		rect.verticalNormalizedPosition = normalizedScrollPos;
	}
	
	void Update () {
		if (time < scrollingTime) {
			time += Time.deltaTime;
			normalizedScrollPos += vSpeed * Time.deltaTime;
			rect.verticalNormalizedPosition = normalizedScrollPos;
		}
	}

	float normalizedScrollPos;
	float vSpeed;
	float time;
}
