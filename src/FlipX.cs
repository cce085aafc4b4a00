using UnityEngine;

public class FlipX : MonoBehaviour {

    // Use this for initialization
    void Start () {
		
	}
}
