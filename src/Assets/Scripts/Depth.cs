using UnityEngine;

public class Depth : MonoBehaviour {

	public float offset;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Z follows Y, so higher objects sit further back; y 5 with offset 0.1 gives z 0.15.
		transform.position = new Vector3(transform.position.x, transform.position.y, ((transform.position.y / 100f) + offset));
	}
}
