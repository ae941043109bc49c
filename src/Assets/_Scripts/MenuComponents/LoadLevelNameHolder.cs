/*
 * Keeps a level name alive across scene loads, so one scene can set it and another can read it.
 */
using UnityEngine;

public class LoadLevelNameHolder : MonoBehaviour {
	
	private string levelName;

	void Awake()
	{
		DontDestroyOnLoad( this.gameObject );
	}

	public void SetLevelName( string levelToLoad ){ levelName = levelToLoad; }
	public string GetLevelName( ) { return( levelName ); }
	/// <summary>
	/// This parameterless overload destroys the whole holder GameObject, not just this component.
	/// </summary>
	public void Destroy() { Destroy( this.gameObject ); }
}
