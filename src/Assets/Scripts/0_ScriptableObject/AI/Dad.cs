/*
 * Keeps a Unity asset of per-level rows, each DadData holding level, quality, price increase,
 * speed, workers per second, boost, cost and global XP. The rows sit in dataArray next to two
 * hidden name strings, and OnEnable makes sure the array is not null once the asset loads.
 */
using UnityEngine;

[System.Serializable]
public class DadData
{
	[SerializeField]
	private int level;

	public int Level
	{
		get { return level; }
		set { level = value; }
	}

	[SerializeField]
	private float quality;

	public float Quality
	{
		get { return quality; }
		set { quality = value; }
	}

	[SerializeField]
	private float priceincrease;

	public float Priceincrease
	{
		get { return priceincrease; }
		set { priceincrease = value; }
	}

	[SerializeField]
	private double speed;

	public double Speed
	{
		get { return speed; }
		set { speed = value; }
	}

	[SerializeField]
	private float workerpersecond;

	public float Workerpersecond
	{
		get { return workerpersecond; }
		set { workerpersecond = value; }
	}

	[SerializeField]
	private int boost;

	public int Boost
	{
		get { return boost; }
		set { boost = value; }
	}

	/// <summary>
	/// Cost is a long, so values past the int ceiling of 2,147,483,647 still fit without overflow.
	/// </summary>
	[SerializeField]
	private long cost;

	public long Cost
	{
		get { return cost; }
		set { cost = value; }
	}

	[SerializeField]
	private int globalxp;

	public int Globalxp
	{
		get { return globalxp; }
		set { globalxp = value; }
	}

}

[System.Serializable]
public class Dad : ScriptableObject
{
	public DadData[] dataArray;
	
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
			dataArray = new DadData[0];
		}
	}
	
}
