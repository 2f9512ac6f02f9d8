/*
 * Holds a Unity asset of DecorationsData rows, each pairing a position and item number with a
 * name, an unlock_decoration number and a price array.
 */
using UnityEngine;

[System.Serializable]
public class DecorationsData
{
	[SerializeField]
	private int position;

	public int Position
	{
		get { return position; }
		set { position = value; }
	}

	[SerializeField]
	private int item;

	public int Item
	{
		get { return item; }
		set { item = value; }
	}

	[SerializeField]
	private string name;

	public string Name
	{
		get { return name; }
		set { name = value; }
	}

	[SerializeField]
	private int unlock_decoration;

	public int Unlock_decoration
	{
		get { return unlock_decoration; }
		set { unlock_decoration = value; }
	}

	/// <summary>
	/// Set to an empty array so a new row does not expose a null Price; readers should still check
	/// Length before indexing, since zero entries is valid.
	/// </summary>
	[SerializeField]
	private int[] price = new int[0];

	public int[] Price
	{
		get { return price; }
		set { price = value; }
	}

}

[System.Serializable]
public class Decorations : ScriptableObject
{
	public DecorationsData[] dataArray;
	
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
			dataArray = new DecorationsData[0];
		}
	}
	
}
