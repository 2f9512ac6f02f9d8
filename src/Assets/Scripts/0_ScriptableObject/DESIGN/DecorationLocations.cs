/*
 * Defines a Unity asset whose dataArray lists DecorationLocationsData rows: an integer id, a name,
 * an unlock item string, a cost array and an unlock time.
 */
using UnityEngine;

[System.Serializable]
public class DecorationLocationsData
{
	[SerializeField]
	private int id;

	public int Id
	{
		get { return id; }
		set { id = value; }
	}

	[SerializeField]
	private string name;

	public string Name
	{
		get { return name; }
		set { name = value; }
	}

	[SerializeField]
	private string unlockitem;

	public string Unlockitem
	{
		get { return unlockitem; }
		set { unlockitem = value; }
	}

	/// <summary>
	/// Starts as an empty array so a row created in code has no null Cost; its length comes from
	/// the data, not from this declaration.
	/// </summary>
	[SerializeField]
	private int[] cost = new int[0];

	public int[] Cost
	{
		get { return cost; }
		set { cost = value; }
	}

	[SerializeField]
	private float unlock_time;

	public float Unlock_time
	{
		get { return unlock_time; }
		set { unlock_time = value; }
	}

}

[System.Serializable]
public class DecorationLocations : ScriptableObject
{
	public DecorationLocationsData[] dataArray;
	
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
			dataArray = new DecorationLocationsData[0];
		}
	}
	
}
