/// <summary>
/// A party invite from the mail: the season, the date it is for (short date string) and the host
/// pony. The day name is passed in but not kept, as nothing reads it.
/// </summary>
public class InviteData
{
	public int Season;
	public string Date;
	public string Pony;

	public InviteData(int season, string date, string day, string pony)
	{
		Season = season;
		Date = date;
		Pony = pony;
	}
}
