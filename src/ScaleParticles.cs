/*
 * Keeps the particle systems under this object sized to its scale. Awake records each system's
 * start size, plus the renderer's length and velocity scale when a renderer exists, and Update
 * rewrites them every frame multiplied by the local scale's magnitude.
 */
using UnityEngine;
using System.Collections.Generic;
[ExecuteInEditMode]
public class ScaleParticles : MonoBehaviour
{
	/// <summary>
	/// Serialized so the sizes are recorded only once, even though Awake runs in both edit and play
	/// mode.
	/// </summary>
	public bool isInit = false;
	public List<float> initialSizes = new List<float>();
	private void Awake()
	{
		if (isInit) return;
		isInit = true;
		var parts = gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach (var part in parts)
		{
			initialSizes.Add(part.startSize);
			var ren = part.GetComponent<ParticleSystemRenderer>();
			if (ren)
			{
				initialSizes.Add(ren.lengthScale);
				initialSizes.Add(ren.velocityScale);
			}
		}
	}
	// Update is called once per frame
	public void Update ()
	{
		var pos = 0;
		var parts = gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach (var part in parts)
		{
			// Reads initialSizes in the same order Awake wrote it, so adding or removing child
			// systems later shifts the indices. A scale of (1,1,1) has magnitude about 1.732, so
			// recorded sizes grow by that factor.
			part.startSize = initialSizes[pos++] * gameObject.transform.localScale.magnitude;
			var ren = part.GetComponent<ParticleSystemRenderer>();
			if (ren)
			{
				ren.lengthScale = initialSizes[pos++] * gameObject.transform.localScale.magnitude;
				ren.velocityScale = initialSizes[pos++] * gameObject.transform.localScale.magnitude;
			}
		}
	}
}
