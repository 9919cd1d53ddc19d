/// <summary>
/// A map pin's party: season, host pony and days from today (0 is today). A struct, so callers
/// change a copy and write it back to StoredPinData.
/// </summary>
public struct PinData
{
	public int Season;
	public string Pony;
	public int Day;
	public bool PinOpen;

	public PinData(int season, string pony, int day)
	{
		Season = season;
		Pony = pony;
		Day = day;
		PinOpen = false;
	}
}
