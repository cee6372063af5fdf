using UnityEngine;

public class Movments : MonoBehaviour {
	//Variables para singleton
	private static Movments instance;



	public Animation anim;
	public Animation animd;
	//Variables para saber si el personaje esta caminando corriendo o sentado para que el personaje no se mueva sin tocar ningun boton
	public static bool isRun;
	public static bool isWalk;
	public static bool isSitStand;


	//Variables para ver si el accelerometro esta activo
	public static bool activeJoyStick;
	public static bool stop;//Variable para detener el movimiento del personaje sin pasar por metodo null porque si no el  sonido 
	//empezaria a sonar de nuevo

	//Variables para tamaño de los botones
	private Rect smallWalkRect;
	private Rect bigWalkRect;

	private Rect smallRunRect;
	private Rect bigRunRect;

	private Rect smallSitRect;
	private Rect bigSitRect;

	private Rect WalkRect;
	private Rect RunRect;
	private Rect SitRect;

	//Aplicamos el estilo seleccionado en la barra de projecto

	public GUISkin skin;

	//Varibles para saber donde ha pulsado el movil
	private Vector2 touchPos;

	//Variable para la aparicion del gato en el trigger
	int sitCount;
	public float speed;
	public GameObject cat;
	public GameObject dog;
	//Metodo para recojer la variable estatica del singleton

	public static Movments Instance
	{
		get{return instance;}
	}
	void Awake()
	{
		// Each Awake overwrites the instance, so with several objects Instance returns the last
		// one awakened.
		instance = this;
	}
	
	// Use this for initialization
	void Start () {
		//Se guardan las animaciones en la variable anim
		anim = cat.gameObject.GetComponent<Animation>();
		animd = dog.gameObject.GetComponent<Animation>();
		sitCount=0;
		//Definimos los estados
		activeJoyStick = false;
		isRun = false;
		isWalk = false;
		isSitStand = true;



		smallWalkRect = new Rect (Screen.width * 0.02f ,Screen.height * 0.63f,Screen.width * 0.1f , Screen.width* 0.1f * 138f/135f);
		bigWalkRect = new Rect (Screen.width * 0.01f - 0.01f ,Screen.height * 0.62f-0.01f,Screen.width * 0.12f , Screen.width* 0.12f *138f/135f);
		smallSitRect = new Rect (Screen.width * 0.26f ,Screen.height * 0.63f,Screen.width * 0.1f , Screen.width* 0.1f * 138f/135f);
		bigSitRect = new Rect (Screen.width * 0.25f - 0.01f ,Screen.height * 0.62f-0.01f,Screen.width * 0.12f , Screen.width* 0.12f *138f/135f);
		smallRunRect = new Rect (Screen.width * 0.14f ,Screen.height * 0.63f,Screen.width * 0.1f , Screen.width* 0.1f * 138f/135f);
		// The big button is 12% of screen width against 10%, starting 1% of width further left and
		// 1% of height higher. On a 1080-wide screen that is 129.6 by about 132.5 pixels, against
		// 108 by about 110.4.
		bigRunRect = new Rect (Screen.width * 0.13f - 0.01f ,Screen.height * 0.62f-0.01f,Screen.width * 0.12f , Screen.width* 0.12f *138f/135f);
		
		stop=true;
		


	}
	public void run()
	{
		stop=false;
		//Ponemos el Parametro true en la variable isRun
		isWalk = false;
		
		isRun = true;
		
		isSitStand = false;
		// This moves one frame's worth of distance, so the method must be called every frame to
		// keep moving.
		transform.Translate (Vector3.forward * Time.deltaTime*speed);
		//Reproducimos la animacion correspondiente
		anim.CrossFade("Run Cat");
	}

	public void Stop()
	{
		stop = true;
		//Ponemos el Parametro false en la variable isRun
		isWalk = false;
		isRun = false;
		isSitStand = false;
		
		transform.Translate (Vector3.forward * Time.deltaTime*speed);
		//Reproducimos la animacion correspondiente
		anim.Play("Idle 2 Cat");
		
	}

	public void rund()
	{
		stop=false;
		//Ponemos el Parametro true en la variable isRun
		isWalk = false;
		
		isRun = true;
		
		isSitStand = false;
		transform.Translate (Vector3.forward * Time.deltaTime*speed);
		//Reproducimos la animacion correspondiente
		animd.CrossFade("Run Dog");
	}
	
	public void Stopd()
	{
		stop=true;
		//Ponemos el Parametro false en la variable isRun
		isWalk = false;
		isRun = false;
		isSitStand = false;
		
		transform.Translate (Vector3.forward * Time.deltaTime*speed);
		//Reproducimos la animacion correspondiente
		animd.CrossFade("Idle Dog");
	}

	// Update is called once per frame
	void Update () {

		// sitCount is only ever incremented, so the sit animation starts once per instance, on the
		// first frame the joystick is off.
		if(!activeJoyStick && sitCount ==0)
				{
					sitCount++;
					anim.CrossFade("sit down 2");
				}



	

		//Para el multijugador
		if(!GetComponent<NetworkView>().isMine)
			return;
		
		if(Input.GetKey("up"))
				{
		
				

						transform.Translate (Vector3.forward * Time.deltaTime * speed);
						anim.CrossFade ("Run Cat");
				}
		if(Input.GetKey("down"))
				{
		
				
						//Movimiento hacia adelante
						transform.Translate (Vector3.forward * Time.deltaTime*2f*speed);
						anim.CrossFade ("Run Cat");
				}

		// Touch input is processed only for the locally owned character.
		if(activeJoyStick && GetComponent<NetworkView>().isMine)
		{	
		//Accedemos a todos los toques que tenemos en el movil
		for(int i = 0; i<Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			//Guardamos los valores en una variable vector2
			touchPos = new Vector2(touch.position.x, Screen.height-touch.position.y);
			
			
			if(WalkRect.Contains(touchPos))
			{
				//Movimiento Hacia adelante
				transform.Translate(Vector3.forward * Time.deltaTime*speed);
				anim.CrossFade("Run Cat");
				animd.CrossFade("Run Dog");
				
				//Si se pulsa el boton se camina
				if(touch.phase == TouchPhase.Began)
				{
					stop=false;
					isWalk = true;
					isRun = false;
					isSitStand = false;
				}
				
				
				
				//Si se quita el dedo de encima no se camina
				else if(touch.phase == TouchPhase.Ended)
				{
					isWalk = false;
					stop=true;
					anim.CrossFade("Idle 2 Cat");
					animd.CrossFade("Idle Dog");
				}
				
				
				
				
				
			}
			else if(RunRect.Contains(touchPos))
			{
				//Movimiento hacia adelante y al doble de velocidad
				
				transform.Translate(Vector3.forward * Time.deltaTime*2 * speed);
				anim.CrossFade("Run Cat");
				animd.CrossFade("Run Dog");
				
				
				//Si se pulsa el boton se corre
				if(touch.phase == TouchPhase.Began)
				{
					isRun = true;
					isWalk = false;
					isSitStand = false;
					stop=false;
				}
				
				//Si se quita el dedo de encima se deja de correr
				
				else if(touch.phase == TouchPhase.Ended)
				{
					isRun = false;
					stop=true;
					//animacion de parado
					anim.CrossFade("Idle 2 Cat");
					animd.CrossFade("Idle Dog");
				}
				
			}
			else if(SitRect.Contains(touchPos))
			{
				
				anim.CrossFade ("sit down 2");
				
				
				if(touch.phase == TouchPhase.Began)
				{
					isSitStand = true;
					isWalk = false;
					isRun = false;
					stop=false;
					
				}
				
				else if(touch.phase == TouchPhase.Ended)
				{
					// Lifting the finger from sit sets stop but leaves isSitStand true.
					stop=true;
				}
				
				
				
			}
			
		}//fin del bucle for
		}//Fin del if he Joystick
	}
	//Metodo para editor de interfaz grafica
	void OnGUI()
	{
		if(activeJoyStick){
		// The rects reset to their small size on every GUI event and grow only while the pointer
		// is over the small one. Update tests touches against whatever OnGUI set last.
		WalkRect = smallWalkRect;
		//Para aumentar el area de deteccion por si se ha pulsado sin acertar
		if(smallWalkRect.Contains(Event.current.mousePosition))
			WalkRect = bigWalkRect;

		RunRect = smallRunRect;
		//Para aumentar el area de deteccion por si se ha pulsado sin acertar
		if(smallRunRect.Contains(Event.current.mousePosition))
			RunRect = bigRunRect;

		SitRect = smallSitRect;
		//Para aumentar el area de deteccion por si se ha pulsado sin acertar
		if(smallSitRect.Contains(Event.current.mousePosition))
			SitRect = bigSitRect;


		//Aplicamos estilo
		//Se aplican estilos para aplicar estilos indice array de estilos
		if(GUI.Button(WalkRect,string.Empty, skin.customStyles[0]))
		{
		}
		
		//Aplicamos estilp
		if(GUI.Button(RunRect,string.Empty, skin.customStyles[1]))
		{
		}
		
		if(GUI.Button(SitRect, string.Empty, skin.customStyles[2]))
		{
		}


		}//Fin del if he Joystick

	}
}
