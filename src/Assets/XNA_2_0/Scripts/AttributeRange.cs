using UnityEngine;

/// <summary>
/// Range of values an attribute takes in the first generation, and how it grows with each generation after
/// </summary>
[System.Serializable]
public class AttributeRange
{
	public float Min;								//< Lowest value in the first generation
	public float Max;								//< Highest value in the first generation
	public float PerGeneration;						//< Added to the value for each generation after the first
	
	/// <summary>
	/// Returns a random value of the range, stronger for later generations
	/// </summary>
	public float GetValue(int generation)
	{
		return Random.Range(Min, Max) + PerGeneration * (generation - 1);
	}
}
