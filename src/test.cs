/*
 * Checks network access in an endless cycle of WWW requests to a fixed address, only printing the
 * result. After an error it waits 2 seconds, after a success 5; it then disposes the request and
 * starts a new coroutine.
 */
using UnityEngine;
using System.Collections;

public class test : MonoBehaviour {

	WWW www;
	void Start () {
		www = new WWW ("www.google.com");
		StartCoroutine (checkConniction ());
	}

	IEnumerator checkConniction(){
		yield return www;
		if (www.error != null) {
			print ("faild to connect to internet, trying after 2 seconds.");
			yield return new WaitForSeconds (2);
			www.Dispose ();
			www = new WWW ("www.google.com");
			StartCoroutine (checkConniction ());
		} else {
			print ("connected to internet");
			yield return new WaitForSeconds (5);
			www.Dispose ();
			www = new WWW ("www.google.com");
			StartCoroutine (checkConniction ());
		}
	}

}
