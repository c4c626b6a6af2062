/// <summary>
/// Kind of a timeline element. Dance prefabs store it as a number, so the order of the members
/// matters for them.
/// </summary>
public enum TimelineElementType
{
	Button,
	Cycle,
	SceneDecoration,
	PhaseCountdown,
	PhaseRhythm,
	PhaseInterlude,
	PhaseCircuitBoard,
	PhaseSpecialDance,
	PhaseFreestyle,
	PhaseFinalPose,
	TutorialSkipButton
}
