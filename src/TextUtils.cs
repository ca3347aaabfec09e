/// <summary>
/// Formats a count as HH:MM:SS after dividing by a million; zero or negative gives 00:00:00.
/// </summary>
public static class TextUtils
{
	public static string FormatPlayTime(long time) {
		if (time <= 0)
			return "00:00:00";
		time /= 1000000;
		long hour = time / 3600;
		long second = time % 60;
		long minute = (time / 60) % 60;
		return string.Format("{0:D2}:{1:D2}:{2:D2}", hour, minute, second);
	}
}
