/*
 * Defines a Unity asset whose dataArray lists TapPowerData rows, each with an unlock string, an
 * integer Multipler value and an integer cost.
 */
using UnityEngine;

[System.Serializable]
public class TapPowerData
{
	[SerializeField]
	private string unlock;

	public string Unlock
	{
		get { return unlock; }
		set { unlock = value; }
	}

	[SerializeField]
	private int multipler;

	public int Multipler
	{
		get { return multipler; }
		set { multipler = value; }
	}

	[SerializeField]
	private int cost;

	public int Cost
	{
		get { return cost; }
		set { cost = value; }
	}

}

[System.Serializable]
public class TapPower : ScriptableObject
{
	public TapPowerData[] dataArray;
	
	[HideInInspector]
	[SerializeField]
	public string SheetName = string.Empty;
	
	[HideInInspector]
	[SerializeField]
	public string WorksheetName = string.Empty;
	

	/// <summary>
	/// Runs when the asset loads and swaps a null dataArray for an empty one.
	/// </summary>
	void OnEnable()
	{
		if (dataArray == null)
		{
			dataArray = new TapPowerData[0];
		}
	}
	
}
