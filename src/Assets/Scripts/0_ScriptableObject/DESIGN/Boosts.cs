/*
 * Keeps a Unity asset of BoostsData rows, each giving a boost a title, a string id, speed and
 * quality values, a time of effect, a weighting and an integer price. The rows sit in dataArray,
 * and OnEnable keeps that array from being null.
 */
using UnityEngine;

[System.Serializable]
public class BoostsData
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
	private float speed;

	public float Speed
	{
		get { return speed; }
		set { speed = value; }
	}

	[SerializeField]
	private float quality;

	public float Quality
	{
		get { return quality; }
		set { quality = value; }
	}

	[SerializeField]
	private float timeofeffect;

	public float Timeofeffect
	{
		get { return timeofeffect; }
		set { timeofeffect = value; }
	}

	/// <summary>
	/// Weighting is stored as a string, not a number, so any numeric use needs parsing by the
	/// reader.
	/// </summary>
	[SerializeField]
	private string weighting;

	public string Weighting
	{
		get { return weighting; }
		set { weighting = value; }
	}

	[SerializeField]
	private int price;

	public int Price
	{
		get { return price; }
		set { price = value; }
	}

}

[System.Serializable]
public class Boosts : ScriptableObject
{
	public BoostsData[] dataArray;
	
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
			dataArray = new BoostsData[0];
		}
	}
	
}
