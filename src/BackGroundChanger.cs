/*
 * Sets this renderer's material texture from a random sprite at start.
 */
using UnityEngine;

public class BackGroundChanger : MonoBehaviour {
    public Sprite[] sprites;
	void Start () {
        GetComponent<Renderer>().material.mainTexture = sprites[Random.Range(0, sprites.Length)].texture;
	}
}
