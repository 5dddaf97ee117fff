/*
The number of players of the level being started (1 or 2), set with GUIMainScreen.isTwoPlayer.
*/
public static class PreseedManager
{
	public static int PreseedMultiplier = 1;
}
