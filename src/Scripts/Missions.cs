/*
 * Picks three random missions for a race and reports whether each one is accomplished.
 * MissionTracker keeps a single instance across scenes and holds two parallel lists of check and
 * description functions. It draws three distinct pairs from them, each with a difficulty from 1 to
 * 3. Mission pairs those functions with its difficulty. The static checks read live counters from
 * the racer, the coin display and the distance label, and the descriptions build text from the
 * same difficulty.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionTracker : MonoBehaviour {
	public static MissionTracker Singleton;
	List<Mission> currentMissions = new List<Mission>();
	/// <summary>
	/// Index i in Implementations and Descriptions always refers to the same objective; both lists
	/// are filled and shrunk together.
	/// </summary>
	List<Mission.ObjectiveImplementation> Implementations = new List<Mission.ObjectiveImplementation>();
	List<Mission.ObjectiveDescription> Descriptions = new List<Mission.ObjectiveDescription>();

	void Awake(){
		// The first instance keeps itself across scene loads; later ones remove this component.
		if (Singleton == null)
		{
			DontDestroyOnLoad (this);
			Singleton = this;	
			GetAvailableImplementations();		
		}
		else if(Singleton != this)
		{
			Destroy(this);
			return;
		}
	}
	public void GetAvailableImplementations() {
		Implementations.Clear ();
		Descriptions.Clear ();
		Implementations.Add (Mission.HasCollectedNumberOfCoins);
		Descriptions.Add (Mission.HasCollectedNumberOfCoinsDescription);
		Implementations.Add (Mission.HasTravelledDistance);
		Descriptions.Add(Mission.HasTravelledDistanceDescription);
		Implementations.Add (Mission.HasDestroyedObjectsWithShield);
		Descriptions.Add(Mission.HasDestroyedObjectsWithShieldDescription);
		Implementations.Add (Mission.HasDestroyedObjects);
		Descriptions.Add(Mission.HasDestroyedObjectsDescription);
		Implementations.Add (Mission.HasTakenJumps);
		Descriptions.Add(Mission.HasTakenJumpsDescription);
		Implementations.Add (Mission.HasSteeredOnlyLeft);
		Descriptions.Add(Mission.HasSteeredOnlyLeftDescription);
		Implementations.Add (Mission.HasSteeredOnlyRight);
		Descriptions.Add(Mission.HasSteeredOnlyRightDescription);
		Implementations.Add (Mission.HasTakenBoosts);
		Descriptions.Add(Mission.HasTakenBoostsDescription);
		Implementations.Add (Mission.HasTravelledSecondsWithoutCollision);
		Descriptions.Add(Mission.HasTravelledSecondsWithoutCollisionDescription);
	}
	/// <summary>
	/// Refills the pools, because CreateMissions removes each objective it picks.
	/// </summary>
	public void ClearMissions(){
		currentMissions.Clear ();
		GetAvailableImplementations ();
	}

	public void CreateMissions() {
		// Removing each drawn pair keeps the three missions distinct. Each call uses up three of
		// the nine objectives, so a fourth call without ClearMissions has none left.
		for(int i = 0; i< 3;i++) {
			Mission mission = new Mission ();
			// Int Random.Range excludes the upper bound, giving difficulty 1, 2 or 3.
			mission.Difficulty = Random.Range (1, 4);
			int randomMissionIndex = Random.Range (0, Implementations.Count);
			mission.QueryIsAccomplished = Implementations[randomMissionIndex];
			Implementations.RemoveAt(randomMissionIndex);
			mission.QueryDescription = Descriptions[randomMissionIndex];
			Descriptions.RemoveAt(randomMissionIndex);
			currentMissions.Add (mission);
		}
	}
	/// <summary>
	/// After CreateMissions, index runs from 0 to 2.
	/// </summary>
	public string GetDescriptionOfMission(int index) {
		return currentMissions[index].QueryDescription(currentMissions[index].Difficulty);
	}
	public bool GetAccomplishedStateOfMission(int index) {
		return currentMissions[index].QueryIsAccomplished(currentMissions[index].Difficulty);
	}
	
	// Use this for initialization
	void Start () {		
	}
		
	// Update is called once per frame
	void Update () {	
	}
}

public struct Mission {
	public Texture Icon;
	public int Difficulty;
	public ObjectiveDescription QueryDescription;
	public ObjectiveImplementation QueryIsAccomplished;
	public delegate string ObjectiveDescription(int difficulty);
	public delegate bool ObjectiveImplementation(int difficulty);
	/// <summary>
	/// Difficulty 2 asks for between 1100$ and 2000$.
	/// </summary>
	public static string HasCollectedNumberOfCoinsDescription(int difficulty) {
		return "Collect between " + (difficulty * 550) + "$ and " + (difficulty*1000) + "$";
	}
	
	public static bool HasCollectedNumberOfCoins(int difficulty) 
	{
		// Both bounds are exclusive: exactly 1100 or 2000 coins at difficulty 2 does not count.
		return CoinDisplay.Instance.coinAmount > difficulty * 550 && CoinDisplay.Instance.coinAmount < difficulty * 1000;
	}
	
	public static string HasTravelledDistanceDescription(int difficulty)
	{
		return "Travel at least " + (difficulty * 5000) + "m and at maximum " + (difficulty * 8000) +"m";
	}
	
	public static bool HasTravelledDistance(int difficulty) 
	{
		// At difficulty 3 the distance must lie strictly between 15000 and 24000.
		return DistanceLabel.Instance.GetDistance() > difficulty * 5000 && DistanceLabel.Instance.GetDistance() < difficulty*8000;
	}
	
	public static string HasDestroyedObjectsWithShieldDescription(int difficulty)
	{
		return "Destroy at least " + (difficulty*10) +" objects with your shield";
	}
	
	public static bool HasDestroyedObjectsWithShield(int difficulty) 
	{
		// At difficulty 1, ten shield kills are enough.
		return Singleton<RacerBehaviour>.Instance.ObjectsDestroyedWithShield >= difficulty * 10;
	}
	
	public static string HasDestroyedObjectsDescription(int difficulty)
	{
		return "Collide with at least " + (difficulty*10) +" obstacles";
	}
	
	public static bool HasDestroyedObjects(int difficulty) 
	{
		return Singleton<RacerBehaviour>.Instance.ObjectsDestroyed >= difficulty*10;
	}
	
	public static string HasTakenJumpsDescription(int difficulty)
	{
		return "Use at least "+ (difficulty*4)+" jump-pads";
	}
	
	public static bool HasTakenJumps(int difficulty) 
	{
		return Singleton<RacerBehaviour>.Instance.JumpsTaken >= difficulty * 4;
	}
	
	public static string HasSteeredOnlyLeftDescription(int difficulty)
	{
		return "Steer only to the left until the race is over";
	}
	
	/// <summary>
	/// The two steering checks ignore difficulty.
	/// </summary>
	public static bool HasSteeredOnlyLeft(int difficulty) 
	{
		return Singleton<RacerBehaviour>.Instance.HasOnlySteeredLeft;
	}
	
	public static string HasSteeredOnlyRightDescription(int difficulty)
	{
		return "Steer only to the right until the race is over";
	}
	
	public static bool HasSteeredOnlyRight(int difficulty) 
	{
		return Singleton<RacerBehaviour>.Instance.HasOnlySteeredRight;
	}
	
	public static string HasTakenBoostsDescription(int difficulty)
	{
		return "Use at least "+ (difficulty*4)+" boost-pads";
	}
	
	public static bool HasTakenBoosts(int difficulty) 
	{
		return Singleton<RacerBehaviour>.Instance.BoostsTaken >= difficulty * 2;
	}
	
	public static string HasTravelledSecondsWithoutCollisionDescription(int difficulty)
	{
		return "Travel at least " +  (difficulty*10) + " seconds without hitting an obstacle.";
	}
	
	public static bool HasTravelledSecondsWithoutCollision(int difficulty) 
	{
		// Checks the longest collision-free stretch, for example at least 30 at difficulty 3.
		return Singleton<RacerBehaviour>.Instance.MaxTimeWithoutCollision>= difficulty * 10;
	}

}
