/*
 * A MonoBehaviour whose Start and Update callbacks have empty bodies.
 */
using UnityEngine;

public class UnitAttackController : MonoBehaviour {

	void Start () {
	
	}

	void Update () {
	
	}
}
