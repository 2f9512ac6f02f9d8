/*
 * Serializable save record pairing a design id with a station type and a works count.
 */
using Lorlara;

[System.Serializable]
public class SavedActiveDesign
{
    public string id;
    public StationType station;
    public int works;

    public SavedActiveDesign(string id, StationType station, int works)
    {
        this.id = id;
        this.station = station;
        this.works = works;
    }
}
