/*
 * Player racer controller for a circular tunnel. The racer is held on a ring around the tunnel
 * axis: steering moves it around that ring while a forward velocity change pushes it along z.
 * FixedUpdate does all per-step work: it recycles the tunnel, reads input, sets the orbit position
 * and roll, and runs jumps that shrink the ring radius. It also counts down boost, slow motion,
 * shield and the crash freeze. Collisions, triggers and the public Jump, EnableBoost, EnableShield
 * and EnableSlowMotion calls only set timers or flags that FixedUpdate later consumes, and stats
 * such as jumps, boosts and destroyed objects are counted along the way.
 */
using System;
using UnityEngine;

public class RacerBehaviour : Singleton<RacerBehaviour>
{
	private const float forceScale = 0.5f;
	public const float maxDistanceFromCenter = 8.5f;

	public Vector3 centerOfMass;
	private ParticleSystem[] engineParticles;
	public ParticleSystem collisionSparks;
	public ParticleSystem collisionFlash;
	public ParticleSystem collisionFlames;
	public ParticleSystem boostStarField;
	public ParticleSystem jumpPadParticles;
	public ParticleSystem fullScreenFlash;
	public ParticleSystem shieldParticleSystem;
	
	public Transform[] RacerModels;

	public CountDown countDown;

	private LineRenderer[] engineTrails;
	private Color lineColor;
	private Color exhaustColor;
	public FollowerCamera camera;
	private Vector2 screenSize;

	public float BoostTimeLeft;
	public float ShieldTimeLeft;
	public PowerUpButton leftPowerupButton;
	public PowerUpButton rightPowerupButton;
	public Shockwave shockwave;
	public DistanceLabel distanceLabel;

	private float airTime;
	private float jumpDuration;
	private float jumpNormalize;
	private float maximumJumpHeight = .8f;

	public float SlowmotionTimeLeft;
	private float slowmotionDuration;
	private float newTimeScale = 1;

	private float inputXAxis;

	/// <summary>
	/// Current ring radius: equal to maxDistanceFromCenter on the ground, smaller during a jump.
	/// </summary>
	private float currentDistanceFromCenter = maxDistanceFromCenter;
	private Vector3 offsetFromCenter;
	private Vector3 normalToPlane;
	private Vector3 idealPosition;

	private float zRotation;

	private float hoverBobIntensity = .2f;
	private float hoverBobTime;

	/// <summary>
	/// Sideways push around the ring, applied along the racer's right axis and damped by 10% each
	/// step.
	/// </summary>
	private float speedOnCircle = 0;

	private bool controlsFrozen = false;
	private bool vehicleDestroyed = false;
	private float freezeTimer;
	/// <summary>
	/// Seconds after Start during which steering input is ignored.
	/// </summary>
	private float initialDelay;
	
	public int ObjectsDestroyedWithShield;
	public int ObjectsDestroyed;
	public int JumpsTaken;
	public int BoostsTaken;
	public bool HasOnlySteeredLeft;
	public bool HasOnlySteeredRight;
	
	public float MaxTimeWithoutCollision;
	private float TimeWithoutCollision;

	public TrackNode tunnelRootNodeOne;
	public TrackNode tunnelRootNodeTwo;

	public float initialSpeed;
	private float speed;
	private float boost;
	
	public GUIText MoneyMultiplierLabel;
	
	#region Methods
	
	private void Start()
	{
		rigidbody.centerOfMass = centerOfMass;
		lineColor = exhaustColor = Color.white;
		screenSize = new Vector2(Screen.width, Screen.height);
		transform.localPosition += Vector3.down;
		Indestructible<AudioManager>.Instance.SwitchEngineSound(true);
		airTime = SlowmotionTimeLeft = BoostTimeLeft = 0;
		// Time scale and fixed step start from Settings; slow motion overrides both later.
		Time.timeScale = Indestructible<Settings>.Instance.DefaultTimeScale;
		Time.fixedDeltaTime = Indestructible<Settings>.Instance.DefaultFixedDeltaTime;

		// Every model and its children are hidden, then only the active racer from UserPurchases
		// is shown and its engine particles and trails are collected.
		foreach (Transform t in RacerModels)
		{
			t.renderer.enabled = false;
			for (int i = 0; i < t.childCount; i++)
			{
				t.GetChild(i).gameObject.SetActive(false);
			}	
		}

		RacerModels[UserPurchases.Values.ActiveRacer].renderer.enabled = true;
		for (int i = 0; i < RacerModels[UserPurchases.Values.ActiveRacer].childCount; i++)
		{
			RacerModels[UserPurchases.Values.ActiveRacer].GetChild(i).gameObject.SetActive(true);
			engineParticles = RacerModels[UserPurchases.Values.ActiveRacer].GetComponentsInChildren<ParticleSystem>();
			engineTrails = RacerModels[UserPurchases.Values.ActiveRacer].GetComponentsInChildren<LineRenderer>();
		}

		// A saved boost money multiplier of 0 is replaced with 2 and saved, so CoinDisplay does
		// not read a zero bonus during a boost.
		if (UserPurchases.Values.BoostMoneyMultiplier == 0)
		{
			UserPurchases.Values.BoostMoneyMultiplier = 2;
			UserPurchases.Save();
		}
		
		RacerModels[UserPurchases.Values.ActiveRacer].renderer.material.SetColor("_Color1", UserPurchases.GetColorForRacer(UserPurchases.Values.ActiveRacer, 0));
		RacerModels[UserPurchases.Values.ActiveRacer].renderer.material.SetColor("_Color2", UserPurchases.GetColorForRacer(UserPurchases.Values.ActiveRacer, 1));
		RacerModels[UserPurchases.Values.ActiveRacer].renderer.material.SetColor("_Color3", UserPurchases.GetColorForRacer(UserPurchases.Values.ActiveRacer, 2));

		// StartNewTube rebuilds the second tunnel half and moves the racer to z 50. The first
		// half's children are then hidden until FixedUpdate refills that half.
		StartNewTube();
		tunnelRootNodeOne.DeactivateAllChildren();

		speed = initialSpeed;
		vehicleDestroyed = controlsFrozen = false;
		ObjectsDestroyed = 0;
		ObjectsDestroyedWithShield = 0;
		JumpsTaken = 0;
		BoostsTaken = 0;
		HasOnlySteeredLeft = HasOnlySteeredRight = true;

		LoadingScreen.Singleton.Close();
		initialDelay = 1;
	}

	/// <summary>
	/// Crash end: stops steering, engine emission and trails, then starts a 2-second timer that
	/// FixedUpdate counts down before calling StopVehicle.
	/// </summary>
	public void FreezeControls()
	{
		controlsFrozen = true;
		engineParticles[0].enableEmission = false;
		engineParticles[1].enableEmission = false;
		engineTrails[0].enabled = false;
		engineTrails[1].enabled = false;
		collisionFlames.transform.position = transform.position;
		freezeTimer = 2;
		camera.Shake(2);
		InGameMenu.Instance.ShowGameOverScreen();
	}

	public void StopVehicle()
	{
		vehicleDestroyed = true;
		camera.Stop();
	}

	public void Reset()
	{
		Singleton<Effects>.Instance.ResetColorProgress();
		airTime = SlowmotionTimeLeft = BoostTimeLeft = 0;
		CountDown.Instance.Refill(100);
		Time.timeScale = Indestructible<Settings>.Instance.DefaultTimeScale;
		Time.fixedDeltaTime = Indestructible<Settings>.Instance.DefaultFixedDeltaTime;
		vehicleDestroyed = controlsFrozen = false;
	}
	
	/// <summary>
	/// Loops the track. The second half is reshuffled, the racer and camera jump back to z 50
	/// keeping their gap, and root one keeps its distance ahead. For example, a racer at 301 with
	/// the root at 350 ends with the root at 99.
	/// </summary>
	public void StartNewTube()
	{
		RecalculateSecondHalfOfTunnel();
		float distanceToOneRoot = tunnelRootNodeOne.transform.position.z - transform.position.z;
		Teleport(new Vector3(0,0, 50));
		distanceLabel.AddRepetition();
		tunnelRootNodeOne.transform.position = new Vector3(0,0, transform.position.z + distanceToOneRoot);
	}

	private void RecalculateFirstHalfOfTunnel()
	{
		tunnelRootNodeOne.DeactivateAllChildren();
		tunnelRootNodeOne.ActivateRandomChild();
	}

	private void RecalculateSecondHalfOfTunnel()
	{
		tunnelRootNodeTwo.DeactivateAllChildren();
		tunnelRootNodeTwo.ActivateRandomChild();
	}

	private void FixedUpdate()
	{
		if (initialDelay > 0)
		{
			initialDelay -= Time.fixedDeltaTime;
		}

		TimeWithoutCollision += Time.fixedDeltaTime;

		// Past z 300 the track loops. Past z 200, if the first half is still behind 200, it is
		// moved to z 300 and refilled so new content lies ahead.
		if (transform.position.z > 300) {
			StartNewTube();
		}
		
		if (transform.position.z > 200) {
			if (tunnelRootNodeOne.transform.position.z < 200) {
				tunnelRootNodeOne.transform.position = new Vector3(0, 0, 300);
				RecalculateFirstHalfOfTunnel();
			}
		}

		if (!vehicleDestroyed)
		{
			distanceLabel.SetDistance(transform.position.z);
		}

		if (Indestructible<Settings>.Instance.UseTiltControl && initialDelay <= 0)
		{
			// Tilt is offset by the calibration value and scaled by 3. The steer-direction flags
			// clear the first time the racer tilts each way.
			inputXAxis = (Input.acceleration.x + Indestructible<Settings>.Instance.CalibrationValue) * 3;
			if (HasOnlySteeredRight && inputXAxis < 0) 
			{
				HasOnlySteeredRight = false;
			}
			if (HasOnlySteeredLeft && inputXAxis > 0) 
			{
				HasOnlySteeredLeft = false;
			}
		}

		// Debug keys: Space boosts, A and D steer (overriding tilt for this step), M fires the
		// shockwave when available, and H applies a health penalty.
		if (Input.GetKey(KeyCode.Space))
		{
			EnableBoost(2);
		}

		if (Input.GetKey(KeyCode.A))
		{
			inputXAxis = -1.5f;
		}
		if (Input.GetKey(KeyCode.D))
		{
			inputXAxis = 1.5f;
		}

		if (Input.GetKey(KeyCode.M) && leftPowerupButton.visible) {
			TriggerShockwave();
		}

		if (Input.GetKey(KeyCode.H))
		{
			HealthDisplay.Instance.Penalty(10);
		}
		
		// The xy offset plus the sideways push is renormalised to radius 8.5, and the roll is
		// chosen so the racer's up faces the axis. For example, at the bottom of the tube the roll
		// is 360 (upright) and at the top it is 180.
		offsetFromCenter = transform.localPosition;
		offsetFromCenter.z = 0;
		offsetFromCenter += transform.right * speedOnCircle;
		offsetFromCenter = offsetFromCenter.normalized * maxDistanceFromCenter;
		normalToPlane = Vector3.Cross(Vector3.down, offsetFromCenter.normalized);
		zRotation = Vector3.Angle(Vector3.up, offsetFromCenter.normalized);
		zRotation = normalToPlane.z > 0 ? 180 - zRotation : 180 + zRotation;
		
		transform.localRotation = Quaternion.Euler(0,0,zRotation);
		
		if (!controlsFrozen) {
			// Steering scales with the time scale, but never below 0.2 so slow motion stays
			// steerable. It also scales with the current radius, so steering is weaker during a
			// jump.
			speedOnCircle += inputXAxis * 0.04f * Mathf.Max(Time.timeScale, 0.2f)
				* (currentDistanceFromCenter / maxDistanceFromCenter);
			speedOnCircle *= 0.9f;
		}
		else {
			// freezeTimer counts down from 2 to 0, then is set to MaxValue to mark that
			// StopVehicle has run once. The screen-flash chance rises as the timer drops below
			// 1.5, and flashes happen every step after the stop.
			if (freezeTimer == 0) {
				freezeTimer = float.MaxValue;
				StopVehicle();
			}
			else if (freezeTimer < float.MaxValue) {
				freezeTimer = Mathf.Max(freezeTimer - Time.deltaTime, 0);
			}
			collisionFlames.Emit(2);

			if (UnityEngine.Random.Range(0, 1.5f) > freezeTimer || freezeTimer == float.MaxValue) {
				fullScreenFlash.Emit(1);
			}
		}
			
		// Position is set directly on the ring, with a sine hover bob added to the radius and z
		// kept. Forward speed plus boost is then applied as a velocity change scaled by the time
		// scale.
		if (!vehicleDestroyed) {
			idealPosition = offsetFromCenter.normalized * (currentDistanceFromCenter
					+ hoverBobIntensity * Mathf.Sin(10 * hoverBobTime));
			idealPosition.z = transform.localPosition.z;

			transform.localPosition = idealPosition;

			rigidbody.AddRelativeForce(
				new Vector3(0, 0, (speed + boost) * Time.timeScale), ForceMode.VelocityChange);
		}
		else {
			collisionFlash.transform.position = transform.position
					+ new Vector3(UnityEngine.Random.Range(-.5f, .5f), 0, 0);
			collisionFlash.Emit(1);
		}

		// Bob amplitude decays by 0.2 per second down to 0.05; landing raises it to 0.4 through
		// HoverBob.
		hoverBobIntensity = Mathf.Max(hoverBobIntensity - Time.fixedDeltaTime * 0.2f, 0.05f);
		hoverBobTime += Time.fixedDeltaTime;

		if (Input.GetKeyDown(KeyCode.J)) {
			Jump(.8f);
		}
		// airTime counts down from a = 2.5/(speed+boost). The term -2t²+2at is 0 at both ends and
		// peaks at t = a/2 with value a²/2, which equals jumpNormalize, so the ratio runs 0 to 1
		// to 0. A 0.8 jump pulls the radius from 8.5 to 1.7 at the top.
		if (airTime > 0) {
			float distanceChange = -2 * Mathf.Pow(airTime, 2) + jumpDuration * airTime;
			distanceChange = distanceChange / jumpNormalize;
			currentDistanceFromCenter = maxDistanceFromCenter
				- maxDistanceFromCenter * maximumJumpHeight * distanceChange;
			airTime -= Time.fixedDeltaTime;

			if (airTime <= 0) {
				Indestructible<AudioManager>.Instance.PlaySFX(SFX.LandEffect);
				HoverBob(.4f);
			}
		}

		// The exhaust red channel is 1 - 1.5 × time left, reaching 1 only as the boost runs out.
		// Extra speed equals the seconds left, e.g. 2 at the start of a 2-second boost.
		if (BoostTimeLeft > 0) {
			exhaustColor.r = 1 - BoostTimeLeft * 1.5f;
			
			for (int i = 0; i < engineTrails.Length; i++) {
				engineTrails[i].SetColors(exhaustColor, exhaustColor);
			}
			
			BoostTimeLeft = Mathf.Max(0, BoostTimeLeft - Time.fixedDeltaTime);
			boost = BoostTimeLeft * 1;
			boostStarField.Emit((int)(500 * Time.fixedDeltaTime * (BoostTimeLeft)));
			CoinDisplay.Instance.EnableBoostBonus();
		}
		else {
			CoinDisplay.Instance.DisableBoostBonus();
		}

		// With duration d and time left s, the scale is (2/d)(s - d/2)² - (d/2 - 1), floored at
		// 0.1. For d = 3 this gives 1 at the start and end, and -0.5 at the middle, which the
		// floor lifts to 0.1.
		if (SlowmotionTimeLeft > 0) {
			newTimeScale = Mathf.Max(
				(2 / slowmotionDuration) * Mathf.Pow(
					SlowmotionTimeLeft - (0.5f * slowmotionDuration), 2) - (slowmotionDuration * 0.5f - 1), 0.1f);

			// After a crash the scale is held at 1.
			if (controlsFrozen)
				newTimeScale = 1;

			Time.timeScale = newTimeScale;
			// The fixed step follows the scale (0.02 at scale 1). Because both come from
			// newTimeScale, the countdown subtracts 0.02 per step at any scale.
			Time.fixedDeltaTime = newTimeScale * 0.02f;
			SlowmotionTimeLeft -= Time.fixedDeltaTime * (1 / Time.timeScale);
		}

		if (ShieldTimeLeft > 0) {
			ShieldTimeLeft -= Time.fixedDeltaTime;
		}
		
		// Engine particle size grows with forward speed, air time and boost.
		for (int i = 0; i < engineParticles.Length; i++) {
			engineParticles[i].startSize = rigidbody.velocity.z * 0.01f + airTime + BoostTimeLeft * 0.5f;
		}

		for (int i = 0; i < engineTrails.Length; i++){
			engineTrails[i].SetWidth(0.4f + UnityEngine.Random.Range(-0.01f, 0.01f) * 4,
					0.2f + UnityEngine.Random.Range(-0.01f, 0.01f) * 3);
		}

		// Input lasts one step only, so touch or keys must supply it again before the next
		// FixedUpdate.
		inputXAxis = 0;
		speed += Time.fixedDeltaTime * 0.01f;
	}
	
	private void HoverBob(float intensity)
	{
		hoverBobTime = 0;
		hoverBobIntensity = intensity;
	}

	/// <summary>
	/// Touch steering entry point. It is ignored during initialDelay, and the value holds only
	/// until the next FixedUpdate clears it.
	/// </summary>
	public void SetXAxisMovement(float movement)
	{
		if (initialDelay > 0) return;
		
		if (HasOnlySteeredRight && movement < 0) 
		{
			HasOnlySteeredRight = false;
		}
		if (HasOnlySteeredLeft && movement > 0) 
		{
			HasOnlySteeredLeft = false;
		}

		inputXAxis = movement;
	}

	public void TriggerShockwave () {
		shockwave.Fire();
		Indestructible<AudioManager>.Instance.PlaySFX(SFX.ShockwaveEffect);
		leftPowerupButton.Hide();
		rightPowerupButton.Hide();
		fullScreenFlash.Play();
	}

	public void Jump(float height)
	{
		JumpsTaken++;
		
		jumpPadParticles.Play();

		maximumJumpHeight = height;
		// Air time shrinks as speed rises, e.g. speed plus boost of 5 gives 0.5 s.
		airTime = 2.5f / (speed + boost);
		jumpDuration = airTime * 2;
		jumpNormalize = -2 * Mathf.Pow(airTime * .5f, 2) + jumpDuration * airTime * .5f;
		Indestructible<AudioManager>.Instance.PlaySFX(SFX.JumpEffect);
	}

	public void EnableSlowMotion(float durationInSeconds)
	{
		SlowmotionButton.Instance.EnableCooldown(durationInSeconds);
		camera.Shake(.3f);
		SlowmotionTimeLeft = durationInSeconds;
		slowmotionDuration = durationInSeconds;
		fullScreenFlash.Play();
	}

	private void OnCollisionEnter(Collision crash)
	{
		// The longest collision-free streak is updated before the streak restarts.
		MaxTimeWithoutCollision = Mathf.Max(MaxTimeWithoutCollision, TimeWithoutCollision);
		TimeWithoutCollision = 0;

		// position of the intersection
		Vector3 relativePoint = transform.position;
		relativePoint = (crash.contacts[0].point - transform.position).normalized * 2 + transform.position; 

		// Effects are placed at the racer, offset by the contact point projected onto its right
		// axis.
		relativePoint = transform.position + Vector3.Project(crash.contacts[0].point, transform.right);

		collisionFlames.transform.position = collisionSparks.transform.position =
			collisionFlash.transform.position = relativePoint;

		// A shielded hit counts as a destroyed object and costs no health. An unshielded hit
		// pushes the racer back, plays the effects, applies a penalty of 10, and grants a 0.6 s
		// shield so another hit within that time is absorbed.
		if (ShieldTimeLeft > 0) {
			Indestructible<AudioManager>.Instance.PlaySFX(SFX.ShieldAbsorbEffect);
			ObjectsDestroyedWithShield += 1;
			ObjectsDestroyed += 1;
			shieldParticleSystem.Play();
		}
		else {
			rigidbody.AddRelativeForce(Vector3.back * 100000);

			collisionFlash.Play();
			collisionSparks.Play();
			collisionFlames.Play();
			camera.Shake(.6f);

			EnableShield(.6f);
			HealthDisplay.Instance.Penalty(10);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Obstacle") {
			MaxTimeWithoutCollision = Mathf.Max(MaxTimeWithoutCollision, TimeWithoutCollision);
			TimeWithoutCollision = 0;

			// An obstacle with a rigidbody is turned into a solid collider, so later contact goes
			// through OnCollisionEnter.
			if (other.rigidbody != null) {
				other.collider.isTrigger = false;
			}
			else if (ShieldTimeLeft > 0) {
				Indestructible<AudioManager>.Instance.PlaySFX(SFX.ShieldAbsorbEffect);
				ObjectsDestroyedWithShield += 1;
				ObjectsDestroyed += 1;
				Singleton<Effects>.Instance.PlayFullScreenFlash();
				shieldParticleSystem.Play();
			}
			else {
				rigidbody.AddRelativeForce(Vector3.back * 100000);

				camera.Shake(.6f);
				
				collisionFlames.transform.position = collisionSparks.transform.position =
					collisionFlash.transform.position = transform.position + transform.forward;
				
				collisionFlash.Play();
				collisionSparks.Play();
				collisionFlames.Play();
				EnableShield(1);

				HealthDisplay.Instance.Penalty(20);
			}
		}
		else if (other.tag == "PowerUp") {
			leftPowerupButton.Show();
			rightPowerupButton.Show();
			other.gameObject.GetComponent<PowerUp>().Disable();
		}
	}
	
	public void EnableShield(float time)
	{
		Indestructible<AudioManager>.Instance.PlaySFX(SFX.ShieldEffect);
		ShieldEffect.Instance.Enable(time);
		ShieldTimeLeft = time;
	}

	public void EnableBoost(float time)
	{
		BoostsTaken++;
		
		BoostTimeLeft = time;
		camera.Shake(time * .4f);
		Indestructible<AudioManager>.Instance.PlaySFX(SFX.BoosterEffect);
	}

	/// <summary>
	/// Only z changes, and the camera keeps its z gap to the racer.
	/// </summary>
	public void Teleport(Vector3 position)
	{
		float distance = camera.transform.position.z - transform.position.z;
		transform.position = new Vector3(transform.position.x, transform.position.y, position.z);
		camera.transform.position =
			new Vector3(
				camera.transform.position.x,
				camera.transform.position.y, 
				transform.position.z + distance);
	}
	
	#endregion
 
}
