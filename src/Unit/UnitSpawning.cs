/*
 * A MonoBehaviour exposing one AnimationClip field named clip.
 */
using UnityEngine;

public class UnitSpawning : MonoBehaviour {

    public AnimationClip clip;
}
