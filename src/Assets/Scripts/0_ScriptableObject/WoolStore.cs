/*
 * Holds a Unity asset of WoolStoreData rows, each with an integer level and wool amount plus an
 * array of price strings, kept in dataArray.
 */
using UnityEngine;

[System.Serializable]
public class WoolStoreData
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

	/// <summary>
	/// Prices are kept as strings, so numeric use needs parsing; the array starts empty for a new
	/// row.
	/// </summary>
	[SerializeField]
	private string[] price = new string[0];

	public string[] Price
	{
		get { return price; }
		set { price = value; }
	}

}

[System.Serializable]
public class WoolStore : ScriptableObject
{
	public WoolStoreData[] dataArray;
	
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
			dataArray = new WoolStoreData[0];
		}
	}
	
}
