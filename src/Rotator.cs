/*
 * Either spins the object at 80×coef degrees per second from its starting angle or, when rotate is
 * off, pulses its scale.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
	public bool rotate;

	private float initialRot;

	public float coef = 1f;

	private void Start()
	{
		initialRot = base.transform.eulerAngles.z;
	}

	private void Update()
	{
		if (rotate)
		{
			base.transform.rotation = Quaternion.Euler(0f, 0f, initialRot - coef * Time.time * 80f);
			return;
		}
		// Ranges from 0 to 0.2, so the scale pulses between 1 and 1.2.
		float pulse = 0.2f * ((1f + Mathf.Sin(Time.time * 10f)) / 2f);
		base.transform.localScale = new Vector3(1f + pulse, 1f + pulse, 1f + pulse);
	}
}
