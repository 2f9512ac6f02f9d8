/*
 * Keeps a Unity asset whose dataArray lists RangesData rows: a string title and id, an integer
 * wool type, an unlock XP amount, a list of unlock condition strings and a description.
 */
using UnityEngine;

[System.Serializable]
public class RangesData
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
	private int wooltype;

	public int Wooltype
	{
		get { return wooltype; }
		set { wooltype = value; }
	}

	[SerializeField]
	private int unlockxp;

	public int Unlockxp
	{
		get { return unlockxp; }
		set { unlockxp = value; }
	}

	/// <summary>
	/// Set to an empty array so a new row does not return null here; zero entries is a valid state
	/// that readers should handle.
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
public class Ranges : ScriptableObject
{
	public RangesData[] dataArray;
	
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
			dataArray = new RangesData[0];
		}
	}
	
}
