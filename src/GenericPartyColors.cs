/// <summary>
/// The colour groups a generic party takes on for one pony.
/// </summary>
[System.Serializable]
public class GenericPartyColors
{
	public string ponyName;
	public PartyColors[] partyColors;
}
