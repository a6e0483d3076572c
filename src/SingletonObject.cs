using UnityEngine;

/// <summary>
/// Holds the scene's T in instance; a new scene's T takes over when it wakes.
/// </summary>
public class SingletonObject<T> : MonoBehaviour where T : MonoBehaviour {
	public static T instance;

	void Awake () {
		instance = this as T;
	}
}
