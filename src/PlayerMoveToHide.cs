/*
 * Moves a cat character with on-screen joystick input through a CharacterController while counting
 * down two timers shown in UI text. The main timer starts at 100 seconds, and reaching zero calls
 * the menu's win handler. The hide timer starts at 15 seconds; when it ends, the hide prompt is
 * turned off and forward speed is halved. Touching an object tagged "seeked" calls the lose
 * handler.
 */
using System.Collections . Generic;
using UnityEngine;
using UnityEngine . UI;
using CnControls ;
 
public class PlayerMoveToHide : MonoBehaviour {
 
 
	public float speed = 6.0f ;
	public float gravity = 20.0f ;
	Vector3 moveDirection = Vector3 . zero ;
	public float horiz ;
	public float vert ;
 
	public Animation anim ;
 
	public float timer ;
 
	public Text txt ;
 
	public float hiddenTimer ;
 
	public Text hidtimetxt ;
 
	bool sit = true ;
 
	public bool stop ;

	private static PlayerMoveToHide instance;
 
	public static PlayerMoveToHide Instance {
		get { return instance; }
	}
	private void Awake () {
		// The static reference holds whichever instance ran Awake last.
		instance = this;
	}


	public GameObject hideYourSelf ;
	public GameObject cat ;

	// Use this for initialization
	void Start () {
		anim = cat.gameObject.GetComponent<Animation > ();
 
		timer = 100.0f ;
		hiddenTimer = 15.0f ;
		Time . timeScale = 1.0f ;
		stop = true ;
 
		hideYourSelf.GetComponent<yooeffect2> ().enabled = true ;
		hideYourSelf.SetActive (true);
	}
	
	// Update is called once per frame
	void Update () {
 
		// These checks use the previous frame's input, because horiz and vert are only read
		// further down.
		if (horiz == 0 && vert <= 0.1) {
				
			anim.Play ("Idle 2 Cat");
 
		}
		if (vert == 0) {
 
			anim.Play ("Idle 2 Cat");
 
		}
 
		// The value is truncated before the decrement, so 99.7 seconds left shows as 99.
		int time = ( int )timer ;
		timer = timer - Time . deltaTime ;
		txt . text = time . ToString ();
 
		if (timer <= 0.0f) {
 
			timer = 0.0f ;

			MenuScript.Instance.YouWinInvoke ();

			Debug . Log ( "Time Less Than 0 so u win" );
 
		}
 
		if (hiddenTimer < 0.0f && sit) {
 
			sit = false ;
			hideYourSelf.SetActive (false);
		}
 
			int hiddenTime = ( int )hiddenTimer ;
			hiddenTimer = hiddenTimer - Time . deltaTime ;
			hidtimetxt . text = hiddenTime . ToString ();
 
			if (hiddenTimer <= 0.0f) {
				
				hiddenTimer = 0.0f ;
 
				stop = false ;

				hideYourSelf.SetActive (false);
 
			}
 
		CharacterController controller = GetComponent < CharacterController > ();
 
		horiz = CnInputManager . GetAxis ("Horizontal");
		vert = CnInputManager . GetAxis ("Vertical");
 
		if (controller . isGrounded) {
			// The direction is rebuilt only while grounded; in the air the last horizontal
			// velocity carries over and gravity keeps accumulating in y.
			moveDirection = new Vector3 (horiz, 0, vert);
			moveDirection = transform . TransformDirection ( moveDirection );
 
			// With speed 6, forward movement drops from 6 to 3 units per second once stop is
			// cleared; backward input is never scaled by speed.
			if (vert >= 0.0f && stop) {
 
				moveDirection *= speed ;
 
			}

			if (vert >= 0.0f && !stop) {
 
				moveDirection *= speed / 2.0f ; 
 
			}
 
			if (vert > 0.1) {
				
				anim.Play ("Run Cat");

			} 
 
			else if (vert == 0.0f) {
 
				anim.Play ("Idle 2 Cat");
 
			}
		}
 
		if (horiz != 0.0f) {
 
			// Both branches turn by horiz degrees per frame, unscaled by deltaTime, so horiz 0.5
			// turns half a degree each frame.
			if (horiz > 0.05 || vert > 0.15) {
 
				transform.Rotate (new Vector3 (0, horiz * 1.0f, 0));
 
			}
 
			else if (horiz < -0.05 || vert < -0.15) {
 
				transform.Rotate (new Vector3 (0, horiz * 1.0f, 0));
 
			}
		}

		// Apply gravity. Gravity is multiplied by deltaTime twice (once here, and once below
		// when the moveDirection is multiplied by deltaTime). This is because gravity should be applied
		// as an acceleration (ms^-2)
		moveDirection . y -= gravity * Time . deltaTime ;
 
		// Move the controller
		controller . Move ( moveDirection * Time . deltaTime );

	}
 
	void OnTriggerEnter ( Collider coll ) {
 
		if (coll . gameObject . tag == "seeked") {
			
			Debug . Log ( "Triggered so u lose" );
 
			MenuScript.Instance.YouLoseInvoke ();
 
		}
 
	}
 
}
