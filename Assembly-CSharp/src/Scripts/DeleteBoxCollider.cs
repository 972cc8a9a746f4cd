/*
 * Removes the object's BoxCollider, checking once a second until one exists and then destroying it
 * once.
 */
using System.Collections;
using UnityEngine;

public class DeleteBoxCollider : MonoBehaviour {
	private IEnumerator DestoryCollider() {
		while(GetComponent<BoxCollider>() == null)
			yield return new WaitForSeconds(1f);

		Destroy(GetComponent<BoxCollider>());
	}

	private void Start()
	{
		StartCoroutine(DestoryCollider());
	}
}
