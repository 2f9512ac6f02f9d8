/*
 * Defines a Unity asset of ItemsData rows, each with an integer level, an integer quality and a
 * float price increase, kept in dataArray.
 */
using UnityEngine;

[System.Serializable]
public class ItemsData
{
	[SerializeField]
	private int level;

	public int Level
	{
		get { return level; }
		set { level = value; }
	}

	/// <summary>
	/// Quality is an int in this row type, so it holds whole numbers only.
	/// </summary>
	[SerializeField]
	private int quality;

	public int Quality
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

}

[System.Serializable]
public class Items : ScriptableObject
{
	public ItemsData[] dataArray;
	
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
			dataArray = new ItemsData[0];
		}
	}
	
}
