/// <summary>
/// Only the difficulty levels are kept here; the saved "difficulty" is one of them.
/// </summary>
public class JudgeAI
{
	public enum Difficulty_Type
	{
		Easy,
		Normal,
		Hard,
		Naruhodo
	}
}
