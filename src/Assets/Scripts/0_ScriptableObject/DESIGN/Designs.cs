/*
 * Stores a Unity asset listing DesignsData rows in dataArray. Each row has a string title and id,
 * an integer range, research cost and taps, wool cost, station taps, sell price, XP values for
 * unlock, research and sale, a list of unlock condition strings and a description. OnEnable
 * replaces a null dataArray with an empty one when the asset loads.
 */
using UnityEngine;

[System.Serializable]
public class DesignsData
{
	[SerializeField]
	private string title;

	public string Title
	{
		get { return title; }
		set { title = value; }
	}

	[SerializeField]
	private string id;

	public string Id
	{
		get { return id; }
		set { id = value; }
	}

	[SerializeField]
	private int range;

	public int Range
	{
		get { return range; }
		set { range = value; }
	}

	[SerializeField]
	private int researchcost;

	public int Researchcost
	{
		get { return researchcost; }
		set { researchcost = value; }
	}

	[SerializeField]
	private int researchtaps;

	public int Researchtaps
	{
		get { return researchtaps; }
		set { researchtaps = value; }
	}

	[SerializeField]
	private int woolcost;

	public int Woolcost
	{
		get { return woolcost; }
		set { woolcost = value; }
	}

	[SerializeField]
	private int stationtaps;

	public int Stationtaps
	{
		get { return stationtaps; }
		set { stationtaps = value; }
	}

	[SerializeField]
	private int sellprice;

	public int Sellprice
	{
		get { return sellprice; }
		set { sellprice = value; }
	}

	[SerializeField]
	private int unlockxp;

	public int Unlockxp
	{
		get { return unlockxp; }
		set { unlockxp = value; }
	}

	[SerializeField]
	private int researchxp;

	public int Researchxp
	{
		get { return researchxp; }
		set { researchxp = value; }
	}

	[SerializeField]
	private int sellxp;

	public int Sellxp
	{
		get { return sellxp; }
		set { sellxp = value; }
	}

	/// <summary>
	/// Starts empty so a row built in code has a non-null list; an empty array means no conditions
	/// are recorded, and the strings are kept as plain text with no parsing here.
	/// </summary>
	[SerializeField]
	private string[] unlockconditions = new string[0];

	public string[] Unlockconditions
	{
		get { return unlockconditions; }
		set { unlockconditions = value; }
	}

	[SerializeField]
	private string description;

	public string Description
	{
		get { return description; }
		set { description = value; }
	}

}

[System.Serializable]
public class Designs : ScriptableObject
{
	public DesignsData[] dataArray;
	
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
			dataArray = new DesignsData[0];
		}
	}
	
}
