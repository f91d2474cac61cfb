/*
 * Declares three touch modes with explicit values 0 to 2.
 */
namespace RPG
{
	public enum TouchMode
	{

		/// <summary>
		/// Being zero, this is any unassigned TouchMode's default.
		/// </summary>
		OnScreen = 0,

		TwoFingers = 1,

		OneFinger = 2
	};
}
