/*
 * Holds the player's saved progress and purchases in one static instance, Values, whose public
 * fields go to and from purchases.xml through Serializer. The static constructor loads the file on
 * first use of the class, and a missing or unreadable file is replaced by starting values.
 * SetColorAvailable and SetColorForRacer save right after a change; code that edits Values fields
 * directly has to call Save itself.
 */
using System;
using UnityEngine;

public class UserPurchases
{
    static UserPurchases()
    {
        // Static field initializers run before this body, so filename is already set when Load
        // runs.
        Load();
    }
    static string filename = "purchases.xml";
    public static UserPurchases Values;
   
    public float SlowMotionLeftInSeconds = 0;
    public float BoostLeftInSeconds = 0;
    public float ShieldLeftInSeconds = 0;
    public float BoostMoneyMultiplier = 0;
    public int PlayerMoney = 0;
    public int Badges = 0;
    public float MaxHealthValue = 0;
    public int MaxTravelledDistance = 0;
    public String PlayerName;
    
    public int ActiveRacer = 1;

    public int[] ActiveColors = new int[2];//32 bits*2 = 64 possiblities

    public Color[] RacerOneColors = new Color[3];
    public Color[] RacerTwoColors = new Color[3];
    public Color[] RacerThreeColors = new Color[3];
    

    /// <summary>
    /// XmlSerializer needs a public parameterless constructor to create instances while reading.
    /// </summary>
    public UserPurchases()
    {

    }
    /// <summary>
    /// The word is colorIndex / 32, and C# masks an int shift count to its low 5 bits, so the bit
    /// is colorIndex % 32: index 33 tests bit 1 of ActiveColors[1]. Indexes from 64 up fall outside
    /// the array and throw.
    /// </summary>
    public bool IsColorAvailable(int colorIndex)
    {
        return ((ActiveColors[Mathf.FloorToInt(colorIndex / 32)] & (1 << colorIndex)) >0);
    }
    /// <summary>
    /// Sets or clears the same bit IsColorAvailable reads, then saves at once.
    /// </summary>
    public void SetColorAvailable(int colorIndex, bool isAvailable)
    {
        if(isAvailable){
             ActiveColors[Mathf.FloorToInt(colorIndex / 32)] = ActiveColors[Mathf.FloorToInt(colorIndex / 32)] |(1 << colorIndex);
        }
        else{
            ActiveColors[Mathf.FloorToInt(colorIndex / 32)] = ActiveColors[Mathf.FloorToInt(colorIndex / 32)] & ~(1 << colorIndex);
        }
        Save();
    }
    /// <summary>
    /// racerIndex 0 to 2 selects a racer's three-color array; any other racer index changes nothing
    /// but still saves.
    /// </summary>
    public static void SetColorForRacer(int racerIndex, int ColorIndex, Color newColor)
    {
        switch (racerIndex)
        {
            case 0:
                {
                    Values.RacerOneColors[ColorIndex] = newColor;
                }
                break;
            case 1:
                {
                    Values.RacerTwoColors[ColorIndex] = newColor;

                }
                break;
            case 2:
                {
                    Values.RacerThreeColors[ColorIndex] = newColor;

                } break;
        }
        Save();
    }

    /// <summary>
    /// Returns white for any racer index outside 0 to 2.
    /// </summary>
    public static Color GetColorForRacer(int racerIndex, int colorIndex)
    {
        switch (racerIndex)
        {
            case 0:
                {
                   return Values.RacerOneColors[colorIndex];
                }
            case 1:
                {
                   return Values.RacerTwoColors[colorIndex];

                }
            case 2:
                {
                    return Values.RacerThreeColors[colorIndex];

                }
        }
        return Color.white;
    }

	private static void SetDefaultColors()
	{
		Values.RacerThreeColors[0] = new Color(220 / 255f, 0, 0, 0);
		Values.RacerThreeColors[1] = new Color(51 / 255f, 49 / 255f, 50 / 255f, 0);
		Values.RacerThreeColors[2] = new Color(185 / 255f, 167 / 255f, 70 / 255f, 0);
		
		Values.RacerTwoColors[0] = new Color(220 / 255f, 0, 0, 0);
		Values.RacerTwoColors[1] = new Color(51 / 255f, 49 / 255f, 50 / 255f, 0);
		Values.RacerTwoColors[2] = new Color(185 / 255f, 167 / 255f, 70 / 255f, 0);
		
		Values.RacerOneColors[0] = new Color(220 / 255f, 0, 0, 0);
		Values.RacerOneColors[1] = new Color(51 / 255f, 49 / 255f, 50 / 255f, 0);
		Values.RacerOneColors[2] = new Color(185 / 255f, 167 / 255f, 70 / 255f, 0);
	}

	private static void SetDefaultRacer()
	{
		Values.ActiveRacer = 2;
	}
	
	public static void Load()
    {
		// Any read failure, including the missing file on first run, lands in the catch: defaults
		// are built and written once, then starting charges, health, multiplier and four unlocked
		// colors are set; each SetColorAvailable call saves, so the file ends up holding these
		// values too.
		try
		{
			Values = Serializer<UserPurchases>.Deserialize(filename);
		}
		catch {
			Values = new UserPurchases();
			SetDefaultRacer();
			SetDefaultColors();
			Serializer<UserPurchases>.Serialize(filename, Values);
			
			
			Values.Badges = 0;
			Values.ShieldLeftInSeconds = 24;
			Values.SlowMotionLeftInSeconds = 18;
			Values.MaxHealthValue = 100;
			Values.BoostMoneyMultiplier = 2;
			Values.SetColorAvailable(0, true);
			Values.SetColorAvailable(1, true);
			Values.SetColorAvailable(2, true);
			Values.SetColorAvailable(3, true);
		}
    }

    public static void Save()
    {
        Serializer<UserPurchases>.Serialize(filename, Values);
    }

}
