/*
 * Holds a Unity asset of LevelsData rows, each pairing an integer level with a float XP amount, in
 * dataArray.
 */
using UnityEngine;

[System.Serializable]
public class LevelsData
{
	[SerializeField]
	private int level;

	public int Level
	{
		get { return level; }
		set { level = value; }
	}

	/// <summary>
	/// A float, so very large XP amounts keep only about seven significant digits.
	/// </summary>
	[SerializeField]
	private float xpneeded;

	public float Xpneeded
	{
		get { return xpneeded; }
		set { xpneeded = value; }
	}

}

[System.Serializable]
public class Levels : ScriptableObject
{
	public LevelsData[] dataArray;
	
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
			dataArray = new LevelsData[0];
		}
	}
	
}
