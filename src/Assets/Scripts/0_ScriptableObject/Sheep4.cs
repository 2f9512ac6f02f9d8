/*
 * Holds a Unity asset whose dataArray lists Sheep4Data rows of integer level, wool and cost with a
 * float array of grow times.
 */
using UnityEngine;

[System.Serializable]
public class Sheep4Data
{
	[SerializeField]
	private int level;

	public int Level
	{
		get { return level; }
		set { level = value; }
	}

	[SerializeField]
	private int wool;

	public int Wool
	{
		get { return wool; }
		set { wool = value; }
	}

	[SerializeField]
	private int cost;

	public int Cost
	{
		get { return cost; }
		set { cost = value; }
	}

	/// <summary>
	/// Starts as an empty array so a new row exposes no null Growtime; zero entries is a valid
	/// state for readers to handle.
	/// </summary>
	[SerializeField]
	private float[] growtime = new float[0];

	public float[] Growtime
	{
		get { return growtime; }
		set { growtime = value; }
	}

}

[System.Serializable]
public class Sheep4 : ScriptableObject
{
	public Sheep4Data[] dataArray;
	
	[HideInInspector]
	[SerializeField]
	public string SheetName = string.Empty;
	
	[HideInInspector]
	[SerializeField]
	public string WorksheetName = string.Empty;
	

	void OnEnable()
	{
		if (dataArray == null)
		{
			dataArray = new Sheep4Data[0];
		}
	}
	
}
