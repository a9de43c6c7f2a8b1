/// <summary>
/// Static fields shared by the scripts, Program and the tests; Program and the tests set levelNo,
/// winner and doorOpen directly.
/// </summary>
public static class GameConstant {
	public static int levelNo = 1;
	public static int moveDic;
	public static int pasengerCount;
	public static bool winner;
	public static bool wl1;
	public static bool wl2;
	public static bool wl3;
	public static bool wl4;
	public static bool gameFinish;
	public static int finishType;
	public static int currentStatus;
	public static bool animationProcess;
	public static bool doorOpen;
}
