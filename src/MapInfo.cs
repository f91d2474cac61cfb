namespace Common
{
	/// <summary>
	/// An entry of MapInfosArray, written and read by XmlSerializer.
	/// </summary>
	public class MapInfo
	{
	}
}
