/*
 * Finds and caches the scene's T on first access. If there is none, it logs an error and pauses
 * the editor. It does not persist across scenes.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	protected static T instance;
	public static T Instance {
		get {
			if( instance == null ) {
				instance = (T) FindObjectOfType( typeof( T ) );
			
				if( instance == null ) {
					Debug.LogError( "An instance of " + typeof( T ) + 
						" is needed in the scene, but there is none." );
					Debug.Break();
				}
			}
			return instance;
		}
	}
}
