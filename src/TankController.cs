/*
 * Drives one tank on a one-unit grid: spawning, moving, firing, being hit and hiding in grass.
 * Each tank owns a marker under "TankDestinations" named after tankNumber. A move places that
 * marker on the target cell first, then after a short wait checks it against every other marker
 * and raycasts ahead, so a blocked tank bounces back to its own cell. isActive gates the move and
 * fire orders: it is cleared while a move tween runs and set again by OnMoveComplete, the spawn
 * fade-in or OnSetTransform with refresh. grassCounter decides whether the outline or the parts
 * are shown.
 */
using UnityEngine;
using System.Collections;

public class TankController : MonoBehaviour {
	public int tankNumber;

	/// <summary>
	/// Target cell and heading of the current or last move; tankPosition can differ from
	/// transform.position while a tween runs.
	/// </summary>
	private Vector3 tankPosition, tankRotation;

	private bool isTankDestroyed;
	private bool isActive;
	
	private GameplayManager gameplayManager;

	/// <summary>
	/// Number of grass triggers now overlapping the tank; above zero means it is in grass.
	/// </summary>
	private int grassCounter;
	private GameObject tankOutline, tankParts, tankDestination;
	private ParticleSystem tankExhaust, tankFire;

	private bool isEnemy;
		
	// Use this for initialization
	void Start () {
		// Needs a scene object named "GameplayManager" and children named TankOutline, TankParts,
		// TankExhaust and TankFire; if one is missing, this throws.
		gameplayManager = GameObject.Find ("GameplayManager").GetComponent<GameplayManager>();
		tankOutline = transform.Find ("TankOutline").gameObject;
		tankParts = transform.Find ("TankParts").gameObject;
		tankExhaust = transform.Find ("TankExhaust").gameObject.GetComponent<ParticleSystem>();
		tankExhaust.enableEmission = false;
		tankFire = transform.Find ("TankFire").gameObject.GetComponent<ParticleSystem>();

		// Outline colour tells the sides apart: one colour for tank 1, another for every other
		// number.
		if (tankNumber == 1){
			tankOutline.GetComponent<Renderer>().material.SetColor("_MainColor", new Color(0f, .19f, 1f));
		}else{
			tankOutline.GetComponent<Renderer>().material.SetColor("_MainColor", new Color(1f, .29f, .05f));
		}

		tankDestination = new GameObject ("TankDestination" + tankNumber);
		tankDestination.transform.parent = GameObject.Find ("TankDestinations").transform;
		// The marker is parked far off the board, so it matches no real cell until OnSetTransform
		// or a move places it.
		tankDestination.transform.position = new Vector3 (-100f, -100f, -100f);

		// Zero scale keeps the tank invisible until OnSpawn fades it in or OnSetTransform is
		// called with refresh.
		transform.localScale = Vector3.zero;

		iTween.Init (gameObject);
	}

	public bool IsInGrass(){
		if (grassCounter > 0){
			return true;
		}

		return false;
	}

	public void OnSpawn(){
		// The spawn effect prefab is set up with this transform and tankNumber; an enemy spawning
		// in grass shows only its outline.
		GameObject fx = (GameObject) Instantiate(Resources.Load ("SpawnFX", typeof(GameObject)));
		fx.GetComponent<SpawnFX>().OnSetupSpawnFX(transform, tankNumber);

		StartCoroutine(OnFadeIn());

		if (grassCounter > 0 && isEnemy){
			OnHide(true, false);
		}

		SoundManager.instance.PlaySpawn(transform.position);
	}

	public void OnSetEnemy(bool enemy){
		isEnemy = enemy;
	}

	/// <summary>
	/// Holds zero scale for 0.1 s, then each frame lerps the scale from its current value toward
	/// 0.98 with t = elapsed/0.6. Growth is fast early; the scale is then pinned to 0.98 and orders
	/// are accepted.
	/// </summary>
	IEnumerator OnFadeIn(){
		transform.localScale = Vector3.zero;
		yield return new WaitForSeconds(.1f);
		transform.localScale = Vector3.zero;

		float elapsedTime = 0;
		while (elapsedTime < .6f){
			transform.localScale = Vector3.one *  Mathf.Lerp (transform.localScale.x, .98f, elapsedTime/.6f);
			elapsedTime += Time.deltaTime;

			yield return null;
		}

		transform.localScale = new Vector3(.98f, .98f, .98f);
		isActive = true;
		isTankDestroyed = false;
	}


	/************************************ transform *********************************************/
	public void OnSetTransform(int position_x, int position_z, int rotation, bool refresh){
		// With refresh the tank is shown at full size and takes orders at once, skipping the
		// fade-in. The null check covers calls made before Start has created the marker.
		if (refresh){
			transform.localScale = new Vector3(.98f, .98f, .98f);
			isActive = true;
			isTankDestroyed = false;
		}

		tankPosition = new Vector3 (position_x, 0f, position_z);
		transform.position = tankPosition;

		if (tankDestination != null){
			tankDestination.transform.position = tankPosition;
		}

		tankRotation = new Vector3 (0f, rotation, 0f);
		transform.rotation = Quaternion.Euler(tankRotation);
	}

	public int[] OnGetTransform(){
		// Returns x, z and heading as ints truncated toward zero; e.g. position (3, 0, 5) facing
		// 90 gives {3, 5, 90}.
		return new int[] {(int)tankPosition.x, (int)tankPosition.z, (int)tankRotation.y};
	}


	/********************************* actions *************************************/
	public void OnMoveOrder(int iDirection){
		// Only one move runs at a time: isActive is cleared here and restored when the tween ends.
		// Directions 0 to 3 are -x, +x, +z and -z, with headings 270, 90, 0 and 180; any other
		// value keeps position and heading but still runs the move.
		if (isActive && !isTankDestroyed){
			isActive = false;

			if (iDirection == 0){
				tankPosition += new Vector3(-1f, 0f, 0f);
				tankRotation = new Vector3(0, 270f, 0);
			}else if (iDirection == 1){
				tankPosition += new Vector3(1f, 0f, 0f);
				tankRotation = new Vector3(0, 90, 0);
			}else if (iDirection == 2){
				tankPosition += new Vector3(0f, 0f, 1f);
				tankRotation = new Vector3(0, 0, 0);
			}else if (iDirection == 3){
				tankPosition += new Vector3(0f, 0f, -1f);
				tankRotation = new Vector3(0, 180f, 0);
			}

			// The marker is set before the check, so other tanks moving in the same step see this
			// cell as claimed.
			tankDestination.transform.position = tankPosition;
			StartCoroutine(OnMoveExecute());
		}
	}

	IEnumerator OnMoveExecute(){
		// The short wait lets markers of other tanks ordered at the same time be placed before the
		// comparison.
		yield return new WaitForSeconds (0.02f);

		bool isMyPlaceFree = true;

		GameObject tankDestinations = GameObject.Find ("TankDestinations");
		for (int i = 0; i < tankDestinations.transform.childCount; i++){
			GameObject otherDestination = tankDestinations.transform.GetChild(i).gameObject;

			// Skips this tank's own marker by name; any other marker under 0.5 units away sits on
			// the same grid cell, so both claimants are refused.
			if (string.Compare(otherDestination.name, "TankDestination" + tankNumber) != 0){
				if (Vector3.Distance(tankDestination.transform.position, otherDestination.transform.position) < 0.5f){
					isMyPlaceFree = false;
				}
			}
		}

		Vector3 tankDirection = (tankPosition - transform.position).normalized;
		RaycastHit hit;
		// The ray starts slightly above the ground and reaches 0.9 units, into the target cell, to
		// catch walls, bricks or a player there.
		if (Physics.Raycast (transform.position + Vector3.up * 0.12f, tankDirection, out hit, 0.9f)){
			if (hit.collider.CompareTag ("Walls") || hit.collider.CompareTag ("Player") || hit.collider.CompareTag ("Bricks")){
				isMyPlaceFree = false;
			}
		}

		// A refused move targets the current cell: the tank nudges a quarter cell forward and back
		// along a two-point path with a smaller tilt. Both branches end in OnMoveComplete after
		// 0.6 seconds.
		if (!isMyPlaceFree){
			tankPosition = transform.position;

			Vector3[] crashPath = new Vector3[2];
			crashPath[0] = transform.position + tankDirection * .25f;
			crashPath[1] = tankPosition;

			iTween.RotateTo(gameObject, iTween.Hash("x", -3f, "y", tankRotation.y, "time", .5f, "easetype", iTween.EaseType.easeOutCubic));

			iTween.MoveTo(gameObject, iTween.Hash("path", crashPath, "time", .6f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete","OnMoveComplete"));
		}else{
			iTween.RotateTo(gameObject, iTween.Hash("x", -6f, "y", tankRotation.y, "time", .5f, "easetype", iTween.EaseType.easeOutCubic));
			iTween.MoveTo(gameObject, iTween.Hash("position", tankPosition, "time", .6f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete","OnMoveComplete"));
		}

		// Exhaust and engine sound are skipped while in grass.
		if (grassCounter == 0){
			tankExhaust.enableEmission = true;
			SoundManager.instance.PlayTankRide(transform.position);
		}
	}

	void OnMoveComplete(){
		// Snaps tank and marker exactly onto the target cell, keeps the current tilt, then eases
		// the tilt back to zero.
		transform.position = tankDestination.transform.position = tankPosition;
		transform.rotation = Quaternion.Euler(transform.eulerAngles.x, tankRotation.y, transform.eulerAngles.z);
		iTween.RotateTo(gameObject, iTween.Hash("x", 0f, "time", .35f, "easetype", iTween.EaseType.easeOutSine));

		if (!isTankDestroyed){
			isActive = true;
		}

		// An enemy still showing its outline in grass, for example after spawning or firing there,
		// hides completely once its move ends.
		if (grassCounter > 0 && isEnemy && tankOutline.activeSelf){
			OnHide(false, false);
		}

		tankExhaust.enableEmission = false;
	}

	void OnFireOrder(){
		if (isActive && !isTankDestroyed){
			// Loads a per-tank prefab named "Bullet" plus tankNumber from Resources and places it
			// 0.28 up and 0.6 ahead; its forward is set opposite the tank's.
			GameObject bullet = (GameObject) Instantiate(Resources.Load ("Bullet" + tankNumber, typeof(GameObject)));
			bullet.transform.position = transform.position + Vector3.up * 0.28f + transform.forward * 0.6f;
			bullet.transform.forward = -transform.forward;

			OnFireAnimation(0);

			// Firing from grass shows an enemy's outline while its parts stay hidden.
			if (grassCounter > 0 && isEnemy){
				OnHide(true, false);
			}

			SoundManager.instance.PlayFireNormal(transform.position);
		}
	}

	void OnFireRocketOrder(){
		if (isActive && !isTankDestroyed){
			// Same steps as OnFireOrder, but with the "Rocket" prefab and the rocket sound.
			GameObject rocket = (GameObject) Instantiate(Resources.Load ("Rocket" + tankNumber, typeof(GameObject)));
			rocket.transform.position = transform.position + Vector3.up * 0.28f + transform.forward * 0.6f;
			rocket.transform.forward = -transform.forward;

			OnFireAnimation(0);
			
			if (grassCounter > 0 && isEnemy){
				OnHide(true, false);
			}

			SoundManager.instance.PlayFireRocket(transform.position);
		}
	}

	void OnFireAnimation(int state){
		// State 0 plays the muzzle effect and tilts to -8 degrees on x. The tween's oncomplete
		// calls this method again with 1, which eases the tilt to zero with an overshoot.
		if (state == 0){
			tankFire.Play ();

			iTween.RotateTo(gameObject, iTween.Hash("x", -8f, "time", .15f, "oncomplete","OnFireAnimation",
			                                        "oncompleteparams", 1, "easetype", iTween.EaseType.easeOutSine));
		}else{
			iTween.RotateTo(gameObject, iTween.Hash("x", 0f, "time", .35f, "easetype", iTween.EaseType.easeOutBack));
		}
	}

	/************************************ experience ***************************************/
	public void OnBulletHit(Vector3 hitPosition, int score){
		// Runs once per tank. A hit in grass scores 10 more, so 100 becomes 110. The marker is
		// destroyed so the cell no longer blocks other tanks, and tweens are stopped.
		// Destroy(this) removes only this component and leaves the GameObject.
		if (!isTankDestroyed){
			if (grassCounter > 0){
				score += 10;
			}
			
			gameplayManager.OnAddScore(tankNumber, score, tankPosition);

			isTankDestroyed = true;
			// Shows the parts fully and hides the outline at once, with no fade.
			OnResetTankRendering ();
		
			Destroy (tankDestination);
			isActive = false;
			gameplayManager.OnTankDestroyed(tankNumber);
			SoundManager.instance.PlayTankHit(transform.position);

			iTween.Stop(gameObject);
			tankExhaust.enableEmission = false;

			Destroy(this);
		}
	}

	void OnHide(bool outlineActive, bool partsActive){
		// Both fades are started by name so they can be stopped by name. This cancels any running
		// fade before new ones start for outline and parts. True fades an element in and keeps it
		// active; false fades it out and then deactivates it.
		StopCoroutine("OnHideFadeOut");
		StopCoroutine("OnHideFadeIn");

		if (outlineActive){
			StartCoroutine("OnHideFadeIn", tankOutline);
		}else{
			StartCoroutine("OnHideFadeOut", tankOutline);
		}

		if (partsActive){
			StartCoroutine("OnHideFadeIn", tankParts);
		}else{
			StartCoroutine("OnHideFadeOut", tankParts);
		}
	}

	/// <summary>
	/// _Alpha climbs from 0 to 1 over half a second (0.5 after 0.25 s), is pinned to exactly 1, and
	/// then the element is deactivated.
	/// </summary>
	IEnumerator OnHideFadeOut(GameObject tankElement){
		float fadingTime = 0;

		Material[] elementMaterials;
		// An element with children uses one material from each child's MeshRenderer; otherwise its
		// own renderer's materials are used.
		if (tankElement.transform.childCount > 0){
			elementMaterials = new Material[tankElement.transform.childCount];
			for (int i = 0; i < tankElement.transform.childCount; i++){
				elementMaterials[i] = tankElement.transform.GetChild(i).GetComponent<MeshRenderer>().material;
			}
		}else{
			elementMaterials = tankElement.GetComponent<MeshRenderer>().materials;
		}

		while (fadingTime < .5f){
			fadingTime += Time.deltaTime;

			for (int i = 0; i < elementMaterials.Length; i++){
				elementMaterials[i].SetFloat("_Alpha", fadingTime * 2f);
			}

			yield return null;
		}

		for (int i = 0; i < elementMaterials.Length; i++){
			elementMaterials[i].SetFloat("_Alpha", 1.0f);
		}

		tankElement.SetActive(false);
	}

	IEnumerator OnHideFadeIn(GameObject tankElement){
		// Activated first so the fade can be seen; _Alpha then drops from 1 to 0 over half a
		// second and ends at exactly 0.
		tankElement.SetActive (true);

		float fadingTime = .5f;

		Material[] elementMaterials;
		if (tankElement.transform.childCount > 0){
			elementMaterials = new Material[tankElement.transform.childCount];
			for (int i = 0; i < tankElement.transform.childCount; i++){
				elementMaterials[i] = tankElement.transform.GetChild(i).GetComponent<MeshRenderer>().material;
			}
		}else{
			elementMaterials = tankElement.GetComponent<MeshRenderer>().materials;
		}

		while (fadingTime > 0){
			fadingTime -= Time.deltaTime;

			for (int i = 0; i < elementMaterials.Length; i++){
				elementMaterials[i].SetFloat("_Alpha", fadingTime * 2f);
			}

			yield return null;
		}

		for (int i = 0; i < elementMaterials.Length; i++){
			elementMaterials[i].SetFloat("_Alpha", 0f);
		}
	}

	void OnResetTankRendering(){
		// Sets every part's _Alpha to 0, the same end state as OnHideFadeIn, so the parts are
		// fully shown.
		Material[] tank = new Material[tankParts.transform.childCount];
		for (int i = 0; i < tankParts.transform.childCount; i++){
			tank[i] = tankParts.transform.GetChild(i).GetComponent<MeshRenderer>().material;
		}
		for (int i = 0; i < tank.Length; i++){
			tank[i].SetFloat("_Alpha", 0f);
		}
		
		tankParts.SetActive (true);

		tankOutline.GetComponent<MeshRenderer>().material.SetFloat("_Alpha", 0f);
		tankOutline.SetActive (false);
	}
	
	/************************************ grass ***********************************************/
	void OnTriggerEnter(Collider other){
		if (other.CompareTag("Grass")){
			// Only the first overlapping grass trigger reacts, and only the last exit reveals, so
			// passing between touching bushes keeps the hidden state. A non-enemy tank, or one
			// still small from spawning, shows its outline; a full-size enemy hides entirely. Full
			// scale has magnitude about 1.7, so below 0.6 means early in the fade-in.
			if (grassCounter == 0){
				if (!isEnemy || transform.localScale.magnitude < 0.6f){
					OnHide(true, false);
				}else{
					OnHide (false, false);
				}
				SoundManager.instance.PlayBushHit(transform.position);
			}

			grassCounter++;
		}
	}
	
	void OnTriggerExit(Collider other){
		if (other.CompareTag("Grass")){
			// Leaving the last grass shows the parts and hides the outline.
			grassCounter--;
			if (grassCounter == 0){
				OnHide(false, true);
				SoundManager.instance.PlayBushHit(transform.position);
			}
		}
	}
}
