/// <summary>
/// Event payload carrying a single integer, rest.
/// </summary>
public class UpdateStarRestEvent
{
	public int rest;

	public UpdateStarRestEvent()
	{
	}
}
