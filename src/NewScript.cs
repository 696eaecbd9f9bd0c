/*
 * Keeps the latest awakened instance in a static field, logging an error if one was already set.
 */
using UnityEngine;

public class NewScript : MonoBehaviour {

	public GameObject showButtonStartGame;

	public static NewScript me;

	void Awake()
	{
		if (me != null)
		{
			Debug.LogError("GameManager must be attached to one gameobject only!");
		}
		me = this;
	}

	public void HelloWorld() {
		Debug.Log("Hello World!");
	}
}
