using UnityEngine;

public class Character : MonoBehaviour {
	
	
	
	/// <summary>
	/// Not read by the code shown.
	/// </summary>
	public int hp;
	
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

		
	}
	
	void Hurt () {
		
	}
	
	void Die () {
		
	}
	
}
