/// <summary>
/// States of a round; GameManager advances its beat counter only in Playing.
/// </summary>
public enum GameState
{
	Idle,
	Playing,
	GameOver
}
