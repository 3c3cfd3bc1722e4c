/*
 * Each frame, shows an arrow image that points toward the top player, but only when the top player
 * is not the local player and is outside the camera's 0 to 1 viewport range; otherwise the image
 * is hidden. The arrow's target position comes from the world offset between the two players and
 * is eased toward each frame.
 */
using Io.Player;
using UnityEngine;
using UnityEngine.UI;

public class Pointer : MonoBehaviour
{
	private RectTransform rectTransform;

	private Canvas canvas;

	private Camera mainCamera;

	private Image image;

	private void Start()
	{
		this.rectTransform = base.GetComponent<RectTransform>();
		this.canvas = base.GetComponentInParent<Canvas>();
		this.mainCamera = Camera.main;
		this.image = base.GetComponent<Image>();
	}

	private void Update()
	{
		if (BasePlayer.topPlayer && BasePlayer.topPlayer != BasePlayer.localPlayer)
		{
			this.image.enabled = true;
			Vector3 viewportPoint = this.mainCamera.WorldToViewportPoint(BasePlayer.topPlayer.Position);
			if (viewportPoint.x < 0f || viewportPoint.x > 1f || viewportPoint.y < 0f || viewportPoint.y > 1f)
			{
				this.image.enabled = true;
				// Example: an offset of (3,4) clamps to (0.6,0.8). On a 1000x600 screen with a
				// 50x50 arrow, the target is (900*0.6/2, 500*0.8/2) = (270,200) before dividing by
				// the canvas scale. The Lerp runs from the current position toward that target by
				// deltaTime*15: a quarter of the way at 60 fps, all of it at 15 fps or less.
				Vector2 offset = Vector2.ClampMagnitude(BasePlayer.topPlayer.Position - BasePlayer.localPlayer.Position, 1f);
				this.rectTransform.anchoredPosition = Vector2.Lerp(this.rectTransform.anchoredPosition, new Vector2((Screen.width - this.rectTransform.sizeDelta.x * 2f) * offset.x / 2f, (Screen.height - this.rectTransform.sizeDelta.y * 2f) * offset.y / 2f) / this.canvas.scaleFactor, Time.deltaTime * 15f);
				this.rectTransform.up = offset.normalized;
			}
			else
			{
				this.image.enabled = false;
			}
		}
		else
		{
			this.image.enabled = false;
		}
	}
}
