/*
 * MonoBehaviour whose Start and Update methods have empty bodies.
 */
using UnityEngine;

public class Self_Destruct : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
