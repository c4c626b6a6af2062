/// <summary>
/// Kind of a timeline bar: one bar of buttons per difficulty.
/// </summary>
public enum TimelineBarType
{
	ButtonsEasy,
	ButtonsMedium,
	ButtonsHard
}
