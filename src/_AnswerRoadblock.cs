using UnityEngine;

/// <summary>
/// Start and Update are both empty, so attaching this component changes nothing at runtime.
/// </summary>
public class _AnswerRoadblock : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
