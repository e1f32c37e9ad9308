using UnityEngine;

public class SetTextColor : MonoBehaviour {
    public Color color = Color.white;
	// Use this for initialization
	void Start () {
        // renderer.material makes a per-renderer copy, so the tint stays on this object.
        renderer.material.color = color;
	}
}
